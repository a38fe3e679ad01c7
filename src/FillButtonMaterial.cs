/*
 * Works as a hold-to-activate button but shows progress through the _Fill float of its image's
 * material rather than an Image fill amount. Holding raises fill by FillSpeed per second and
 * releasing drains it. Reaching 1 invokes OnActivated once and stops updates until the component
 * is enabled again.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class FillButtonMaterial : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] Image FillImage;
    [SerializeField] Color FillColor = Color.red;
    [SerializeField] float FillSpeed = 1;
    [SerializeField] UnityEvent OnActivated;

    Material material;
    static int FillHash;
    bool wasHolding;
    bool holding;
    float fill;
    bool activated;

    void OnEnable()
    {
        fill = 0;
        activated = false;
        holding = false;
        wasHolding = false;

        if (material == null)
        {
            // Copying the material once gives this image its own instance, so writing _Fill and
            // _FillColor leaves other images that share the source material unchanged.
            material = new Material(FillImage.material);
            FillImage.material = material;
            material.SetFloat(FillHash, 0);
            material.SetColor("_FillColor", FillColor);
        }

        // The shader property id is static, so it is looked up once and shared by every instance.
        if (FillHash == 0)
        {
            FillHash = Shader.PropertyToID("_Fill");
        }
    }

    void Update()
    {
        if (activated)
            return;

        if (!holding)
        {
            fill -= Time.deltaTime * FillSpeed;
        }
        else
        {
            fill += Time.deltaTime * FillSpeed;
        }

        fill = Mathf.Clamp01(fill);
        material.SetFloat(FillHash, fill);

        if (holding && !wasHolding)
        {
            SoundEffectManager.PlaySound("Select", true, true);
        }

        if (fill == 1)
        {
            OnActivated.Invoke();
            activated = true;
            fill = 1;

            SoundEffectManager.PlaySound("Click", true, true);
        }

        wasHolding = holding;
    }

    public void OnButtonDown()
    {
        holding = true;
    }

    public void OnButtonUp()
    {
        holding = false;
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        OnButtonDown();
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        OnButtonUp();
    }
}
