/*
 * Shows the sniper's energy bar. SetEnergy draws the bar at once; CheckForChanges runs a
 * one-second coroutine from the previous energy to the current one, then marks the change shown
 * and refreshes the map cards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SniperCard : MonoBehaviour
{
    [SerializeField] Image EnergyBar;
    private int previousEnergy;

    private Sniper Sniper { get { return GameManager.State.Sniper; } }

    public void Initialize()
    {
        SetEnergy(Sniper.Energy);
    }

    public void SetEnergy(int energy)
    {
        Color[] colors = EmployeeDatabase.Instance.SniperEnergyColors;
        // The colour table is indexed at energy - 1, so energy must be between 1 and its length.
        EnergyBar.color = colors[energy - 1];
        var fill = ((float)energy) / ((float)GameManager.State.Sniper.MaxEnergy);
        EnergyBar.fillAmount = Sniper.GetEnergyFillAmount(fill);
        previousEnergy = Sniper.Energy;
        Sniper.EnergyChangeShown = true;
    }

    public void CheckForChanges()
    {
        if (this.Sniper.Energy != this.previousEnergy)
        {
            StartCoroutine(EnergyAnimation(this.previousEnergy, this.Sniper.Energy));
            // previousEnergy updates at once, so a further change during the animation starts a
            // second coroutine.
            this.previousEnergy = this.Sniper.Energy;
        }
    }

    public IEnumerator EnergyAnimation(int originalEnergy, int newEnergy)
    {
        float duration = 1f; // <-- time of the lerp animation
        var gradient = EmployeeDatabase.Instance.SniperEnergyColor;
        float t = 0.0f;
        // Uses unscaled time, so the bar animates even when the time scale is 0. Mathf.Lerp clamps
        // t, so the last frame lands exactly on newEnergy. From 2 to 4 with a maximum of 4,
        // halfway gives a fill of 3/4.
        while (t <= 1.0)
        {
            t += Time.unscaledDeltaTime / duration; 
            var fill = Mathf.Lerp((float)originalEnergy, (float)newEnergy, t) / this.Sniper.MaxEnergy;
            EnergyBar.fillAmount = this.Sniper.GetEnergyFillAmount(fill);
            EnergyBar.color = gradient.Evaluate(fill);
            yield return null;
        }

        Sniper.EnergyChangeShown = true;
        MapCardList.Instance.UpdateCards();
    }
}
