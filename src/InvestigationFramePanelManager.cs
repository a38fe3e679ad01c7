/*
 * Selects and switches between the per-suspect frame panels. Initialize maps each suspect to a
 * panel by its Version, hides exonerated suspects' panels, and picks the starting panel. That is
 * the suspect last worked on, or else the one with the most frames, and day 0 overrides either
 * choice. ChangeSuspect moves to the next panel and animates the previous one to the back. When
 * that animation's callback fires, the new panel's new frames are shown. Other members forward to
 * the current panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InvestigationFramePanelManager : MonoBehaviour
{
    [SerializeField]
    private InvestigationFramesPanel[] FramePanels;
    [SerializeField]
    private GameObject InputHint;
    private List<InvestigationFramesPanel> panels = new List<InvestigationFramesPanel>();

    private bool switching;
    private int currentIndex = -1;

    public InvestigationFramesPanel CurrentPanel => panels[currentIndex];
    public SuspectInvestigation CurrentSuspect => panels[currentIndex].Suspect;
    public bool DoingAnimation => switching || panels[currentIndex].DoingFrameAnimations;

    public void Initialize(Investigation investigation)
    {
        panels.Clear();
        currentIndex = -1;

        for (int i = 0; i < investigation.Suspects.Count; i++)
        {
            var suspect = investigation.Suspects[i];
            // Version is used as a 1-based index: a suspect with Version 2 uses FramePanels[1].
            var panel = FramePanels[suspect.Version - 1];
            if (suspect.IsExonerated)
            {
                panel.gameObject.SetActive(false);
            }
            else
            {
                panel.gameObject.SetActive(true);
                panel.Initialize(investigation, investigation.Suspects[i]);
                if (suspect.Version == investigation.Cops.LastVersionWorkedOn)
                {
                    // currentIndex indexes panels, which holds only non-exonerated suspects, so it
                    // is read as panels.Count just before the Add.
                    currentIndex = panels.Count;
                }
                panels.Add(panel); 
            }
        }

        if(investigation.Suspects.Count < 3)
        {
            FramePanels[2].gameObject.SetActive(false);
        }

        if (currentIndex == -1)
        {
            // The fallback uses a strictly greater comparison, so on a tie the earliest panel
            // wins.
            int maxFrames = -1;
            for (int i = 0; i < panels.Count; i++)
            {
                var suspect = panels[i].Suspect;
                if (suspect.IsExonerated)
                {
                    continue;
                }
                if (suspect.FramesCount > maxFrames)
                {
                    currentIndex = i;
                    maxFrames = suspect.FramesCount;
                }
            }
        }

        // On day 0 the choice is replaced: panel 0 unless its suspect is guilty, in which case
        // panel 1.
        if(GameManager.State.Day == 0)
        {
            if (!panels[0].Suspect.IsGuilty)
            {
                currentIndex = 0;
            }
            else
            {
                currentIndex = 1;
            }
        }

        for (int i = 0; i < panels.Count; i++)
        {
            if (i == currentIndex)
            {
                panels[i].ShowContent();
                panels[i].BlocksRaycasts = true;
            }
            else
            {
                panels[i].HideContent();
                panels[i].BlocksRaycasts = false;
                // Non-current panels are moved to first sibling so they draw behind the current
                // one.
                panels[i].transform.SetAsFirstSibling();
            }
        }

        InputHint.SetActive(panels.Count > 0);
    }

    public bool ChangeSuspect()
    {
        if (panels.Count < 2 || switching || panels[currentIndex].DoingFrameAnimations)
        {
            return false;
        }

        var prevIndex = currentIndex;
        // The index wraps around: with 3 panels, moving from index 2 goes to index 0.
        currentIndex++;
        if (currentIndex > panels.Count - 1)
        {
            currentIndex = 0;
        }

        // switching blocks further changes and keeps DoingAnimation true until MoveBack's callback
        // clears it.
        switching = true;

        panels[currentIndex].ShowContent();
        panels[prevIndex].MoveBack(() =>
        {
            switching = false;
            ShowNewFrames();
        });

        return true;
    }

    public void ShowNewFrames()
    {
        StartCoroutine(panels[currentIndex].ShowNewFrames());
    }

    public void PutFrameFromSlot(InvestigationFrameSlot slot)
    {
        panels[currentIndex].PutFrameFromSlot(slot);
    }
}
