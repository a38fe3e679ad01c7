/*
 * Draws one characteristic of an employee as a row of animated bars and, in the level-up window,
 * spends level-up points on it. The one-argument Initialize is for display only. The five-argument
 * one wires in the level-up window and its callbacks. Points reads and writes the employee's stat
 * directly, the click and highlight checks cap it at 3, and clicks are limited to one per second
 * of unscaled time.
 */
using UnityEngine;

public class EmployeeStats : UIListItem
{
    [SerializeField]
    public Animator[] bars;

    [SerializeField]
    public Characteristics Characteristic;

    private CopLevelUpWindow window;
    private Employee cop;
    private System.Action levelUpCallback;
    private System.Action prelevelUpCallback;
    private System.Action<Characteristics> highlightCallback;

    private bool highlighted;

    private bool interactive = true;

    /// <summary>
    /// Starts at 1 so the first click is not throttled.
    /// </summary>
    private float timeSinceLastClick = 1.0f;

    private static int FillHash = Animator.StringToHash("Fill");
    private static int BlinkHash = Animator.StringToHash("Blink");
    private static int HighlightedHash = Animator.StringToHash("Highlighted");

    public int Points
    {
        get => cop.Stats[Characteristic];
        set => cop.Stats[Characteristic] = value;
    }

    public void Initialize(Employee cop)
    {
        interactive = false;
        this.cop = cop;
        foreach(var bar in bars)
        {
            bar.SetTrigger("Blank");
        }
        for (int i = 0; i < Points; i++)
        {
            bars[i].SetTrigger(FillHash);
        }
    }

    public void Initialize(CopLevelUpWindow window, Employee cop, System.Action levelUpCallback,
        System.Action prelevelUpCallback, System.Action<Characteristics> highlightCallback)
    {
        this.window = window;
        this.cop = cop;
        this.levelUpCallback = levelUpCallback;
        this.prelevelUpCallback = prelevelUpCallback;
        this.highlightCallback = highlightCallback;

        for (int i = 0; i < Points; i++)
        {
            bars[i].SetTrigger(FillHash);
        }
    }

    public void LevelUp()
    {
        // The bar at index Points is the next empty one; it blinks before the stat is incremented.
        bars[Points].SetTrigger(BlinkHash);
        ++Points;
    }

    protected override void OnHighlight()
    {
        if (interactive)
        {
            HighlightNextBar();
            highlightCallback(Characteristic);

            highlighted = true;
            if (!InputManager.UsingGamepad)
            {
                Select();
            }
        }
    }

    protected override void OnDehighlighted()
    {
        // At 3 points there is no next bar whose highlight needs clearing.
        if (Points < 3)
        {
            bars[Points].SetBool(HighlightedHash, false);
        }
        highlighted = false;
        if (!InputManager.UsingGamepad)
        {
            Deselect();
        }
    }

    protected override void OnClick()
    {
        if (interactive)
        {
            // A click needs an interactive window, a spare level-up point, fewer than 3 points and
            // one second since the last click. prelevelUpCallback runs before the stat changes,
            // and levelUpCallback runs after the point is spent.
            if (!window.IsInteractive || cop.Stats.LevelUpPoints == 0 || Points >= 3)
            {
                return;
            }

            if (timeSinceLastClick < 1.0f)
            {
                return;
            }

            prelevelUpCallback();
            LevelUp();
            --cop.Stats.LevelUpPoints;
            timeSinceLastClick = 0.0f;

            levelUpCallback();
        }
    }

    private void Update() 
    {
        if (timeSinceLastClick < 1.0f)
        {
            // Uses unscaled time so the cooldown still runs when the time scale is zero. When it
            // expires on a row that is still highlighted, the next bar is highlighted again.
            timeSinceLastClick += Time.unscaledDeltaTime;
            if (timeSinceLastClick >= 1.0f && highlighted)
            {
                HighlightNextBar();
            }
        }
    }

    private void HighlightNextBar()
    {
        if (Points == 3 || !window.IsInteractive || cop.Stats.LevelUpPoints == 0)
        {
            return;
        }

        bars[Points].SetBool(HighlightedHash, true);
    }
}
