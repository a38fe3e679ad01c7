/*
 * Lists one card for each gang that is not closed, whenever the tab is enabled or UpdateGangs is
 * called. Old cards are destroyed first, and the NoGangs placeholder shows when no card was
 * created.
 */
using System.Collections.Generic;
using UnityEngine;

public class GangsTab : MonoBehaviour
{
    [SerializeField]
    GangCard GangCardTemplate;

    [SerializeField]
    Transform Grid;

    [SerializeField]
    GameObject NoGangs;

    List<GangCard> cards = new List<GangCard>();

    public void UpdateGangs()
    {
        ClearList();
        FillList();
    }

    void OnEnable()
    {
        UpdateGangs();
    }

    void ClearList()
    {
        foreach (var card in cards)
        {
            // Destroy is deferred until the end of the frame, so old cards remain in the hierarchy
            // briefly while the new ones are added.
            Destroy(card.gameObject);
        }

        cards.Clear();
    }

    void FillList()
    {
        foreach (var gang in GameManager.State.Gangs.Items)
        {
            if (gang.IsClosed) continue;

            var card = Instantiate(GangCardTemplate.gameObject).GetComponent<GangCard>();
            card.Initialize(gang);
            card.transform.SetParent(Grid);
            cards.Add(card);
        }

        NoGangs.SetActive(cards.Count == 0);
    }
}
