/*
 * Keeps Target active only while no full-screen window and no story scene are showing.
 */
using UnityEngine;

public class DisableIfFullScreenWindow : MonoBehaviour
{
    [SerializeField] private GameObject Target;

    private bool previousEnableState;

    private void Update()
    {
        bool value = !WindowManager.IsFullScreenWindowOpened && !BaseStoryScene.AnyStoryVisible;
        // The cache starts false, so a first result of true leaves Target as the scene set it.
        if (value != previousEnableState)
        {
            Target.SetActive(value);
        }

        previousEnableState = value;
    }
}
