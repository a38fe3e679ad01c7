/*
 * Runs the investigation board, where frames are moved into sequence slots for the current
 * suspect. Show and ShowFakeInvestigation set state, then call Open and Initialize. OnOpen fades
 * in and runs ShowTutorial; its callback fires the open callback, reveals frames and clues, and
 * sets isActive. Each Update, unless frames are animating, input may switch the suspect, and
 * CheckSequence copies slot contents into the suspect's Sequence array. A changed, completed
 * sequence opens SequenceCompletedPopup, whose answer either indicts and closes or sends the
 * changed frames back. Frames removed from slots are pooled and reused by CreateFrame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InvestigationScreen : BaseWindowSingleton<InvestigationScreen>
{
  /// <summary>
  /// Slot indices whose frame differed from the stored sequence in the latest CheckSequence pass;
  /// the popup's reject branch reads this list.
  /// </summary>
  private List<int> changedSlotIndices = new List<int>();
  [Space]
  [SerializeField]
  private InvestigationMainImage MainImage;
  [Space]
  [SerializeField]
  private InvestigationFrame FrameTemplate;
  [SerializeField]
  private InvestigationFrame FirstFrame;
  [SerializeField]
  private InvestigationFrame LastFrame;
  [SerializeField]
  private InvestigationFrameSlot[] SequenceSlots;
  [SerializeField]
  private InvestigationFramePanelManager FramesManager;
  [SerializeField]
  private InvestigationScreenClue[] Clues;
  [SerializeField]
  private Animator CluesList;
  [SerializeField]
  private CanvasGroup CloseButton;
  [NonSerialized]
  private Investigation investigation;
  private List<InvestigationFrame> framesPool = new List<InvestigationFrame>();
  private bool isActive;
  private System.Action openCallback;
  private System.Action closeCallback;
  /// <summary>
  /// Together with suspectIndicted, decides in Close whether closeCallback runs.
  /// </summary>
  private bool openedOnAffairsScreen;
  private bool suspectIndicted;
  /// <summary>
  /// Set only by ShowFakeInvestigation; suppresses the real Indict call when the popup is accepted.
  /// </summary>
  private bool fakeInvestigation;
  /// <summary>
  /// Blocks CheckSequence while SequenceCompletedPopup is open, so the popup is not raised again
  /// every frame.
  /// </summary>
  private bool showingIndictmentWindow;

  /// <summary>
  /// Focus also requires isActive, which is false from Initialize until the tutorial callback in
  /// OnOpen finishes.
  /// </summary>
  public override bool HasFocus => base.HasFocus && this.isActive;

  public void Show(
    Investigation investigation,
    System.Action openCallback = null,
    System.Action closeCallback = null,
    bool openedOnAffairsScreen = false)
  {
    this.closeCallback = closeCallback;
    this.openCallback = openCallback;
    this.investigation = investigation;
    this.openedOnAffairsScreen = openedOnAffairsScreen;
    this.suspectIndicted = false;
    this.fakeInvestigation = false;
    this.CloseButton.gameObject.SetActive(true);
    this.Open();
    this.Initialize();
  }

  /// <summary>
  /// Builds a throwaway Investigation with no employee, gives every suspect frames 1 to 6 marked
  /// old, adds clues 1 to 5, and hides the close button.
  /// </summary>
  public void ShowFakeInvestigation(string investigationId, System.Action closeCallback)
  {
    this.closeCallback = closeCallback;
    this.investigation = new Investigation(investigationId, (Employee) null);
    foreach (SuspectInvestigation suspect in this.investigation.Suspects)
    {
      for (int frameId = 1; frameId < 7; ++frameId)
        suspect.AddFrame(frameId);
      suspect.MakeAllFramesOld();
    }
    for (int index = 1; index <= 5; ++index)
      this.investigation.Clues.Add(index);
    this.openedOnAffairsScreen = false;
    this.suspectIndicted = false;
    this.fakeInvestigation = true;
    this.CloseButton.gameObject.SetActive(false);
    this.Open();
    this.Initialize();
  }

  public void SendFrameToOtherList(InvestigationFrameSlot slot)
  {
    // Does nothing while the panel animates. A frame in a sequence slot goes back to the panel.
    // Any other frame goes into the first empty sequence slot, skipping null entries; if all slots
    // are full, nothing happens.
    if (this.FramesManager.DoingAnimation)
      return;
    if (slot.IsSequenceSlot)
    {
      this.FramesManager.PutFrameFromSlot(slot);
    }
    else
    {
      for (int index = 0; index < this.SequenceSlots.Length; ++index)
      {
        InvestigationFrameSlot sequenceSlot = this.SequenceSlots[index];
        if (!(sequenceSlot == null) && sequenceSlot.Frame == null)
        {
          InvestigationFrame frame = slot.ClearSlot();
          sequenceSlot.PutFrameOnThisSlot(frame);
          SoundEffectManager.PlaySound("UICardPick");
          break;
        }
      }
    }
  }

  protected override void Update()
  {
    base.Update();
    // Nothing runs before an investigation is set or while frames animate, so slot contents are
    // only read in a settled state.
    if (this.investigation == null || this.FramesManager.DoingAnimation)
      return;
    this.UpdateInput();
    this.CheckSequence();
  }

  private void UpdateInput()
  {
    // Proceeds on the Action1 button, or, when no gamepad is in use, on a right-click while the
    // left button is not held.
    if (!this.HasFocus || !((InputManager.GetButtonDown(InputActions.Action1)) || !InputManager.UsingGamepad && UnityEngine.Input.GetMouseButtonDown(1) && !UnityEngine.Input.GetMouseButton(0)))
      return;
    // When ChangeSuspect returns true, the slots are rebuilt from the new suspect's stored
    // Sequence.
    if (this.FramesManager.ChangeSuspect())
      this.InitializeSequenceSuspect();
  }

  protected override void OnOpen()
  {
    ScreenFade.FadeIn();
    this.ShowTutorial((System.Action) (() =>
    {
      // The open callback is cleared before it runs, so it fires once per Show.
      System.Action openCallback = this.openCallback;
      this.openCallback = (System.Action) null;
      if (openCallback != null)
        openCallback();
      this.FramesManager.ShowNewFrames();
      this.CluesList.SetTrigger("Show");
      this.isActive = true;
    }));
  }

  private void Initialize()
  {
    this.isActive = false;
    this.MainImage.Initialize(this.investigation, this.CloseButton);
    // Exactly five clue widgets are handled: those with an index below the clue count are shown
    // and initialized, and the rest are hidden. With 3 clues, widgets 0 to 2 show and 3 to 4 hide.
    for (int index = 0; index < 5; ++index)
    {
      if (index < this.investigation.Clues.Count)
      {
        ((Component) this.Clues[index]).gameObject.SetActive(true);
        this.Clues[index].Initialize(this.investigation, index);
      }
      else
        ((Component) this.Clues[index]).gameObject.SetActive(false);
    }
    this.FramesManager.Initialize(this.investigation);
    // Same day-0 first-tutorial condition as ShowTutorial; the frames stay hidden until that
    // tutorial reveals them.
    if (GameManager.State.Day == 0 && !GameSettings.Current.Tutorial.FirstInvestigation)
      this.FramesManager.CurrentPanel.HideFrames();
    this.FirstFrame.InitializeFirstFrame(this.investigation, this.CloseButton);
    this.LastFrame.InitializeLastFrame(this.investigation, this.CloseButton);
    this.InitializeSequenceSuspect();
  }

  private void InitializeSequenceSuspect()
  {
    // Frames from the previous suspect go back to the pool first. A Sequence entry of 0 means an
    // empty slot, so only nonzero ids get a frame.
    this.ClearSlots();
    SuspectInvestigation currentSuspect = this.FramesManager.CurrentSuspect;
    for (int index = 0; index < 5; ++index)
    {
      if (currentSuspect.Sequence[index] != 0)
      {
        InvestigationFrame frame = this.CreateFrame(currentSuspect.Sequence[index]);
        this.SequenceSlots[index].PutFrameOnThisSlot(frame);
        frame.EnterFast();
      }
    }
  }

  private void CheckSequence()
  {
    if (this.showingIndictmentWindow || this.FramesManager.DoingAnimation)
      return;
    SuspectInvestigation suspect = this.FramesManager.CurrentSuspect;
    this.changedSlotIndices.Clear();
    // Writes the slot state back into the suspect's Sequence and records each index that changed;
    // an empty slot stores 0.
    for (int index = 0; index < this.SequenceSlots.Length; ++index)
    {
      InvestigationFrameSlot sequenceSlot = this.SequenceSlots[index];
      int frameId;
      if (sequenceSlot.Frame != null)
      {
        frameId = sequenceSlot.Frame.FrameId;
      }
      else
      {
        frameId = 0;
      }
      if (suspect.Sequence[index] != frameId)
      {
        this.changedSlotIndices.Add(index);
        suspect.Sequence[index] = frameId;
      }
    }
    // The popup appears only when this pass changed something and the sequence is complete, so an
    // unchanged completed sequence does not reopen it.
    if (this.changedSlotIndices.Count <= 0 || !suspect.SequenceCompleted)
      return;
    this.showingIndictmentWindow = true;
    BaseWindowSingleton<SequenceCompletedPopup>.Instance.Show(suspect, (Action<bool>) (indict =>
    {
      this.showingIndictmentWindow = false;
      this.suspectIndicted = indict;
      // Accepting indicts the suspect (unless the investigation is fake), closes the screen and
      // unlocks achievements tied to specific investigation ids; Headshot also requires the
      // suspect to be guilty.
      if (indict)
      {
        if (!this.fakeInvestigation)
          suspect.Indict();
        this.Close();
        if (this.investigation.Id == "INV0010")
          AchievementsManager.UnlockAchievement(Achievements.YourOnlyPrinciple);
        if (!(this.investigation.Id == "INV0018") || !suspect.IsGuilty)
          return;
        AchievementsManager.UnlockAchievement(Achievements.Headshot);
      }
      else
      {
        // Rejecting sends back only the frames that triggered this check, using the slot indices
        // captured in this pass.
        foreach (int changedSlotIndex in this.changedSlotIndices)
          this.SendFrameToOtherList(this.SequenceSlots[changedSlotIndex]);
      }
    }));
  }

  private void ClearSlots()
  {
    foreach (InvestigationFrameSlot sequenceSlot in this.SequenceSlots)
    {
      InvestigationFrame frame = sequenceSlot.ClearSlot();
      if (frame != null)
      {
        ((Component) frame).gameObject.SetActive(false);
        this.framesPool.Add(frame);
      }
    }
  }

  /// <summary>
  /// Reuses a pooled frame when one is available, otherwise instantiates the template; either way
  /// the frame is initialized for the current suspect.
  /// </summary>
  private InvestigationFrame CreateFrame(int frameId)
  {
    InvestigationFrame frame;
    if (this.framesPool.Count > 0)
    {
      frame = this.framesPool.PopItem<InvestigationFrame>();
      ((Component) frame).gameObject.SetActive(true);
    }
    else
      frame = UnityEngine.Object.Instantiate<InvestigationFrame>(this.FrameTemplate);
    frame.InitializeFrame(this.FramesManager.CurrentSuspect, frameId, this.CloseButton);
    return frame;
  }

  public override void Close()
  {
    // closeCallback is skipped only when the screen was opened from the affairs screen and a
    // suspect was indicted; otherwise it is cleared and run once before base.Close.
    if (!this.openedOnAffairsScreen || !this.suspectIndicted)
    {
      System.Action closeCallback = this.closeCallback;
      this.closeCallback = (System.Action) null;
      if (closeCallback != null)
        closeCallback();
    }
    base.Close();
  }

  private void ShowTutorial(System.Action callback)
  {
    // Picks at most one tutorial. On day 0 it shows the full board walkthrough until
    // FirstInvestigation is saved. On later days it shows a short message until
    // InvestigationScreenTutorial is saved. For INV0010 it shows a message until
    // CarterInvestigation is saved. Otherwise callback runs at once.
    if (GameManager.State.Day == 0 && !GameSettings.Current.Tutorial.FirstInvestigation)
    {
      BaseWindowSingleton<TutorialMessageWindow>.Instance.Show();
      Animator tutorial1 = UnityEngine.Object.Instantiate<Animator>(GameAssetBundleManager.LoadPrefab<Animator>(AssetCategory.UI, "InvestigationTutorial1"), ((Component) this).transform, false);
      BaseWindowSingleton<TutorialMessageWindow>.Instance.FocusObject(((Component) tutorial1).gameObject);
      BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("InvestigationScreenTutorial1"), TutorialArrows.None, new Vector2(0f, -300f), false, (System.Action) (() => BaseWindowSingleton<TutorialMessageWindow>.Instance.Close((System.Action) (() =>
      {
        tutorial1.SetTrigger("Play");
        // Timed from the Play trigger: frames reappear after 0.66 s, the tutorial instance is
        // destroyed and the clues are shown after 1 s, and the second message follows 1 s later.
        CoroutineScheduler.Invoke((System.Action) (() => this.FramesManager.CurrentPanel.ShowFrames()), 0.66f);
        CoroutineScheduler.Invoke((System.Action) (() =>
        {
          ((Component) tutorial1).gameObject.SetActive(false);
          UnityEngine.Object.Destroy(tutorial1);
          this.CluesList.SetTrigger("Show");
          CoroutineScheduler.Invoke((System.Action) (() =>
          {
            BaseWindowSingleton<TutorialMessageWindow>.Instance.Show();
            BaseWindowSingleton<TutorialMessageWindow>.Instance.FadeOutFocusObject();
            BaseWindowSingleton<TutorialMessageWindow>.Instance.FocusObject(((Component) this.CluesList).gameObject);
            BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("InvestigationScreenTutorial2"), TutorialArrows.TopRightDiagonal, new Vector2(290f, 120f), false, (System.Action) (() =>
            {
              BaseWindowSingleton<TutorialMessageWindow>.Instance.FadeOutFocusObject();
              BaseWindowSingleton<TutorialMessageWindow>.Instance.FocusObject(((Component) this.FramesManager.CurrentPanel).gameObject);
              BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("InvestigationScreenTutorial3"), TutorialArrows.Right, new Vector2(240f, -220f), false, (System.Action) (() =>
              {
                // Each tutorial flag is saved before closing so that tutorial is not shown again;
                // callback is then handed to TutorialMessageWindow.Close.
                GameSettings.Current.Tutorial.FirstInvestigation = true;
                GameSettings.Current.Save();
                BaseWindowSingleton<TutorialMessageWindow>.Instance.Close(callback);
              }));
            }));
          }), 1f);
        }), 1f);
      }))));
    }
    else if (GameManager.State.Day != 0 && !GameSettings.Current.Tutorial.InvestigationScreenTutorial)
    {
      BaseWindowSingleton<TutorialMessageWindow>.Instance.Show();
      BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("InvestigationScreenRealTutorial"), TutorialArrows.None, new Vector2(0f, 0f), false, (System.Action) (() =>
      {
        GameSettings.Current.Tutorial.InvestigationScreenTutorial = true;
        GameSettings.Current.Save();
        BaseWindowSingleton<TutorialMessageWindow>.Instance.Close(callback);
      }));
    }
    else if (this.investigation.Id == "INV0010" && !GameSettings.Current.Tutorial.CarterInvestigation)
    {
      BaseWindowSingleton<TutorialMessageWindow>.Instance.Show();
      BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("FakeCarterInvestigationTutorial"), TutorialArrows.None, new Vector2(0f, 0f), false, (System.Action) (() =>
      {
        GameSettings.Current.Tutorial.CarterInvestigation = true;
        GameSettings.Current.Save();
        BaseWindowSingleton<TutorialMessageWindow>.Instance.Close(callback);
      }));
    }
    else
      callback();
  }
}
