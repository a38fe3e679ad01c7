/*
 * Steps through a fixed array of tabs with the Next and Previous buttons, without wrapping. Every
 * tab is activated and initialized in Awake, and enabling the manager returns to the first tab.
 * Input is read only while HasFocus is true: no closing window is still animating and no exclusive
 * focus holder exists. The owning BaseWindow must also be focused and fully open, or, when there
 * is none, no window may be open.
 */
using UnityEngine;

public class TabManager : MonoBehaviour
{
    [SerializeField]
    private UITab[] Tabs;    
    [SerializeField]
    private AudioSource ChangeTabSound;

    private BaseWindow window;
    private int index;

    private void Awake()
    {
        for (int i = 0; i < Tabs.Length; i++)
        {
            // Each tab object is made active before Initialize, whatever its state in the scene.
            Tabs[i].gameObject.SetActive(true);
            Tabs[i].Initialize();
        }

        window = GetComponent<BaseWindow>();
        if(window == null)
        {
            // If this object has no BaseWindow, the nearest parent window is used.
            window = GetComponentInParent<BaseWindow>();
        }
    }

    private void OnEnable()
    {
        // Enabling the manager always returns to the first tab, without playing a sound.
        index = 0;
        SelectCurrentTab();
    }

    private void Update()
    {
        if(!HasFocus)
        {
            return;
        }

        if (InputManager.GetButtonDown(InputActions.Next))
        {
            GoToNextTab();
        }
        else if (InputManager.GetButtonDown(InputActions.Previous))
        {
            GoToPreviousTab();
        }
    }

    public void GoToNextTab()
    {
        // At the last tab nothing happens and no sound plays.
        if (index >= Tabs.Length - 1)
        {
            return;
        }

        ++index;
        SelectCurrentTab();
        ChangeTabSound.Play();
    }

    public void GoToPreviousTab()
    {
        if (index <= 0)
        {
            return;
        }

        --index;
        SelectCurrentTab();
        ChangeTabSound.Play();
    }

    private void SelectCurrentTab()
    {
        Tabs[index].ActivateTab();
    }

    private bool HasFocus {
        get {
            if (WindowManager.LastWindowClosing != null && !WindowManager.LastWindowClosing.CompletelyClosed)
            {
                return false;
            }

            if (InputManager.ExclusiveFocusHolder != null)
            {
                return false;
            }

            if(window != null)
            {
                return window.HasFocus && window.CompletelyOpen;
            }
            else
            {
                return !WindowManager.AnyWindowOpen;
            }
        }
    }
}
