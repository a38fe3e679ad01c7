/*
 * Card for one officer in a list. It fills an employee card and a stats panel, passes clicks and
 * highlights to the callbacks given at Initialize, and mirrors its selected state into the
 * Animator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UnitInfoCard : UIListItem
{
    [SerializeField]
    private EmployeeCard Card;

    [SerializeField]
    private UnitStatsUI StatsUI;

    public Employee Employee { get; private set; }
    private bool cardIsSelected;

    private Action<UnitInfoCard> highlightCallback;
    private Action<UnitInfoCard> clickCallback;

    public bool CardIsSelected
    {
        get
        {
            return cardIsSelected;
        }
        set
        {
            // Each set writes the IsSelected parameter of the Animator on the same GameObject.
            cardIsSelected = value;

            gameObject.GetComponent<Animator>().SetBool("IsSelected", value);
        }
    }

    public void Initialize(Employee employee, Action<UnitInfoCard> highlightCallback = null, Action<UnitInfoCard> clickCallback = null)
    {
        this.highlightCallback = highlightCallback;
        this.clickCallback = clickCallback;

        Employee = employee;

        UpdateInfo();
    }

    /// <summary>
    /// Rebuilds both panels from the current employee data; AutoAssign calls it again after items
    /// change.
    /// </summary>
    public void UpdateInfo()
    {
        Card.Initialize(Employee);
        StatsUI.Initialize(Employee);
    }

    protected override void OnClick()
    {
        if (clickCallback != null)
            clickCallback(this);
    }

    protected override void OnHighlight()
    {
        if (highlightCallback != null)
            highlightCallback(this);
    }

    private void OnDisable()
    {
        cardIsSelected = false;
    }
}
