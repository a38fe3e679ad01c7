/*
 * Shows an employee's occupation as an icon with a countdown ring that fades in while time remains
 * and fades out after. CheckForOccupationChange starts a cycle, and Update runs it until the
 * fade-out ends and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmployeeOccupationUI : MonoBehaviour
{
    [SerializeField]
    private Image Icon;

    [SerializeField]
    private Image Timer;

    private Employee employee;

    private bool updatingOccupation;

    private Color color = Color.white;

    private float FadeSpeed = 3f;

    public void Initialize(Employee employee)
    {
        this.employee = employee;
        CheckForOccupationChange();
    }

    public void CheckForOccupationChange()
    {
        // A new cycle is ignored while one is still fading, or when there is no occupation.
        if (updatingOccupation || employee.Occupation == EmployeeOccupations.None)
        {
            return;
        }
        gameObject.SetActive(true);

        updatingOccupation = true;
        color.a = 0;
        
        // The ring turns -120 degrees per unit of duration and fills by remaining over three, so
        // 1.5 remaining fills half.
        Timer.transform.localRotation = Quaternion.Euler(0,0,- 120 * employee.OccupationDuration);
        Timer.fillAmount = employee.OccupationRemaining / 3f;
        Timer.color = color;

        Icon.sprite = employee.Occupation.GetIcon();
        Icon.color = color;
    }

    private void Update()
    {
        Timer.fillAmount = employee.OccupationRemaining / 3f;
        if (employee.OccupationRemaining > 0)
        {
            // At speed 3, alpha goes from 0 to 1 in about a third of a second.
            color.a = Mathf.Clamp01(color.a + Time.deltaTime * FadeSpeed);
        }
        else
        {
            color.a = Mathf.Clamp01(color.a - Time.deltaTime * FadeSpeed);

            if(color.a <= 0)
            {
                updatingOccupation = false;
                gameObject.SetActive(false);
            }
        }
        Timer.color = color;
        Icon.color = color;
    }
}
