/*
 * Shows a message about an employee, built around the employee card, for an injury, an accident, a
 * funeral or a caller-supplied event. Each message has an image loaded from an asset category and
 * may play a looping sound. Injury and accident requests that arrive while the window is open are
 * queued by wrapping closeCallBack. OnClose fades the sound and runs the pending callback, which
 * can reopen the window for the next message.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EmployeeDiedOrInjuredWindow : BaseWindowSingleton<EmployeeDiedOrInjuredWindow>
{
    [SerializeField]
    private TextMeshProUGUI Title;
    [SerializeField]
    private TextMeshProUGUI Message;
    [SerializeField]
    private Image Image;
    [SerializeField]
    private EmployeeCard Card;
    [SerializeField]
    private GameObject Snow;

    /// <summary>
    /// Looping sound started by Show or InitializeAccident and faded out in OnClose.
    /// </summary>
    private AudioSource soundEffect;
    /// <summary>
    /// Runs once on close; it may chain earlier callbacks queued by ShowInjury or ShowAccident.
    /// </summary>
    private Action closeCallBack;

    public void Show(string title, string message, AssetCategory imageCategory, string imagePath, Employee employee, string audio = null, Action callback = null)
    {
        closeCallBack = callback;
        Open();
        Snow.SetActive(false);
        Card.Initialize(employee);
        Title.text = title;
        Message.text = message;
        Image.sprite = GameAssetBundleManager.Load<Sprite>(imageCategory, imagePath);
        // No sound plays when audio is null or empty.
        if (!string.IsNullOrEmpty(audio))
        {
            soundEffect = SoundEffectManager.PlaySound(audio, unscaledTime: true, loop: true);
        }
    }

    public void ShowInjury(Employee employee)
    {
        // While the window is open, the wrapper restores the previous callback and then shows this
        // injury once the window closes. Example: queue A then B while open; closing shows B,
        // closing again shows A, and the original callback runs last.
        if (IsOpen)
        {
            var previousCall = closeCallBack;
            closeCallBack = () =>
            {
                closeCallBack = previousCall;
                InitializeInjury(employee);
            };
            return;
        }
        InitializeInjury(employee);
    }

    public void ShowFuneral(Employee employee)
    {
        var title = TextDatabase.Localize("FuneralMessageTitle");
        // The key is built from payment and gender, so a paid funeral for a Female employee gives
        // FuneralMessagePaidFemale. The icon name is also passed as the audio clip.
        var message = "FuneralMessage";
        if (employee.HasPaidFuneral)
        {
            message += "Paid";
        }
        else
        {
            message += "Free";
        }
        message += employee.Gender.ToString();

        var icon = "Funeral";
        if (employee.HasPaidFuneral)
        {
            icon += "Paid";
        }
        else
        {
            icon += "Free";
        }
        Show(title, string.Format(TextDatabase.Localize(message), employee.FullName), AssetCategory.Messages, icon, employee, icon, null);
    }

    public void ShowAccident(Employee employee)
    {
        if (IsOpen)
        {
            var previousCall = closeCallBack;
            closeCallBack = () =>
            {
                closeCallBack = previousCall;
                InitializeAccident(employee);
            };
            return;
        }
        InitializeAccident(employee);
    }

    private void InitializeInjury(Employee employee)
    {
        Open();
        Snow.SetActive(false);
        Card.Initialize(employee);
        Title.text = TextDatabase.Localize("InjuryTitle");
        Image.sprite = GameAssetBundleManager.Load<Sprite>(AssetCategory.Messages, "Injury");
        Message.text = string.Format(TextDatabase.Localize("InjuryMessage" + employee.Gender), "<b>" + employee.FullName + "</b>", "<b>" + employee.InjuredDays + "</b>");
    }

    private void InitializeAccident(Employee employee)
    {
        Open();
        Card.Initialize(employee);
        Snow.SetActive(true);
        Title.text = TextDatabase.Localize("AccidentTitle");
        // The image name joins time of day and outcome, so a night accident with a death gives
        // CrashNightDead.
        string icon = "Crash";
        if (GameManager.State.IsDay)
        {
            icon += "Day";
        }
        else
        {
            icon += "Night";
        }
        if (employee.IsDead)
        {
            icon += "Dead";
        }
        else
        {
            icon += "Injured";
        }
        Image.sprite = GameAssetBundleManager.Load<Sprite>(AssetCategory.Messages, icon);
        string message = string.Empty;
        // Drunk takes precedence over tired, which means Energy exactly 1. Survivors get the
        // Injury suffix, so a drunk Male who lived uses AccidentMessageDrunkMaleInjury.
        if (employee.Stats.IsDrunk)
        {
            message = "AccidentMessageDrunk" + employee.Gender;
        }
        else if (employee.Stats.Energy == 1)
        {
            message = "AccidentMessageTired" + employee.Gender;
        }
        else
        {
            message = "AccidentMessageGeneric" + employee.Gender;
        }
        if (!employee.IsDead)
        {
            message += "Injury";
        }
        Message.text = string.Format(TextDatabase.Localize(message), "<b>" + employee.FullName + "</b>");
        soundEffect = SoundEffectManager.PlaySound("Car Crash", unscaledTime: true, loop: true);
        VibrationManager.PlayVibration(VibrationTypes.BigHit, false);
    }

    protected override void OnClose()
    {
        if (soundEffect != null)
        {
            SoundEffectManager.FadeOut(soundEffect);
            soundEffect = null;
        }
        // The field is cleared before the call, so a callback that reopens the window can install
        // its own closeCallBack without it being wiped.
        var callBack = closeCallBack;
        if (callBack != null)
        {
            closeCallBack = null;
            callBack();
        }
    }
}
