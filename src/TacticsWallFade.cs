/*
 * Feeds the wall-fade shader globals: the cursor position each frame, and the fade distance and
 * minimum alpha whenever the component is enabled or edited in the inspector.
 */
using UnityEngine;

public class TacticsWallFade : MonoBehaviour
{
    [SerializeField]
    private SelectedCell Cursor;

    [SerializeField]
    private float FadeDistance = 4;

    [SerializeField]
    [Range(0, 1f)]
    private float FadeMinAlpha = .5f;

    /// <summary>
    /// Property IDs are looked up once and shared by all instances; -1 marks an ID not fetched yet.
    /// </summary>
    private static int WallsFadePositionId = -1;
    private static int WallsFadeDistaceId = -1;
    private static int WallsFadeMinAlphaId = -1;

    private void OnEnable()
    {
        SetFadeDistance();
        SetFadeMinAlpha();
    }

    private void OnValidate()
    {
        SetFadeDistance();
        SetFadeMinAlpha();
    }

    /// <summary>
    /// LateUpdate runs after every Update, so the position sent is where the cursor ended up this
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        if (WallsFadePositionId == -1) {
            WallsFadePositionId = Shader.PropertyToID("_WallsFadePosition");
        }
        Shader.SetGlobalVector(WallsFadePositionId, Cursor.transform.position);
    }

    private void SetFadeDistance()
    {
        if (WallsFadeDistaceId == -1) {
            WallsFadeDistaceId = Shader.PropertyToID("_WallsFadeDistance");
        }
        Shader.SetGlobalFloat(WallsFadeDistaceId, FadeDistance);
    }

    private void SetFadeMinAlpha()
    {
        if (WallsFadeMinAlphaId == -1) {
            WallsFadeMinAlphaId = Shader.PropertyToID("_WallsFadeMinAlpha");
        }
        Shader.SetGlobalFloat(WallsFadeMinAlphaId, FadeMinAlpha);
    }
}
