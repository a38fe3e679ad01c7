/*
 * Turns this dial to follow a knob: each LateUpdate, the knob's local X angle, times
 * RotationScale, becomes the dial's local Y angle, offset by -90. It also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RadioDial : MonoBehaviour
{
    [SerializeField]
    private float RotationScale = 1f;
    [SerializeField]
    private Transform Knob;

    private void LateUpdate()
    {
        if (Knob == null) return;

        var knobRotation = Knob.transform.localRotation.eulerAngles * RotationScale;
        var dialRotation = transform.localRotation.eulerAngles;
        // For example, a knob X angle of 30 with a scale of 2 gives a dial Y of -90 + 60 = -30.
        // The other two angles keep their current values.
        dialRotation.y = -90 + knobRotation.x;
        transform.localRotation = Quaternion.Euler(dialRotation);
    }
}
