/*
 * Each frame, activates Target only while the current input device equals InputDevice.
 */
using UnityEngine;

public class ShowIfInputDevice : MonoBehaviour {

    [SerializeField]
    private InputDevices InputDevice;
    [SerializeField]
    private GameObject Target;

    public void Update()
    {
        Target.SetActive(InputManager.CurrentDevice == InputDevice);
    }
}
