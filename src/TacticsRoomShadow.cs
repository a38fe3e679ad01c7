/*
 * Registers its renderer with TacticsRoomShadowManager and reports visibility changes to it.
 * reportedVisible prevents adding it twice, and a renderer that had to be looked up in Awake is
 * reported visible at once.
 */
using UnityEngine;

public class TacticsRoomShadow : MonoBehaviour
{
    [SerializeField]
    private Renderer Renderer;

    private bool reportedVisible;

    void Reset()
    {
        Renderer = GetComponent<Renderer>();
    }

    void Awake()
    {
        if (Renderer == null)
        {
            Renderer = GetComponent<Renderer>();
            TacticsRoomShadowManager.RegisterObject(Renderer);
            TacticsRoomShadowManager.OnObjectVisible(Renderer);
            reportedVisible = true;
        }
        else
        {
            TacticsRoomShadowManager.RegisterObject(Renderer);
        }
    }

    void OnBecameVisible()
    {
        if (reportedVisible)
            return;
        TacticsRoomShadowManager.OnObjectVisible(Renderer);
        reportedVisible = true;
    }

    void OnBecameInvisible()
    {
        TacticsRoomShadowManager.OnObjectInvisible(Renderer);
        reportedVisible = false;
    }
}
