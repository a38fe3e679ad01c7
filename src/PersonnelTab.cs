/*
 * A personnel tab with grids for two shifts, which calls FillTheLists each time it is enabled.
 * AddEmployeeCard clones the card template into a grid at unit scale and initializes it with an
 * employee. ClearList destroys a list's card objects and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PersonnelTab : MonoBehaviour
{
    [SerializeField]
    private RectTransform ShiftAGrid;

    [SerializeField]
    private RectTransform ShiftBGrid;

    [SerializeField]
    private EmployeeCard CardTemplate;

    private void OnEnable()
    {
        FillTheLists();
    }

    private void FillTheLists()
    {
    }

    private void ClearList(List<EmployeeCard> cards)
    {
        foreach (EmployeeCard card in cards)
        {
            Destroy(card.gameObject);
        }

        cards.Clear();
    }

    private EmployeeCard AddEmployeeCard(Employee employee, RectTransform grid)
    {
        EmployeeCard card = GameObject.Instantiate(CardTemplate.gameObject).GetComponent<EmployeeCard>();
        card.transform.SetParent(grid);
        card.transform.localScale = Vector3.one;

        card.Initialize(employee);
        return card;
    }
}
