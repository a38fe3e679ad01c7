/*
 * Blends the animated pose toward a captured target pose in LateUpdate, by a serialized factor.
 * InitializeTargetTransform must run first; until then, and while Factor is 0, the animation is
 * left untouched.
 */
using UnityEngine;

public class AnimationOverride : MonoBehaviour
{
    [Range(0, 1)]
    [SerializeField]
    float Factor = 0f;

    private Vector3 position;
    private Quaternion rotation;
    private Vector3 scale;

    private bool initialized = false;

    public void InitializeTargetTransform(Transform target)
    {
        transform.position = position = target.position;
        transform.rotation = rotation = target.rotation;
        transform.localScale = scale = target.localScale;

        initialized = true;
    }

    void LateUpdate()
    {
        if (Factor == 0 || initialized == false)
            return;

        var pos = transform.position;
        var rot = transform.rotation;
        var sca = transform.localScale;
        // Factor 1 snaps to the stored pose; with Factor 0.5, animated x 0 and stored x 10, the
        // result is x 5.
        transform.position = Vector3.Lerp(pos, position, Factor);
        transform.rotation = Quaternion.Lerp(rot, rotation, Factor);
        transform.localScale = Vector3.Lerp(sca, scale, Factor);
    }
}
