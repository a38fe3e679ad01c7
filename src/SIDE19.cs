/*
 * Silver side quest whose success allows SIDE0020 to be scheduled, and whose failure injures the
 * first allocated officer by 5 or 6.
 */
using UnityEngine;

public class SIDE19 : SideQuest
{
    public SIDE19(SideQuestData data) : base(data)
    {
        IsSilver = true;
    }

    protected override void OnOfficersArrived()
    {
        base.OnOfficersArrived();
        if (IsSuccessfull) {
            GameManager.State.SideQuests.Side19IsSuccessful = true;
        } else {
            Employee employee = AllocatedResources[0] as Employee;
            employee.GetInjured(Random.Range(5, 7));
        }
    }
}
