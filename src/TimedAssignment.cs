using UnityEngine;
using System;

public class TimedAssignment : Assignment
{
    // Assignments that should be solved in a limited time, e.g. police quests, nuclear attacks
    public TimedAssignment()
    {

    }

    // How much time player has to solve this crime?
    public float RemainingTime
    {
        get;
        set;
    }

    // Assignment background color
    // Changes to red when time left is almost up
    public override Color Color
    {
        get
        {
            // Three bands: above the warning time gives index 0, above the critical time gives 1,
            // and at or below it gives 2. TextColor and GetCrimeSpriteIndex use the same bands, so
            // change them together.
            if (this.RemainingTime > GameParametersDatabase.Instance.CrimeWarningTime)
            {
                return GameParametersDatabase.Instance.CrimeColors[0];
            }
            else if (this.RemainingTime > GameParametersDatabase.Instance.CrimeCriticalTime)
            {
                return GameParametersDatabase.Instance.CrimeColors[1];
            }
            else
            {
                return GameParametersDatabase.Instance.CrimeColors[2];
            }
        }
    }

    // Assignment text color
    // Changes to red when time left is almost up
    public override Color TextColor
    {
        get
        {
            if (this.RemainingTime > GameParametersDatabase.Instance.CrimeWarningTime)
            {
                return GameParametersDatabase.Instance.CrimeTextColors[0];
            }
            else if (this.RemainingTime > GameParametersDatabase.Instance.CrimeCriticalTime)
            {
                return GameParametersDatabase.Instance.CrimeTextColors[1];
            }
            else
            {
                return GameParametersDatabase.Instance.CrimeTextColors[2];
            }
        }
    }

    // Remaining time text as MM:SS string
    public virtual string RemainingTimeText
    {
        get
        {
            // Minutes are not padded. For example, 125.7 s gives "2:05" and 600 s gives "10:00".
            return String.Format("{0}:{1:00}",
                Mathf.FloorToInt(this.RemainingTime / 60),
                Mathf.FloorToInt(this.RemainingTime % 60));
        }
    }

    // Is time almost up?
    public override bool IsCritical
    {
        get
        {
            // The critical time itself counts as critical, matching colour index 2.
            return this.RemainingTime <= GameParametersDatabase.Instance.CrimeCriticalTime;
        }
    }

    // Time's up?
    public override bool TimedOut
    {
        get
        {
            return this.RemainingTime <= 0.0f;
        }
    }

    // Decrease remaining time on every tick
    protected override void OnUpdate(float deltaTime)
    {
        // The countdown freezes once officers are sent or the time has run out.
        if (this.OfficersSent == false && this.TimedOut == false)
        {
            this.RemainingTime -= deltaTime;
            if (this.RemainingTime < 0.0f)
            {
                // Clamped so TimedOut holds exactly and the text never shows negative time.
                this.RemainingTime = 0.0f;
            }
        }
    }

    /// <summary>
    /// Sprite index uses the same three time bands as the colours.
    /// </summary>
    public virtual int GetCrimeSpriteIndex()
    {
        if (this.RemainingTime > GameParametersDatabase.Instance.CrimeWarningTime)
        {
            return 0;
        }
        else if (this.RemainingTime > GameParametersDatabase.Instance.CrimeCriticalTime)
        {
            return 1;
        }
        else
        {
            return 2;
        }
    }
}
