/*
 * Each frame, opens an accordion element, or failing that activates Target, only while the device
 * is MouseAndKeyboard, so touch screens count as not matching; Reset picks up a local accordion
 * element.
 */
using UnityEngine.UI.Extensions;
using UnityEngine;

public class ShowIfMouseKeyboard : MonoBehaviour
{
    [SerializeField]
    private GameObject Target;

    [SerializeField]
    private AccordionElement AccordionElement;

    void Reset()
    {
        if (AccordionElement == null)
            AccordionElement = GetComponent<AccordionElement>();
    }

    void Update()
    {
        if (AccordionElement != null)
            AccordionElement.isOn = InputManager.CurrentDevice == InputDevices.MouseAndKeyboard;
        else
            Target.SetActive(InputManager.CurrentDevice == InputDevices.MouseAndKeyboard);
    }
}
