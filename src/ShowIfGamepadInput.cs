/*
 * Each frame, sets an accordion element's open state from UsingGamepad when one is assigned, and
 * otherwise Target's active state; Reset picks up a local accordion element.
 */
using UnityEngine;

public class ShowIfGamepadInput : MonoBehaviour
{
    [SerializeField]
    private GameObject Target;

    [SerializeField]
    private UnityEngine.UI.Extensions.AccordionElement AccordionElement;

    void Reset()
    {
        if (AccordionElement == null)
            AccordionElement = GetComponent<UnityEngine.UI.Extensions.AccordionElement>();
    }

    void Update()
    {
        if (AccordionElement != null)
            AccordionElement.isOn = InputManager.UsingGamepad;
        else
            Target.SetActive(InputManager.UsingGamepad);
    }
}
