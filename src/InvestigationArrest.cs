/*
 * Sends officers to one of a suspect's two known locations to arrest them. Whether the arrest
 * works depends only on whether the chosen location matches the current time of day. When officers
 * arrive, the suspect is arrested at once, but the gang follow-up and court messages in DoArrest
 * run later, after the player opens the results message. A failed attempt goes back to the suspect
 * through OnArrestFailed, both when the location is wrong and when no officers arrive.
 */
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Arrests a suspect that is being investigated. The result of the arrest depends on if the suspect is being
/// held at the location the suspect is scheduled at.
/// </summary>
public class InvestigationArrest : Assignment
{
    private SuspectInvestigation suspect;
    private bool isDayLocation;

    public System.Collections.Generic.Dictionary<string, ProfessionalismChange> ProfessionalismChanges = new System.Collections.Generic.Dictionary<string, ProfessionalismChange>();

    /// <summary>
    /// Investigation.SpawnArrests creates a day and a night instance for each indicted suspect, and
    /// they share this suspect object.
    /// </summary>
    public InvestigationArrest(SuspectInvestigation suspect, bool isDayLocation)
    {
        this.Id = suspect.InvestigationId;
        this.suspect = suspect;
        this.isDayLocation = isDayLocation;
        // The flag picks which of the suspect's two locations this call is placed at.
        Location = new Location(isDayLocation ? suspect.DayLocationId : suspect.NightLocationId);
    }

    public override Color Color
    {
        get
        {
            return GameParametersDatabase.Instance.InvesigationColor;
        }
    }

    public override bool TimedOut
    {
        get
        {
            return GameManager.State.ShiftFinished;
        }
    }

    /// <summary>
    /// Once one of the paired day/night calls arrests the suspect, this removes the other one too.
    /// </summary>
    public override bool ShouldRemoveCall
    {
        get
        {
            return TimedOut || suspect.IsArrested;
        }
    }

    public override Sprite Image
    {
        get { return Location.Image; }
    }

    public Sprite Portrait
    {
        get { return suspect.Portrait; }
    }

    public override string Title
    {
        get
        {
            return TextDatabase.Localize("InvestigationArrestTitle") + " " + suspect.FullName;
        }
    }

    public override string Description
    {
        get
        {
            return isDayLocation ? suspect.DayLocationDescription : suspect.NightLocationDescription;
        }
    }

    public int Professionalism
    {
        get { return suspect.ArrestScore; }
    }

    /// <summary>
    /// A day-location call succeeds only while it is day, and a night-location call only while it
    /// is night.
    /// </summary>
    public bool IsRightLocation
    {
        get
        {
            return isDayLocation == GameManager.State.IsDay;
        }
    }

    protected override void OnOfficersArrived()
    {
        // Living officers spend one energy point; the whole list, dead officers included, is used
        // for the professionalism awards below.
        System.Collections.Generic.List<Employee> employees = GetSortedEmployeeList(true);
        foreach (var employee in employees)
        {
            if (!employee.IsDead)
            {
                employee.ConsumeEnergy(1);
            }
        }
        if (IsRightLocation)
        {
            // The arrest is recorded right away, so ShouldRemoveCall already holds before the
            // player reads the message.
            suspect.Arrest();

            int profChange = GameParametersDatabase.Instance.InvestigationArrestProfessionalismAward;
            //Add professionalism awards
            foreach (var item in employees)
            {
                ProfessionalismChanges[item.Id] = new ProfessionalismChange(item, profChange);
            }

            // DoArrest is passed as the callback of the results window, so gang and court handling
            // wait until that window is done.
            MessageList.Instance.AddNewMessage(Title, string.Empty,
                MessageItemTypes.InvestigationArrest,
                () => BaseWindowSingleton<InvestigationResultsWindow>.Instance.ShowArrest(this, () => DoArrest()));
        }
        else
        {
            MessageList.Instance.AddNewMessage(Title, string.Empty,
                MessageItemTypes.InvestigationArrest, () =>
                {
                    BaseWindowSingleton<InvestigationWrongLocationWindow>.Instance.Show(suspect);
                    // The failure is reported only when the player opens this message.
                    suspect.OnArrestFailed(isDayLocation);
                });
        }
        FinishCall();
    }

    protected override void FailBecauseNoCopsArrived()
    {
        suspect.OnArrestFailed(isDayLocation);
    }

    private void DoArrest()
    {
        string gangid;

        // The returned index is the suspect's position among a gang's investigated members, and
        // the gang id comes back through the out parameter; 0 means no gang, so the normal court
        // message is shown.
        var membership = GangDatabase.Instance.GetGangMemberIndexByInvestigation(suspect.Investigation.Id, out gangid);

        if (suspect.IsGuilty && membership != 0)
        {
            // Index 1 creates the gang; later indices look it up in GameManager.State.Gangs.
            if (membership == 1)
            {
                //It's the first gang member of this gang to be arrested. Talk about the gang.
                var gang = new Gang();
                gang.Initialize(gangid);
                GameManager.State.Gangs.StartInvestigation(gang, true);

                BaseWindowSingleton<FirstGangMemberCaughtWindow>.Instance.Show(gang, (accepted) =>
                {
                    if (accepted)
                    {
                        // Accepting hands the suspect to the gang screen and ends this
                        // investigation instead of sending it to court.
                        gang.GetInvestigationMember(suspect.Investigation.Id).IsArrested = true;
                        suspect.Investigation.IsUnderInvestigation = false;
                        BaseWindowSingleton<GangScreen>.Instance.Show(gang);
                    }
                    else
                    {
                        suspect.Investigation.ShowCourtMessage(suspect,
                            () => gang.GetInvestigationMember(suspect.Investigation.Id).SentToCourt = true);
                    }
                });
            }
            else
            {
                var gang = GameManager.State.Gangs[gangid];
                // For a closed gang, only the court message is shown and the member is flagged as
                // sent to court.
                if (!gang.IsClosed)
                {
                    if (!gang.IsBeingInvestigated)
                    {
                        //Start investigating the gang
                        gang.IsBeingInvestigated = true;
                    }
                    gang.GetInvestigationMember(suspect.Investigation.Id).IsArrested = true;
                    suspect.Investigation.IsUnderInvestigation = false;
                    BaseWindowSingleton<GangScreen>.Instance.Show(gang);
                }
                else
                {
                    //The gang don't investigate any more. No one will talk about it anymore. The player
                    //will just get a court message.
                    suspect.Investigation.ShowCourtMessage(suspect,
                        () => gang.GetInvestigationMember(suspect.Investigation.Id).SentToCourt = true);
                }
            }
        }
        else
        {
            //Normal investigation message
            suspect.Investigation.ShowCourtMessage(suspect);
        }
    }
}
