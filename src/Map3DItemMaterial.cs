/*
 * Animates a map item's material between visual states: dusty, darkened, selected-and-active,
 * active and default. Each state setter that changes a value resets the timer and snapshots the
 * material's current color and emission. Update then blends from that snapshot toward the target
 * over half a second, so a change made mid-blend starts smoothly from wherever the blend had
 * reached. The serialized Material is edited directly, so OnDestroy writes back the default color
 * and emission once anything has changed.
 */
using UnityEngine;

public class Map3DItemMaterial : MonoBehaviour
{

    [SerializeField] private Material Material;

    private bool isDusty;
    private bool isDarkened;
    private bool isActive;
    private bool isSelected;

    /// <summary>
    /// Starting at 1 means no blend runs until a state changes.
    /// </summary>
    private float time = 1;

    private Color defaultColor;
    private Color snapshotColor;
    /// <summary>
    /// Emission captured when the last state change happened; the blend starts from here.
    /// </summary>
    private Color snapshopEmissionColor;
    private Color defaultEmission;

    private readonly Color selectedColor = Color.white;
    private readonly Color selectedEmission = new Color(0.4f, 0.4f, 0.4f);

    private readonly Color activeColor = Color.white;
    private readonly Color activiceEmission = new Color(0.1f, 0.1f, 0.1f);

    private readonly Color dustyColor = new Color(0.6f, 0.6f, 0.6f);
    private readonly Color darkenedColor = new Color(0.4f, 0.4f, 0.4f);

    private bool changed;
    /// <summary>
    /// Zero means the property id has not been looked up yet.
    /// </summary>
    private int emissionColorHash;

    public bool IsDusty
    {
        get { return isDusty; }
        set
        {
            if (isDusty == value)
            {
                return;
            }
            isDusty = value;
            this.time = 0;
            // Snapshot the live values so the new blend begins where the previous one stopped.
            GetColorSnapshot();
        }
    }

    public bool IsDarkened
    {
        get { return isDarkened; }
        set
        {
            if (isDarkened == value)
            {
                return;
            }
            isDarkened = value;
            this.time = 0;
            GetColorSnapshot();
        }
    }

    public bool IsActive
    {
        get { return isActive; }
        set
        {
            if (isActive == value)
            {
                return;
            }
            isActive = value;
            this.time = 0;
            GetColorSnapshot();
        }
    }

    public bool IsSelected
    {
        get { return isSelected; }
        set
        {
            if (isSelected == value)
            {
                return;
            }
            isSelected = value;
            this.time = 0;
            GetColorSnapshot();
        }
    }

    void Awake()
    {
        // The color at wake-up is the target for the default state and the value restored on
        // destroy.
        defaultColor = snapshotColor = Material.color;
    }

    void GetColorSnapshot()
    {
        this.snapshotColor = Material.color;
        // A setter can run before Start, so the id is fetched lazily here as well.
        if (emissionColorHash == 0)
        {
            emissionColorHash = Shader.PropertyToID("_EmissionColor");
        }
        snapshopEmissionColor = Material.GetColor(emissionColorHash);
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; it turns on emission
    /// for the assigned material.
    /// </summary>
    void Reset()
    {
        if (Material != null)
        {
            Material.EnableKeyword("_EMISSION");
        }
    }

    void Start()
    {
        Material.EnableKeyword("_EMISSION");

        if (emissionColorHash == 0)
        {
            emissionColorHash = Shader.PropertyToID("_EmissionColor");
        }

        // The original emission is kept for OnDestroy, and the live emission starts black.
        defaultEmission = Material.GetColor(emissionColorHash);
        Material.SetColor(emissionColorHash, Color.black);
        this.changed = true;
    }

    void Update()
    {
        if (time >= 1)
        {
            return;
        }

        Color color;
        Color emission;

        // States are checked in priority order: dusty overrides everything, and selected only
        // counts together with active. Selected alone falls through to the default look.
        if (isDusty)
        {
            time += Time.deltaTime * 2;
            color = dustyColor;
            emission = Color.black;
        }
        else if (isDarkened)
        {
            time += Time.deltaTime * 2;
            color = darkenedColor;
            emission = Color.black;
        }
        else if (isSelected && isActive)
        {
            time += Time.deltaTime * 2;
            color = selectedColor;
            emission = selectedEmission;
        }
        else if (isActive)
        {
            time += Time.deltaTime * 2;
            color = activeColor;
            emission = activiceEmission;
        }
        else
        {
            // Every branch advances at twice the frame time, so a blend lasts 0.5 seconds. With a
            // 0.1 s frame, time goes 0 → 0.2, giving 20% of the way to the target.
            time += Time.deltaTime * 2;
            color = defaultColor;
            emission = Color.black;
        }

        this.changed = true;

        // Clamping leaves time at exactly 1, which stops the blend on the next frame.
        time = Mathf.Clamp01(time);
        Material.color = Color.Lerp(snapshotColor, color, time);
        Material.SetColor(emissionColorHash, Color.Lerp(snapshopEmissionColor, emission, time));
    }

    void OnDestroy()
    {
        // Restores the values that Awake and Start recorded, but only if this component wrote to
        // the material.
        if (Material != null && changed)
        {
            Material.color = defaultColor;
            Material.SetColor(emissionColorHash, defaultEmission);
        }
    }
}
