/*
 * Hands out OutlineEffect instances through static methods, reusing cleared effects from a static
 * pool before instantiating the prefab. Automatic outlines are keyed by their main object, so a
 * repeat request only updates color and fade. Manual outlines live only in the active list and
 * come back through OnOutlineManuallyCleared. Awake registers the instance and adds two depth-only
 * orthographic cameras under the game camera; before that and after OnDestroy, the static calls do
 * nothing. A fade coroutine lowers the shared Alpha that fading outlines multiply into their
 * color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OutlineEffectManager : MonoBehaviour
{
    [SerializeField]
    public Camera GameCamera = null;
    [SerializeField]
    private OutlineEffect EffectPrefab = null;
    [SerializeField]
    private LayerMask OutlineGatherLayer = default(LayerMask);
    [SerializeField]
    private LayerMask OutlineOverlayLayer = default(LayerMask);

    private static List<OutlineEffect> effectsPool = new List<OutlineEffect>();
    private static Dictionary<GameObject, OutlineEffect> outlinesDic = new Dictionary<GameObject, OutlineEffect>();
    /// <summary>
    /// Every active outline, automatic or manual; the fade coroutine refreshes these.
    /// </summary>
    private static List<OutlineEffect> outlines = new List<OutlineEffect>();
    private Camera outlineCamera;
    private static OutlineEffectManager instance;

    public static float Alpha { get; private set; }

    public static OutlineEffect SetOutline(GameObject obj, GameObject additional, Color color, bool handledManually = false, bool allowFade = true)
    {
        if (instance == null)
            return null;
        // Manual requests always get a new effect, even for an object that already has one.
        if (!handledManually && outlinesDic.ContainsKey(obj))
        {
            var exitedEffect = outlinesDic[obj];
            exitedEffect.AllowFade = allowFade;
            exitedEffect.Color = color;
            return exitedEffect;
        }

        OutlineEffect effect = null;
        if (effectsPool.Count > 0)
        {
            effect = effectsPool.PopItem();
        }
        else
        {
            effect = Instantiate(instance.EffectPrefab);
            effect.Initialize(instance);
        }
        effect.AllowFade = allowFade;
        effect.SetOutlineObject(obj, additional, color);
        // Set after SetOutlineObject, because its internal ClearOutline would otherwise treat the
        // effect as manual and push it into the pool.
        effect.IsHandledManually = handledManually;
        if (!handledManually)
            outlinesDic[obj] = effect;
        outlines.Add(effect);

        return effect;
    }

    public static void SetOutlineExclusive(GameObject obj, GameObject additional, Color color)
    {
        if (instance == null)
            return;
        // Returns early when the object is already the only automatic outline, leaving its color
        // unchanged.
        if (outlinesDic.Count == 1 && outlinesDic.ContainsKey(obj))
            return;
        ClearAllAutoOutlines();
        SetOutline(obj, additional, color);
    }

    public static void ClearOutline(GameObject obj)
    {
        if (instance == null)
            return;
        if (!outlinesDic.ContainsKey(obj))
            return;

        var outline = outlinesDic[obj];
        outline.ClearOutline();
        outlinesDic.Remove(obj);
        effectsPool.Add(outline);
        outlines.Remove(outline);
    }

    public static void ClearAllAutoOutlines()
    {
        if (outlinesDic.Count == 0 || instance == null)
            return;

        // Automatic effects have IsHandledManually false, so ClearOutline makes no callback. The
        // dictionary is emptied after the loop because changing it inside foreach throws.
        foreach (var outlineKVP in outlinesDic)
        {
            outlineKVP.Value.ClearOutline();
            effectsPool.Add(outlineKVP.Value);
            outlines.Remove(outlineKVP.Value);
        }
        outlinesDic.Clear();
    }

    public static void FadeOutAllOutlines()
    {
        if (instance == null)
            return;

        // Each call starts another coroutine; concurrent ones each subtract deltaTime, so two fade
        // twice as fast.
        instance.StartCoroutine(instance.FadeOutCoroutine());
    }

    public void OnOutlineManuallyCleared(OutlineEffect outline)
    {
        outlines.Remove(outline);
        effectsPool.Add(outline);
    }

    private void Awake()
    {
        // Gather camera, one depth above the game camera, draws OutlineGatherLayer over its image
        // and clears only depth.
        var cameraObj = new GameObject("OutlineCamera");
        cameraObj.hideFlags = HideFlags.DontSave;
        cameraObj.transform.SetParent(GameCamera.transform, false);
        cameraObj.transform.localPosition = Vector3.zero;
        cameraObj.transform.localScale = Vector3.one;
        outlineCamera = cameraObj.AddComponent<Camera>();
        outlineCamera.clearFlags = CameraClearFlags.Depth;
        outlineCamera.orthographic = true;
        outlineCamera.orthographicSize = GameCamera.orthographicSize;
        outlineCamera.cullingMask = OutlineGatherLayer;
        outlineCamera.depth = GameCamera.depth + 1;
        outlineCamera.farClipPlane = GameCamera.farClipPlane;
        outlineCamera.allowMSAA = false;
        outlineCamera.useOcclusionCulling = false;

        // Overlay camera draws OutlineOverlayLayer above the gather camera; it is not stored, so
        // LateUpdate never updates its size.
        var secondcameraObj = new GameObject("OutlineOverlayCamera");
        secondcameraObj.hideFlags = HideFlags.DontSave;
        secondcameraObj.transform.SetParent(GameCamera.transform, false);
        secondcameraObj.transform.localPosition = Vector3.zero;
        secondcameraObj.transform.localScale = Vector3.one;
        var secondCamera = secondcameraObj.AddComponent<Camera>();
        secondCamera.clearFlags = CameraClearFlags.Depth;
        secondCamera.orthographic = true;
        secondCamera.orthographicSize = GameCamera.orthographicSize;
        secondCamera.cullingMask = OutlineOverlayLayer;
        secondCamera.depth = GameCamera.depth + 2;
        secondCamera.farClipPlane = GameCamera.farClipPlane;
        secondCamera.allowMSAA = false;
        secondCamera.useOcclusionCulling = false;

        instance = this;
        Alpha = 1f;
    }

    void LateUpdate()
    {
        // Keeps the gather camera's view matching the game camera when its zoom changes.
        outlineCamera.orthographicSize = GameCamera.orthographicSize;
    }

    private IEnumerator FadeOutCoroutine()
    {
        while (Alpha > 0f)
        {
            // Falls from 1 to 0 over about one second; each frame refreshes every active outline's
            // material color.
            Alpha = Mathf.Clamp01(Alpha - Time.deltaTime);
            for (int i = 0; i < outlines.Count; i++)
            {
                outlines[i].UpdateColor();
            }
            yield return null;
        }
    }

    void OnDestroy()
    {
        effectsPool.Clear();
        outlinesDic.Clear();
        outlines.Clear();
        // With instance cleared, the static methods become no-ops.
        instance = null;
    }
}
