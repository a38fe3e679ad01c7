/*
 * Tracks an on or off light for each room and paints a per-cell light map, RoomLightColor for lit
 * rooms and black otherwise, published to shaders as "_LightMap". Initialize must run before
 * ChangeLight or IsLightOn. Each frame Update pushes eight flicker values as the global "_Noise"
 * array, and AttenuationTexture is bound as "_MyLightTexture". Outside play mode Awake binds a
 * black light map instead.
 */
using UnityEngine;

// NOTICE: Handles room lighting effects

[ExecuteInEditMode]
public class TacticsRoomLighting : MonoBehaviour
{
    [SerializeField]
    private Color RoomLightColor = Color.white;

    [SerializeField]
    private Texture2D AttenuationTexture;

    private Battleground battleground;
    private bool[] roomLights;
    private Texture2D lightMap;

    /// <summary>
    /// A different phase per slot makes the eight flicker values differ at the same time.
    /// </summary>
    private float[] noiseOffsets = new float[8] { 0.0f, 0.6f, 0.15f, 0.3f, 0.9f, 0.45f, 0.8f, 0.7f };
    private float[] noiseArray = new float[8];
    private const float NoiseFrequency = 1.0f;
    private const float BlinkingThreshold = 0.5f;
    private float noiseTime = 0;

    /// <summary>
    /// Cached property ids shared by all instances; -1 means not yet looked up.
    /// </summary>
    private static int attenuationLightId = -1;
    private static int noiseId = -1;
    
    public void Initialize(Battleground battleground)
    {
        this.battleground = battleground;
        // The + 1 lets the array be indexed by room id directly, id 0 included.
        roomLights = new bool[battleground.Grid.MaxRoomId + 1];
        InitializeTexture();
    }

    public void ChangeLight(int roomId, bool isOn)
    {
        // Skips the full-grid repaint when the state is unchanged.
        if (roomLights[roomId] == isOn)
        {
            return;
        }
        roomLights[roomId] = isOn;

        BattleGrid grid = battleground.Grid;
        Color lightColor = isOn ? RoomLightColor : Color.black;
        // Scans the whole grid, since this class keeps no room bounds.
        for (int x = 0; x < grid.gridSizeX; x++)
        {
            for (int y = 0; y < grid.gridSizeY; y++)
            {
                int index = grid.GetCellIndex(x, y);
                if (grid.CellRoomIds[index] == roomId)
                {
                    lightMap.SetPixel(x, y, lightColor);
                }
            }
        }

        lightMap.Apply();
    }

    public bool IsLightOn(int roomId)
    {
        return roomLights[roomId];
    }

    private void Awake()
    {
        if (!Application.isPlaying)
        {
            Shader.SetGlobalTexture("_LightMap", Texture2D.blackTexture);
            DisableLightAttenuation();
            return;
        }
    }

    private void OnDestroy()
    {
        if (lightMap != null)
        {
            Destroy(lightMap);
        }
        lightMap = null;
    }

    private void Update()
    {
        // Disable in edit mode. Visual Debugging purpose.
        if (!Application.isPlaying)
        {
            // With ExecuteInEditMode the attenuation texture is rebound every editor frame.
            DisableLightAttenuation();
        }
        UpdateNoise();
    }

    private void DisableLightAttenuation()
    {
        if (attenuationLightId == -1)
        {
            attenuationLightId = Shader.PropertyToID("_MyLightTexture");
        }
        Shader.SetGlobalTexture(attenuationLightId, AttenuationTexture);
    }

    private void InitializeTexture()
    {
        int width = battleground.Grid.gridSizeX;
        int height = battleground.Grid.gridSizeY;
        lightMap = new Texture2D(width, height, TextureFormat.RGB24, false);
        lightMap.wrapMode = TextureWrapMode.Clamp;
        lightMap.filterMode = FilterMode.Point;       // Pixelated look

        // Initialize light map to black
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                lightMap.SetPixel(x, y, Color.black);
            }
        }

        // Apply all pixels changes
        lightMap.Apply();

        Shader.SetGlobalTexture("_LightMap", lightMap);
        DisableLightAttenuation();
    }

    private void UpdateNoise()
    {
        // noiseTime advances by one unit per second at NoiseFrequency 1.
        noiseTime += NoiseFrequency * Time.deltaTime;
        for (int i = 0; i < noiseArray.Length; i++)
        {
            noiseArray[i] = CalculateNoise(noiseTime + noiseOffsets[i]);
        }

        if (noiseId == -1)
        {
            noiseId = Shader.PropertyToID("_Noise");
        }
        Shader.SetGlobalFloatArray(noiseId, noiseArray);
    }

    private float CalculateNoise(float t)
    {
        float noise = Mathf.PerlinNoise(t, 0.0f);
        float sin = Mathf.PerlinNoise(BlinkingThreshold + (t * 2), 0.0f);
        float cos = Mathf.PerlinNoise(0.25f + (t * 4), 0.0f);
        float finalNoise = (noise + sin + cos) / 3;
        // Clamp01 keeps the sum in 0 to 1, so the result always lies in 0.5 to 1: finalNoise 0.3
        // gives 0.8 and then 0.9, while any finalNoise of 0.5 or more gives 1.
        float result = (Mathf.Clamp01(finalNoise + BlinkingThreshold) + 1) * BlinkingThreshold;
        return result;
    }
}
