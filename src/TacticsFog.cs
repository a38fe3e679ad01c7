/*
 * Drives a scrolling fog effect through global shader properties. Because of ExecuteInEditMode it
 * runs in the editor as well as in play mode. OnEnable and OnValidate publish the texture, using
 * plain white when none is set. Update moves two offsets forward by their speeds each frame and
 * then pushes them to the shader. The first vector packs the main offset with height and amount;
 * the second carries the secondary offset.
 */
using UnityEngine;
using UnityEngine.Serialization;

[ExecuteInEditMode]
public class TacticsFog : MonoBehaviour
{
    [SerializeField]
    private Texture FogTexture;
    private Texture2D fogOfWar;

    [SerializeField]
    [FormerlySerializedAs("FogHeigh")]
    public float FogHeight = 0.25f;
    [SerializeField]
    public float FogAmount = 0.5f;

    [SerializeField]
    public Vector2 FogSpeed = new Vector2(1, 1);
    [SerializeField]
    public Vector2 FogSpeed2 = new Vector2(1, 1);

    static int FogParamsId;
    static int FogSecondaryId;
    private Vector2 secondaryOffset;
    private Vector2 fogOffset;

    void OnEnable()
    {
        if (FogTexture != null)
        {
            Shader.SetGlobalTexture("_FogTex", FogTexture);
        }
        else
        {
            Shader.SetGlobalTexture("_FogTex", Texture2D.whiteTexture);
        }

        UpdateShaderParameters();
    }

    void OnValidate()
    {
        if (FogTexture != null)
        {
            Shader.SetGlobalTexture("_FogTex", FogTexture);
        }
        else
        {
            Shader.SetGlobalTexture("_FogTex", Texture2D.whiteTexture);
        }

        UpdateShaderParameters();


    }

    void UpdateShaderParameters()
    {
        // Property IDs are fetched once and cached in statics; 0 marks them as not yet fetched.
        if (FogParamsId == 0)
        {
            FogParamsId = Shader.PropertyToID("_FogParams");
            FogSecondaryId = Shader.PropertyToID("_FogSecondary");
        }

        Shader.SetGlobalVector(FogParamsId, new Vector4(fogOffset.x, fogOffset.y, FogHeight, FogAmount));
        // The Vector2 is widened to a Vector4, so its z and w are zero.
        Shader.SetGlobalVector(FogSecondaryId, secondaryOffset);
    }

    void Start()
    {
        // Gives the secondary layer a random starting offset between 0 and 1 on each axis.
        secondaryOffset = new Vector2(Random.Range(0, 1.0f), Random.Range(0, 1.0f));
    }

    void Update()
    {
        fogOffset += FogSpeed * Time.deltaTime;
        secondaryOffset += FogSpeed2 * Time.deltaTime;
        UpdateShaderParameters();
    }
}
