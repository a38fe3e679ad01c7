/*
 * Keeps the day and money labels of an info panel current each frame once the game is initialized.
 */
using UnityEngine;

public class InfoPanelFoodDelivery : MonoBehaviour
{
    [SerializeField]
    private TMPro.TextMeshProUGUI Day;
    [SerializeField]
    private TMPro.TextMeshProUGUI Money;

    /// <summary>
    /// Null until the first refresh, so the first UpdateDay that finds settings always writes the
    /// date.
    /// </summary>
    private SystemLanguage? language;
    private int previousMoney;

    private void Start()
    {
        UpdateDay();
    }

    private void Update()
    {
        if (!GameManager.GameInitialized)
        {
            return;
        }

        UpdateDay();
        UpdateMoney();
    }

    private void UpdateDay()
    {
        if (GameSettings.Current != null)
        {
            // The date text is rewritten only when the language differs from the one last used.
            if (language == GameSettings.Current.Language)
            {
                return;
            }
        }
        else
        {
            return;
        }
        language = GameSettings.Current.Language;
        Day.text = GameUtilities.DateToStringShort(GameManager.State.Date);
    }

    private void UpdateMoney()
    {
        int value = GameManager.State.Jack.Money;
        // The text is reformatted only when the balance changes.
        if (value != previousMoney)
        {
            Money.text = GameUtilities.FormatMoney(value);
        }
        previousMoney = value;
    }
}
