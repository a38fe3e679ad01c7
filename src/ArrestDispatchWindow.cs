/*
 * Dispatch window for an arrest assignment. It shows the suspect portrait and sums the
 * Professionalism stat of every Employee among the assigned cards into a gauge. Sending is allowed
 * only once that sum reaches the arrest's required Professionalism.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ArrestDispatchWindow : DispatchWindowSingletone<ArrestDispatchWindow> {

	[SerializeField] private Image SuspectPortrait;
    [SerializeField] private AssignmentGauge Gauge;

    private InvestigationArrest arrest;
    private int currentPoints;

    protected override bool CanSend { 
        get { return currentPoints >= arrest.Professionalism; }
    }

    protected override void OnInitialize(Assignment assignment) {
        arrest = assignment as InvestigationArrest;
        SuspectPortrait.sprite = arrest.Portrait;
        Gauge.Initialize(arrest.Professionalism);
    }

    /// <summary>
    /// The sum is recomputed from zero on each change, and cards that are not Employees add nothing
    /// to it.
    /// </summary>
    protected override void OnCardsChanged() {
        currentPoints = 0;

        for (int i = 0; i < Resources.Count; i++) {
            var resource = Resources[i];
            if (resource is Employee) {
                currentPoints += (resource as Employee).Stats.Professionalism;
            }
        }

        Gauge.SetCurrentPoints(currentPoints);
    }
}
