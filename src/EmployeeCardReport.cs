/*
 * Wraps an EmployeeCard for a report screen, adding a stay-on-call overlay and replaying
 * professionalism and energy changes on demand. Each animation is set up with its Initialize
 * method and then started with the matching Play method.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EmployeeCardReport : MonoBehaviour
{
    public Employee Employee
    {
        get
        {
            if (EmployeeCard != null)
            {
                return EmployeeCard.Employee;
            }
            return null;
        }
    }

    [SerializeField]
    public EmployeeCard EmployeeCard;

    [SerializeField]
    private ProfessionalismAnimation ProfessionalismAnimation;

    [SerializeField]
    private Image Energy;

    [SerializeField]
    private Image Drunk;

    [SerializeField]
    private Image StayOverlay;

    private int originalEnergy;
    private int newEnergy;


    public void Initialize(Employee cop)
    {
        StayOverlay.gameObject.SetActive(cop.IsStayingOnCall);

        EmployeeCard.Initialize(cop);
    }

    public void InitializeProfessionalism(int originalProfessionalism, int professionalismChange)
    {
        ProfessionalismAnimation.InitializeAnimation(originalProfessionalism, professionalismChange);
    }

    public void PlayProfessionalismAnimation()
    {
        ProfessionalismAnimation.PlayAnimation();
    }

    /// <summary>
    /// Stores the pair for PlayEnergyAnimation and presets this object's own Energy image to the
    /// starting fill; for example, 2 of a maximum of 5 gives 0.4.
    /// </summary>
    public void InitializeEnergyAnimation(int originalEnergy, int newEnergy)
    {
        this.originalEnergy = originalEnergy;
        this.newEnergy = newEnergy;
        Energy.fillAmount = (float)originalEnergy / (float)GameParametersDatabase.Instance.EmployeeMaxEnergy;
    }

    public void PlayEnergyAnimation()
    {
        // The card's coroutine runs on this component, so it animates the card's energy bar and
        // stops if this object is disabled.
        StartCoroutine(EmployeeCard.EnergyAnimation(originalEnergy, newEnergy));
    }

    public void PlayDrunkAnimation()
    {
    }

    /// <summary>
    /// Scale follows 1 + sin(2πt)/2 in the first half, peaking at 1.5 when t = 0.25 and back to 1
    /// at t = 0.5, while alpha rises with t.
    /// </summary>
    private IEnumerator DrunkAnimation()
    {
        Drunk.gameObject.SetActive(true);
        float duration = 1;
        float t = 0;
        Color col = Drunk.color;
        float scale = 1f;
        while (t <= 1)
        {
            t += Time.unscaledDeltaTime / duration;
            if (t <= 0.5f)
            {
                scale = 1 + Mathf.Sin(t * Mathf.PI * 2) / 2;
            }
            else
            {
                scale = 1;
            }
            Drunk.transform.localScale = Vector3.one * scale;
            col.a = t;
            Drunk.color = col;
            yield return null;
        }
    }
}
