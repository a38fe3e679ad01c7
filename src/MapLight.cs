/*
 * Drives a UI image's material every frame. The image color takes the ambient color, and the
 * shader receives window and lamp light colors scaled by their intensities, plus the curtain
 * position. Because the component runs in edit mode and OnValidate pushes the same values,
 * inspector changes show without entering play mode. The snowy flag only swaps the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MapLight : MonoBehaviour
{
    [SerializeField] private Image Image;
    [SerializeField] private Sprite NormalWindowLight;
    [SerializeField] private Sprite SnowyWindowLight;

    [SerializeField] private Color AmbientColor = Color.white;

    [SerializeField, Range(0.0f, 1.0f)] private float WindowLight = 1.0f;
    [SerializeField] private Color WindowLightColor = Color.white;
    
    [SerializeField, Range(0.0f, 1.0f)] public float LampLight = 0.5f;
    [SerializeField] private Color LampLightColor = Color.white;

    [SerializeField, Range(0.0f, 1.0f)] public float CurtainPosition = 0.5f;

    /// <summary>
    /// Setting this swaps the sprite immediately, so Image must already be assigned.
    /// </summary>
    public bool IsSnowyDay
    {
        get => isSnowyDay;
        set
        {
            isSnowyDay = value;

            if (isSnowyDay)
            {
                Image.sprite = SnowyWindowLight;
            }
            else
            {
                Image.sprite = NormalWindowLight;
            }
        }
    }

    private bool isSnowyDay;
    private Material material;
    private int light0Color;
    private int light1Color;
    private int curtainPosition;

    private void Reset()
    {
        Image = GetComponent<Image>();

        if (Image != null)
        {
            material = Image.material;
            material.hideFlags = HideFlags.DontSaveInEditor;
        }
    }

    private void Awake()
    {
        if (Image != null)
        {
            material = Image.material;
            material.hideFlags = HideFlags.DontSaveInEditor;   
        }

        // Property IDs are cached here and again in OnValidate, so SetProperties can use them
        // whichever of the two runs first.
        light0Color = Shader.PropertyToID("_MainLightColor");
        light1Color = Shader.PropertyToID("_LightColor1");
        curtainPosition = Shader.PropertyToID("_CurtainPos");
    }

    private void OnValidate()
    {
        if (Image != null)
        {
            material = Image.material;
        }

        light0Color = Shader.PropertyToID("_MainLightColor");
        light1Color = Shader.PropertyToID("_LightColor1");
        curtainPosition = Shader.PropertyToID("_CurtainPos");
        
        SetProperties();
    }

    private void LateUpdate()
    {
        SetProperties();
    }

    private void SetProperties()
    {
        // Without an Image there is no material, so nothing is set.
        if (material == null)
        {
            return;
        }

        Image.color = AmbientColor;
        material.SetColor(light0Color, WindowLightColor * WindowLight);
        material.SetColor(light1Color, LampLightColor * LampLight);
        material.SetFloat(curtainPosition, CurtainPosition);
    }
}
