/*
 * Picks one of four main-menu scenes from how far the save has got, measured as LastDay.Day + 1,
 * and uses the first scene when no days can be loaded. Each setter sets every object, the sprite
 * and the Zoom flag, so any scene can replace any other.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBackground : MonoBehaviour
{
    [SerializeField]
    private GameObject Jack;
    [SerializeField]
    private GameObject Lilli;
    [SerializeField]
    private GameObject Shadow;
    [SerializeField]
    private Image Background;
    [SerializeField]
    private Animator Animator;

    private Sprite defaultBackground;

    public void UpdateBackground()
    {
        // Remembers the inspector sprite on the first call, so later calls can restore it after
        // the final sprite has replaced it.
        if (defaultBackground == null)
        {
            defaultBackground = Background.sprite;
        }

        // Example: LastDay.Day 20 gives 21, which is not below 19 but is below 31, so Jack is
        // hidden; LastDay.Day 39 gives 40 and the final scene.
        if (!GameManager.CanLoadDays || GameManager.GameSave.LastDay.Day + 1 < 19)
        {
            SetDefaultBackground();
        }
        else if (GameManager.GameSave.LastDay.Day + 1 < 31)
        {
            SetBackgroundWithoutJack();
        }
        else if (GameManager.GameSave.LastDay.Day + 1 < 40)
        {
            SetBackgroundWithoutLilli();
        }
        else
        {
            SetFinalBackground();
        }
    }

    private void SetDefaultBackground()
    {
        Animator.SetBool("Zoom", true);
        Background.sprite = defaultBackground;
        Jack.SetActive(true);
        Lilli.SetActive(true);
        Shadow.SetActive(true);
    }

    private void SetBackgroundWithoutJack()
    {
        Animator.SetBool("Zoom", true);
        Background.sprite = defaultBackground;
        Jack.SetActive(false);
        Lilli.SetActive(true);
        Shadow.SetActive(true);
    }

    private void SetBackgroundWithoutLilli()
    {
        Animator.SetBool("Zoom", true);
        Background.sprite = defaultBackground;
        Jack.SetActive(false);
        Lilli.SetActive(false);
        Shadow.SetActive(true);
    }

    private void SetFinalBackground()
    {
        Animator.SetBool("Zoom", false);
        Background.sprite = GameAssetBundleManager.Load<Sprite>(AssetCategory.UI, "MainMenuFinal");
        Jack.SetActive(false);
        Lilli.SetActive(false);
        Shadow.SetActive(false);
    }
}
