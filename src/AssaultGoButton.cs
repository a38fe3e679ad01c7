/*
 * Fills an assault's launch button toward the share of its checklist that is done, and enables the
 * button only when the fill is full. Initialize must run first to bind the assault. OnEnable
 * resets the fill to empty, or to full at once on day zero. Update then recomputes progress every
 * frame while the assault screen has focus.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssaultGoButton : MonoBehaviour
{
    [SerializeField] Button Button;
    [SerializeField] Image ProgressImage;

    Assault assault;
    bool carwashAssault;

    float currentFill;
    float progress;

    public void Initialize(Assault assault)
    {
        this.assault = assault;

        // The carwash assault is scored on cop assignment alone instead of the three-part
        // checklist.
        carwashAssault = (assault.Id == "CARWASH");
    }

    void OnEnable()
    {
        currentFill = 0;
        ProgressImage.fillAmount = 0;

        // On day zero the button starts full and interactable instead of animating up from empty.
        if (GameManager.State.Day == 0)
        {
            Button.interactable = true;
            ProgressImage.fillAmount = 1;

            currentFill = 1;
            progress = 1;
        }
    }

    void Update()
    {
        if (!AssaultScreen.Instance.HasFocus || !GameManager.GameInitialized) return;
        
        progress = 0;

        if (carwashAssault)
        {
            if (assault.AssignedAllCops) progress = 1;
        }
        else
        {
            if (assault.SpecialObjectiveCompleted) progress += 1;
            if (assault.GotAllIntel) progress += 1;
            if (assault.AssignedAllCops) progress += 1;

            // Example: with intel gathered and cops assigned but the objective open, progress is 2
            // / 3, about 0.667.
            progress = progress / (float)3;
        }

        // A rising fill grows by Time.deltaTime each frame, so going from 0 to 1 takes one second.
        // A falling fill is clamped straight down to the lower progress.
        if (progress < currentFill)
        {
            currentFill = Mathf.Clamp(currentFill - Time.deltaTime, 0, progress);
        }
        else
        {
            currentFill = Mathf.Clamp(currentFill + Time.deltaTime, 0, progress);
        }

        ProgressImage.fillAmount = currentFill;

        // Equality with 1 can hold because the clamp lands exactly on progress. Non-carwash
        // assaults also need the last day and a finished shift.
        Button.interactable = (currentFill == 1) && (((assault.DaysLeft == 0) && GameManager.State.ShiftFinished) || carwashAssault);
    }
}
