/*
 * Lays out trade cards in a fixed-column grid inside a RectTransform and animates the grid closing
 * gaps when cards are hidden. AddItem places each new card in the next slot and grows the
 * container's height to fit it. The cards and initialPositions lists run in parallel and are kept
 * at the same index. ShowVisible computes packed targets for the visible cards and moves cards and
 * height together, then keeps those targets as the new positions and drops the hidden cards. The
 * column count and the top-left cell centre are computed once, on the first add, from Width,
 * CellSize and Spacing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TradeAnimatedGrid : MonoBehaviour {
    [SerializeField]
    private Vector2 CellSize = new Vector2(590f, 202f);

    [SerializeField]
    private Vector2 Spacing = new Vector2(30f, 30f);

    [SerializeField]
    private float Speed = 1f;

    [SerializeField]
    private float Delay = 1f;

    [SerializeField]
    private RectTransform RectTransform;

    [SerializeField]
    private ScrollRect Scroll;

    private List<TradeItem> cards = new List<TradeItem>();

    /// <summary>
    /// Countdown that LateUpdate decrements; positions are reapplied only on the frame it reaches
    /// exactly zero, so AddItem resetting it to 2 reapplies them on the second LateUpdate after the
    /// latest add.
    /// </summary>
    private int framesTillUpdatePositions = 2;

    [SerializeField]
    private float Width;

    private bool initialized;

    private int itemsInARow;

    private Vector2 topLeft;

    private List<Vector2> initialPositions = new List<Vector2>();

    private List<Vector2> finalPositions = new List<Vector2>();

    public void AddItem(TradeItem item) {
        cards.Add(item);
        RectTransform rectTransform = item.GetComponent<RectTransform>();
        rectTransform.sizeDelta = CellSize;
        item.transform.SetParent(RectTransform, false);
        SetInitialPosition(cards.Count - 1);
        RectTransform.sizeDelta = new Vector2(0f, GetSize(cards.Count - 1));
        framesTillUpdatePositions = 2;
    }

    public IEnumerator ShowVisible(System.Action callback) {
        yield return new WaitForSeconds(Delay);
        int numSelected = CalculateFinalPositions();
        float startSize = RectTransform.sizeDelta.y;
        float finalSize = GetSize(numSelected - 1);
        float t = 0f;
        // Speed is progress per second, so the animation lasts about 1 / Speed seconds. Hidden
        // cards stay still because CalculateFinalPositions gave them their starting slots as
        // targets.
        while (t < 1f) {
            t = Mathf.Clamp01(t + Time.deltaTime * Speed);
            RectTransform.sizeDelta = new Vector2(0f, Mathf.Lerp(startSize, finalSize, t));
            for (int i = 0; i < cards.Count; i++) {
                TradeItem tradeItem = cards[i];
                if (tradeItem.IsVisible) {
                    tradeItem.transform.localPosition = Vector2.Lerp(initialPositions[i], finalPositions[i], t);
                }
            }
            yield return null;
        }
        for (int j = 0; j < initialPositions.Count; j++) {
            initialPositions[j] = finalPositions[j];
        }
        finalPositions.Clear();
        // Removes hidden cards from both parallel lists together, stepping k back so the card that
        // shifted into slot k is checked next.
        for (int k = 0; k < cards.Count; k++) {
            if (!cards[k].IsVisible) {
                cards[k].gameObject.SetActive(value: false);
                cards[k].Interactable = false;
                cards.RemoveAt(k);
                initialPositions.RemoveAt(k);
                k--;
            }
        }
        yield return null;
        callback();
    }

    public void Clear() {
        cards.Clear();
        initialPositions.Clear();
        finalPositions.Clear();
    }

    private void LateUpdate() {
        framesTillUpdatePositions--;
        if (framesTillUpdatePositions == 0) {
            UpdatePositions();
        }
    }

    private void UpdatePositions() {
        for (int i = 0; i < cards.Count; i++) {
            cards[i].transform.localPosition = initialPositions[i];
        }
    }

    private void SetInitialPosition(int index) {
        Initialize();
        Vector2 positionForIndex = GetPositionForIndex(index);
        cards[index].transform.localPosition = positionForIndex;
        initialPositions.Add(positionForIndex);
    }

    private int CalculateFinalPositions() {
        int result = 0;
        for (int i = 0; i < cards.Count; i++) {
            if (finalPositions.Count <= i) {
                finalPositions.Add(Vector2.zero);
            }
            TradeItem tradeItem = cards[i];
            if (tradeItem.IsVisible) {
                finalPositions[i] = GetPositionForIndex(result);
                result++;
            } else {
                finalPositions[i] = initialPositions[i];
            }
        }
        return result;
    }

    /// <summary>
    /// Example with 590 by 202 cells, spacing 30 and two per row: index 3 is row 1, column 1, so
    /// from topLeft (295, -101) it lands at (915, -333).
    /// </summary>
    private Vector2 GetPositionForIndex(int index) {
        int row = index / itemsInARow;
        int column = index % itemsInARow;
        Vector2 result = topLeft;
        result.x += (float)column * (CellSize.x + Spacing.x);
        result.y -= (float)row * (CellSize.y + Spacing.y);
        return result;
    }

    /// <summary>
    /// Example with two per row: lastIndex 4 is row 2, giving 3 * 202 + 2 * 30 = 666. A lastIndex
    /// of -1 truncates to row 0, so with no visible cards the height stays at one row.
    /// </summary>
    private float GetSize(int lastIndex) {
        int lastRow = lastIndex / itemsInARow;
        return (float)(lastRow + 1) * CellSize.y + (float)lastRow * Spacing.y;
    }

    private void Reset() {
        Width = base.GetComponent<RectTransform>().rect.width;
    }

    private void Initialize() {
        if (!initialized) {
            initialized = true;
            // Counts how many cells fit across: with Width 1240 the loop passes at 1240 and at
            // 620, giving two columns.
            for (float remainingWidth = Width; remainingWidth >= CellSize.x; remainingWidth -= CellSize.x + Spacing.x) {
                itemsInARow++;
            }
            topLeft = new Vector2(CellSize.x / 2f, (0f - CellSize.y) / 2f);
        }
    }
}
