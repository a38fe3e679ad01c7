/*
 * Shows or hides the arrow controls and gamepad hints of an assigned cop card. It uses the number
 * of selectable actions the card reports and the current input device, and rechecks both every
 * frame.
 */
using UnityEngine;

public class InvestigationAssignedCardControls : MonoBehaviour {
    [SerializeField] private CanvasGroup CanvasGroup;
    [SerializeField] private GameObject ControlsPrevious;
    [SerializeField] private GameObject ControlsNext;
    [SerializeField] private GameObject ChangeClueHint;
    [SerializeField] private GameObject RemoveCopHint;

    private int possibleActions;

    /// <summary>
    /// Hides through the CanvasGroup instead of deactivating the GameObject, so Update keeps
    /// running.
    /// </summary>
    public void SetActive(bool isActive) {
        this.CanvasGroup.alpha = isActive ? 1 : 0;
        this.CanvasGroup.blocksRaycasts = isActive;
    }

    public void UpdatePosibleActions(int possibleActions) {
        this.possibleActions = possibleActions;
    }

    private void Update() {
        bool showsActionControls = InputManager.CurrentDevice == InputDevices.MouseAndKeyboard && possibleActions >= 2;
        ControlsPrevious.SetActive(showsActionControls);
        ControlsNext.SetActive(showsActionControls);

        RemoveCopHint.SetActive(InputManager.UsingGamepad);
        ChangeClueHint.SetActive(InputManager.UsingGamepad && possibleActions >= 2);
    }
}
