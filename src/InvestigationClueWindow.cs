/*
 * Paged viewer for an investigation's witness clues, where each page shows a localized witness
 * name, an optional description, the story and a paper colour. The paper grows until the story
 * fits. Paging wraps around and only moves the index, page counter and animator trigger. A moving
 * flag rejects further paging until OnAnimationCompleted clears it, and the text itself changes
 * only when UpdateInfo is called.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InvestigationClueWindow : BaseWindowSingleton<InvestigationClueWindow> {
    [SerializeField] private Image Paper;
    [SerializeField] private RectTransform PaperRect;
    [SerializeField] private TextMeshProUGUI WitnessName;
    [SerializeField] private TextMeshProUGUI Text;
    [SerializeField] private RectTransform TextRect;
    [SerializeField] private PageCounter PageCounter; 
    [SerializeField] private GameObject NextButton;
    [SerializeField] private GameObject PreviousButton;
    [SerializeField] private Vector2 MinSize = new Vector2(1100f, 600f);
    [SerializeField] private Vector2 MaxSize = new Vector2(1600f, 800f);

    [System.NonSerialized]
    private Investigation investigation;
    private int index;
    private bool moving;

    public void Show(Investigation investigation, int index) {
        this.investigation = investigation;
        this.index = index;
        this.PageCounter.SetIndex(index, investigation.Clues.Count);
        Open();
        UpdateInfo();
    }

    public void ShowNext() {
        // With one clue or none there is nothing to page to.
        if (moving || investigation.Clues.Count <= 1) {
            return;
        }

        index++;

        if (index >= investigation.Clues.Count) {
            index = 0;
        }

        moving = true;
        Animator.SetTrigger("ShowNext");
        this.PageCounter.SetIndex(index, investigation.Clues.Count);
    }

    public void ShowPrevious() {
        if (moving || investigation.Clues.Count <= 1) {
            return;
        }

        moving = true;

        index--;

        if (index < 0) {
            index = investigation.Clues.Count - 1;
        }

        Animator.SetTrigger("ShowPrevious");
        this.PageCounter.SetIndex(index, investigation.Clues.Count);
    }

    public void OnAnimationCompleted() {
        moving = false;
    }

    public void UpdateInfo() {
        string witnessNameText = TextDatabase.Localize(investigation.Clues.GetWitnessNameId(index));
        string descriptionText = TextDatabase.Localize(investigation.Clues.GetWitnessDescriptionId(index));
        
        // The comma is added only when a description exists.
        if (!string.IsNullOrEmpty(descriptionText)) {
            this.WitnessName.text = witnessNameText + ", " + descriptionText;
        } else {
            this.WitnessName.text = witnessNameText;
        }
        this.Text.text = TextDatabase.Localize(investigation.Clues.GetWitnessStoryId(index));
        Paper.color = investigation.Clues.GetClueColor(index);
        
        StartCoroutine(SetSize());
    }

    /// <summary>
    /// Tries six paper sizes from MinSize to MaxSize in steps of 0.2; for example, step 2 gives
    /// 1300 by 680. After each size it waits a frame and forces a canvas rebuild so the text rect
    /// reports its height, stopping at the first size taller than the text. Text is measured at
    /// font size 25, then raised to 35 if it fills under half the paper or to 30 if under three
    /// quarters.
    /// </summary>
    private IEnumerator SetSize() {
        this.Text.fontSize = 25;

        for (int i = 0; i <= 5; i++) {
            var size = Vector2.Lerp(MinSize, MaxSize, i / 5f);
            PaperRect.sizeDelta = size;

            yield return null;

            Canvas.ForceUpdateCanvases();

            if (this.TextRect.rect.height < size.y) {
                break;
            }

        }


        if (TextRect.rect.height < PaperRect.rect.height * 0.5f) {
            this.Text.fontSize = 35;
        } else if (TextRect.rect.height < PaperRect.rect.height * 0.75f) {
            this.Text.fontSize = 30;
        }
    }

    protected override void Update() {
        NextButton.SetActive(!InputManager.UsingGamepad);
        PreviousButton.SetActive(!InputManager.UsingGamepad);
    }

}
