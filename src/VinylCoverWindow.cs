/*
 * A singleton window for browsing records and choosing one, on a carousel with two covers. Cover1
 * shows the current record. During a move, Cover2 takes the new record while the carousel
 * animates, and then Cover1 takes the new record and turns to its back. doingAnimation blocks
 * input, moves and closing until each animation has had 1.1 seconds to finish. Choosing a record
 * plays the vinyl reveal, closes the window and passes the chosen index to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VinylCoverWindow : BaseWindowSingleton<VinylCoverWindow>
{
    [SerializeField]
    private VinylCover Cover1;
    [SerializeField]
    private VinylCover Cover2;
    [SerializeField]
    private VinylCoverList CoverList;
    [SerializeField]
    private Button NextButton;
    [SerializeField]
    private Button PreviousButton;

    private int currentIndex;
    private Action<int> callback;
    private bool doingAnimation;
    private bool coverIsSelected;

    public void Show(int selectedIndex, Action<int> callback)
    {
        Open();

        currentIndex = selectedIndex;
        this.callback = callback;
        Cover1.Initialized(VinylDatabase.Instance.Items[currentIndex].Id);
        coverIsSelected = false;
        UpdateButtons();

        doingAnimation = true;
        // Input and closing are blocked for 1.1 seconds after opening.
        CoroutineScheduler.Invoke(() => doingAnimation = false, 1.1f);
    }

    protected override void OnOpen()
    {
        Cover1.ShowBack();
    }

    public override void Close()
    {
        // Closing is refused during an animation or after a record has been chosen.
        if (doingAnimation || coverIsSelected) return;
        base.Close();
    }

    public void Next()
    {
        // Stepping past either end is ignored, and UpdateButtons disables the matching button.
        if (doingAnimation || currentIndex >= VinylDatabase.Instance.Items.Length - 1) return;
        doingAnimation = true;

        currentIndex++;
        UpdateButtons();
        Cover2.Initialized(VinylDatabase.Instance.Items[currentIndex].Id);
        Cover1.ShowCover();
        CoverList.Next(() =>
        {
            // The callback reads currentIndex when the carousel finishes, so Cover1 takes the
            // record that was moved to.
            Cover1.Initialized(VinylDatabase.Instance.Items[currentIndex].Id);
            CoroutineScheduler.Invoke(Cover1.ShowBack, 0.1f);
            CoroutineScheduler.Invoke(() => doingAnimation = false, 1.1f);
        });
    }

    public void Previous()
    {
        if (doingAnimation || currentIndex <= 0) return;
        doingAnimation = true;

        currentIndex--;
        UpdateButtons();
        Cover2.Initialized(VinylDatabase.Instance.Items[currentIndex].Id);
        Cover1.ShowCover();
        CoverList.Previous(() =>
        {
            Cover1.Initialized(VinylDatabase.Instance.Items[currentIndex].Id);
            CoroutineScheduler.Invoke(Cover1.ShowBack, 0.1f);
            CoroutineScheduler.Invoke(() => doingAnimation = false, 1.1f);
        });
    }

    protected override void Update()
    {
        if (!CompletelyOpen || !HasFocus) return;

        float axisValue = InputManager.GetAxis(InputActions.Horizontal);
        // Because Next and Previous set doingAnimation, holding the axis past 0.5 moves one record
        // per animation rather than one per frame.
        if (axisValue > 0.5f)
        {
            Next();
        }
        else if (axisValue < -0.5f)
        {
            Previous();
        }
        if(!coverIsSelected && InputManager.GetButtonDown(InputActions.Submit))
        {
            CoverSelected();
        }
    }

    private void UpdateButtons()
    {
        // For example, with 5 records and index 4, Next is disabled and Previous stays enabled.
        NextButton.interactable = currentIndex < VinylDatabase.Instance.Items.Length - 1;
        PreviousButton.interactable = currentIndex > 0;
    }

    public void CoverSelected()
    {
        // While the carousel is still moving, the choice is ignored.
        if (coverIsSelected || CoverList.DoingAnimation) return;
        coverIsSelected = true;
        Cover1.ShowVinyl(() =>
        {
            // base.Close is called because this class's own Close would refuse now that
            // coverIsSelected is true.
            base.Close();
            callback(currentIndex);
        });
    }
}
