/*
 * Fires the Animator's Show trigger, except while the current device is mouse and keyboard.
 */
using UnityEngine;

public class SelectionBorder : MonoBehaviour
{
    private static int ShowHash = Animator.StringToHash("Show");

    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void Show()
    {
        if (InputManager.CurrentDevice == InputDevices.MouseAndKeyboard)
            return;

        animator.SetTrigger(ShowHash);
    }
}
