/*
 * Controls the map's orthographic camera. It places the camera per day, plays an intro zoom, and
 * afterward frames the map pins, or on day 0 the assignment location or route head, by easing an
 * offset and zoom factor toward targets and adding slight Perlin noise. Start records the base
 * pose, view size and camera axes that every later step measures from. Each frame the bounds step
 * fills center, width, height and hasPins, and the camera step reads them. It also drives
 * post-processing: depth of field follows the zoom, and saturation and brightness drop while
 * paused, while a window is open or after the shift ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.PostProcessing;

public class MapCameraController : MonoBehaviour, IGraphicsQualityListener
{
    [SerializeField] private Camera Camera;
    [SerializeField] private Map Map;
    [SerializeField] private PostProcessingProfile PostEffect;

    [Space]
    [SerializeField] private float MaxZoom = 0.3f;
    [SerializeField] private float offsetAroundPoints = 1.0f;
    [SerializeField] private float ZoomDuration = 2.0f;
    [SerializeField] private float MoveDuration = 1.0f;

    [Space]
    [SerializeField] private float DayOneCameraZoom = 1.5f;

    /// <summary>
    /// Half-height of the view at zoom 1, read from the camera's orthographic size in Start; zoom
    /// factors multiply it, and viewSizeH is the matching half-width.
    /// </summary>
    private float viewSizeV;
    private float viewSizeH;
    private Vector3 initialPos;
    /// <summary>
    /// Camera up and right axes captured in Start; offsets move the camera along them.
    /// </summary>
    private Vector3 up;
    private Vector3 right;
    /// <summary>
    /// Cosine between the view direction and straight down; SetCameraPosition divides by it to keep
    /// the camera height fixed while panning.
    /// </summary>
    private float lookCos;
    /// <summary>
    /// False on days 8 and 32, where framing centers on timed pins and the zoom floor is not raised
    /// to 0.6.
    /// </summary>
    private bool usualDay;

    /// <summary>
    /// currentOffset and currentZoom are the eased values actually applied, while center, width,
    /// height and hasPins are the targets that the bounds step produces.
    /// </summary>
    private Vector2 currentOffset = Vector2.zero;
    private float currentZoom = 1.0f;
    private Vector2 center;
    private float width;
    private float height;
    private bool hasPins;
    private Vector2 offsetVelocity;
    private float zoomVelocity;

    [Space]
    [SerializeField] private float NoiseSpeed = 0.25f;
    [SerializeField] private float NoiseStrength = 0.1f;
    private float noiseTime;

    /// <summary>
    /// Start positions relative to the rest pose; one is picked at random for the intro glide.
    /// </summary>
    private readonly Vector3[] startOffsets = new Vector3[]
    {
        new Vector3(4.0f, 0.0f, -2.0f),
        new Vector3(2.0f, 0.0f, 4.0f),
        new Vector3(-3.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, -5.0f),
    };

    /// <summary>
    /// Depth of field values at zoom 1 (the 1 pair) and at MaxZoom (the 2 pair); UpdateDOFEffect
    /// blends between them.
    /// </summary>
    private const float focusDistance1 = 1.91f;
    private const float focalLength1 = 52.0f;
    
    private const float focusDistance2 = 1.84f;
    private const float focalLength2 = 120.0f;

    /// <summary>
    /// Fade amounts from 0 to 1, where 0 gives saturation 1.25 and brightness 1, and 1 gives
    /// saturation 0 and brightness 0.15.
    /// </summary>
    private float saturationCoef = 0.0f;
    private float brightnessCoef = 0.0f;

    private const float defaultSaturation = 1.25f;

    public bool DoingStartupAnimation { get; private set; }


    /// <summary>
    /// Static so other code can read it; it is set on day 0 once framing begins and is reset on
    /// destroy.
    /// </summary>
    public static bool CinematicMode { get; private set; }
    
    private IEnumerator Start()
    {
        GraphicsQualityManager.RegisterListener(this);
        
        SetSaturation(defaultSaturation);
        SetBrightness(1.0f);
        SetChromaticAbberation();

        // Day 0 and day 1 use fixed poses, and day 1 also sets the rotation; both must happen
        // before the axes and base pose are captured below.
        if (GameManager.State.Day == 0)
        {
            transform.localPosition = new Vector3(-5.12f, 6.04f, 4.92f);
        }
        else if (GameManager.State.Day == 1)
        {
            transform.localPosition = new Vector3(-5.21f, 9.67f, 4.39f);
            transform.localRotation = Quaternion.Euler(55.435f, 135.013f, 0);
        }

        up = transform.up;
        right = transform.right;

        // The base view size is read here, so the inspector's orthographic size defines zoom 1.
        viewSizeV = Camera.orthographicSize;
        viewSizeH = Camera.aspect * viewSizeV;

        initialPos = transform.position;

        lookCos = Vector3.Dot(transform.forward, Vector3.down);
        usualDay = GameManager.State.Day != 8 && GameManager.State.Day != 32;

        yield return null;
    }
    /// <summary>
    /// While DoingStartupAnimation is set, Update skips framing. Day 0 plays a short zoom, day 1
    /// only sets a fixed zoom, and other days glide in from a random offset.
    /// </summary>
    public IEnumerator StartupAnimation()
    {
        yield return null;

        DoingStartupAnimation = true;

        if (GameManager.State.Day == 0)
        {
            yield return DayZeroStartupAnimation();
            DoingStartupAnimation = false;
            yield break;
        }

        if (GameManager.State.Day == 1)
        {
            currentZoom = DayOneCameraZoom;
            Camera.orthographicSize = viewSizeV * currentZoom;

            DoingStartupAnimation = false;
            UpdateDOFEffect();
            yield break;
        }

        // On usual days the zoom floor becomes 0.6, overriding the inspector value.
        if (usualDay)
        {
            MaxZoom = 0.6f;
        }

        currentZoom = usualDay ? MaxZoom : 1.0f;
        float defaultZoom = viewSizeV * currentZoom;

        // Starts 2 units below the target view size; the second half of the glide widens it back
        // to that target.
        Camera.orthographicSize = defaultZoom - 2.0f;

        Vector3 startPos = initialPos + startOffsets[Random.Range(0, startOffsets.Length)];
        
        if (GameManager.State.Day == 1)
        {
            startPos = initialPos;
        }

        transform.position = startPos;

        // The glide waits until no window is open, and the camera holds the start pose meanwhile.
        yield return new WaitWhile(() => WindowManager.AnyWindowOpen);

        float time = 0.0f;

        // Time advances at a quarter rate, so the glide takes about four seconds at normal time
        // scale.
        if (GameManager.State.Day > 1)
        {
            while (time < 1.0f)
            {
                time += Time.deltaTime * 0.25f;
                transform.position = Vector3.Lerp(startPos, initialPos, Mathf.SmoothStep(0.0f, 1.0f, time));
                // For the first half of time the size stays 2 below the target, and the second
                // half eases it back; the result is clamped between the MaxZoom size and the full
                // view size.
                Camera.orthographicSize = Mathf.Clamp(defaultZoom - Mathf.SmoothStep(2.0f, 0.0f, Mathf.Clamp01(time - 0.5f) * 2), viewSizeV * MaxZoom, viewSizeV);
                currentZoom = Camera.orthographicSize / viewSizeV;
                UpdateDOFEffect();
                yield return null;
            }
        }
        // Snaps to the exact end pose and syncs currentZoom, so the eased framing in Update
        // continues from here.
        transform.position = initialPos;
        Camera.orthographicSize = defaultZoom;
        currentZoom = defaultZoom / viewSizeV;
        
        DoingStartupAnimation = false;
    }

    /// <summary>
    /// Zooms from a view size of 2.8 to 2.3 over about one second once windows close; both factors
    /// are divided by viewSizeV, so multiplying back gives those sizes.
    /// </summary>
    private IEnumerator DayZeroStartupAnimation()
    {
        float initialZoom = 2.8f / viewSizeV;
        float finalZoom = 2.3f / viewSizeV;

        yield return new WaitWhile(() => WindowManager.AnyWindowOpen);

        float time = 0.0f;

        while (time < 1.0f)
        {
            time += Time.deltaTime;
            Camera.orthographicSize = Mathf.Lerp(initialZoom, finalZoom, time) * viewSizeV;
            currentZoom = Camera.orthographicSize / viewSizeV;
            UpdateDOFEffect();
            yield return null;
        }
    }

    private void Update()
    {
        if (!GameManager.GameInitialized)
        {
            return;
        }

        // Framing is skipped while paused, during the intro and on day 1, which keeps the zoom the
        // intro set; post effects still update on every initialized frame.
        if (!GameManager.IsPaused && !DoingStartupAnimation && GameManager.State.Day != 1)
        {
            if (GameManager.State.Day == 0)
            {
                UpdateDayZeroMode();
            }
            else
            {
                UpdateBounds();
            }

            UpdateCamera();
        }

        UpdatePostEffect();
    }

    private void UpdateDayZeroMode()
    {
        // Without an assignment instance nothing changes, and center keeps its last value.
        DayZeroAssignment assignment = DayZeroAssignment.Instance;

        if (assignment == null)
        {
            return;
        }

        // The first call turns on cinematic mode, resets the pose and size, starts the framing box
        // at offsetAroundPoints and lowers the zoom floor to 0.1.
        if (!CinematicMode)
        {
            CinematicMode = true;

            width = offsetAroundPoints;
            height = offsetAroundPoints;
            hasPins = false;
            Camera.transform.position = initialPos;
            Camera.orthographicSize = viewSizeV;
            MaxZoom = 0.1f;
        }

        // Until the travel timer comes within 0.1 of its duration, the box shrinks by 0.05 per
        // second down to 0.1, so the camera closes in.
        if (assignment.TravelTimer < assignment.TravelDuration - 0.1f)
        {
            width = Mathf.Max(width - (Time.deltaTime * 0.05f), 0.1f);
            height = Mathf.Max(height - (Time.deltaTime * 0.05f), 0.1f);
        }

        if (!assignment.OfficersSent)
        {
            // Before officers are sent, the assignment location is framed once hours passed is
            // within 0.5 of its time; otherwise the target is the view center, and hasPins keeps
            // its previous value.
            if (GameManager.State.DayStarted && assignment.Time <= GameManager.State.HoursPassed + 0.5f)
            {
                hasPins = true;
                center = GetObjectOffset(MapRoutePlanner.GetPositionOn3DMap(assignment.Location.Position));
            }
            else
            {
                center = Vector2.zero;
            }
        }
        else if (RouteHead.LastPosition.HasValue)
        {
            // After dispatch, the route head's last position is followed whenever it is known.
            center = GetObjectOffset(RouteHead.LastPosition.Value);
            hasPins = true;
        }
    }

    /// <summary>
    /// Builds the framing target from the map pins. On usual days center stays at zero and width
    /// and height reach the farthest pin. On days 8 and 32 only timed pins count, and center is
    /// their running average. A margin is added at the end.
    /// </summary>
    private void UpdateBounds()
    {
        if (GameManager.State.Day == 1)
        {
            hasPins = true;
            center = Vector2.zero;
            width = viewSizeH;
            height = viewSizeV;

            return;
        }

        center = Vector2.zero;
        width = 0.0f;
        height = 0.0f;

        Vector2 sum = Vector2.zero;
        // count covers the first included pin and is pre-incremented for each later one, so it
        // equals the number of pins summed.
        int count = 1;

        // The camera returns to its base pose and size, so WorldToViewportPoint measures pins in
        // that fixed frame rather than the moving one.
        Camera.transform.position = initialPos;
        Camera.orthographicSize = viewSizeV;

        hasPins = false;

        for (int i = 0; i < Map.Pins.Count; i++)
        {
            MapPin mapPin = Map.Pins[i];

            if (mapPin == null || mapPin.BeingRemoved)
            {
                continue;
            }

            if (!usualDay && !mapPin.HasTiming)
            {
                continue;
            }

            Vector2 offset = GetObjectOffset(Map.Pins[i].PositionOn3DMap);

            if (!hasPins)
            {
                hasPins = true;
                if (!usualDay)
                {
                    center = offset;
                }
                else
                {
                    Vector2 vec = offset - center;
                    width = Mathf.Max(width, Mathf.Abs(vec.x));
                    height = Mathf.Max(height, Mathf.Abs(vec.y));
                }
                sum = offset;
            }
            else
            {
                // Example for days 8 and 32: pins at (2,0), (4,2) and (0,4) move center from (2,0)
                // to (3,1) to (2,2).
                sum += offset;
                if (!usualDay)
                {
                    // Dividing by the number of pins included so far gives their average.
                    center = sum / ((float) (++count));
                }
                // Extents are measured from the center as it stands at this point, so earlier pins
                // are not re-measured after the average moves.
                Vector2 vec = offset - center;
                width = Mathf.Max(width, Mathf.Abs(vec.x));
                height = Mathf.Max(height, Mathf.Abs(vec.y));
            }
        }

        // offsetAroundPoints pads both extents; if no pin is counted, only this margin remains and
        // hasPins stays false.
        width += offsetAroundPoints;
        height += offsetAroundPoints;
    }

    /// <summary>
    /// Maps a world position to an offset from the view center in orthographic units: the viewport
    /// range 0..1 becomes -1..1, is scaled by the half-height, and x is also scaled by the aspect.
    /// For example, viewport (0.75, 0.5) with viewSizeV 5 and aspect 2 gives (5, 0).
    /// </summary>
    private Vector2 GetObjectOffset(Vector3 position)
    {
        Vector2 rc = Camera.WorldToViewportPoint(position);

        rc -= new Vector2(0.5f, 0.5f);
        rc *= 2.0f;
        rc *= viewSizeV;
        rc.x *= Camera.aspect;
        return rc;
    }

    private void UpdateCamera()
    {
        Vector2 offset = Vector2.zero;
        // Without pins, the target is the center, with zoom at MaxZoom on usual days or 1
        // otherwise.
        float zoom = usualDay ? MaxZoom : 1.0f;

        if (hasPins)
        {
            // Zoom is the larger of the width and height ratios, so both extents fit, but it never
            // drops below MaxZoom; for example, width 3 and height 2 with viewSizeH 8 and
            // viewSizeV 5 give max(0.375, 0.4) = 0.4.
            zoom = Mathf.Max(width / viewSizeH, height / viewSizeV);
            zoom = Mathf.Max(zoom, MaxZoom);
            offset = center;
            // The offset is clamped to twice the zoomed half-height vertically, and to that value
            // times the aspect horizontally.
            float yMax = zoom * viewSizeV * 2.0f;
            float xMax = yMax * Camera.aspect;

            if (offset.x < -xMax)
            {
                offset.x = -xMax;
            }
            else if (offset.x > xMax)
            {
                offset.x = xMax;
            }

            if (offset.y < -yMax)
            {
                offset.y = -yMax;
            }
            else if (offset.y > yMax)
            {
                offset.y = yMax;
            }
        }

        // SmoothDamp eases the offset and zoom over roughly MoveDuration and ZoomDuration, with
        // speed capped at 1 unit per second.
        currentOffset = Vector2.SmoothDamp(currentOffset, offset, ref offsetVelocity, MoveDuration, 1.0f, Time.deltaTime);
        currentZoom = Mathf.SmoothDamp(currentZoom, zoom, ref zoomVelocity, ZoomDuration, 1.0f, Time.deltaTime);

        Vector3 noise = UpdateNoise();

        SetCameraPosition(currentOffset + (Vector2) noise);
        // The noise shifts the position, and its z part slightly changes the view size.
        Camera.orthographicSize = viewSizeV * currentZoom + noise.z;

        UpdateDOFEffect();
    }

    /// <summary>
    /// Moves from the base pose along the captured right and up axes, then slides along the view
    /// direction by deltaY / lookCos. That cancels the height change, so the camera ends at this
    /// object's current height. lookCos must be non-zero.
    /// </summary>
    private void SetCameraPosition(Vector2 offset)
    {
        Vector3 v1 = initialPos + up * offset.y + right * offset.x;
        float deltaY = v1.y - transform.position.y;

        v1 += transform.forward * (deltaY / lookCos);

        Camera.transform.position = v1;
    }

    /// <summary>
    /// Samples Perlin noise along two axes from one advancing time value and remaps each from 0..1
    /// to -1..1; z is a quarter of their sum, and all three are scaled by NoiseStrength.
    /// </summary>
    private Vector3 UpdateNoise()
    {
        noiseTime += Time.deltaTime * NoiseSpeed;

        float noiseX = (Mathf.PerlinNoise(noiseTime, 0.0f) - 0.5f) * 2.0f;
        float noiseY = (Mathf.PerlinNoise(0.0f, noiseTime) - 0.5f) * 2.0f;

        return new Vector3(noiseX, noiseY, (noiseX + noiseY) / 4.0f) * NoiseStrength;
    }

    /// <summary>
    /// value is 0 at zoom 1 and 1 at MaxZoom; for example, MaxZoom 0.6 and zoom 0.8 give 0.5, a
    /// focus distance of 1.875 and a focal length of 86. Lerp clamps values outside 0 to 1.
    /// </summary>
    private void UpdateDOFEffect()
    {
        float value = (1.0f - currentZoom) / (1.0f - MaxZoom);

        SetDOF(Mathf.Lerp(focusDistance1, focusDistance2, value), Mathf.Lerp(focalLength1, focalLength2, value));
    }

    /// <summary>
    /// The settings are a struct copy, so the edited copy must be assigned back to take effect.
    /// </summary>
    private void SetDOF(float focusDistance, float focalLength)
    {
        DepthOfFieldModel.Settings settings = PostEffect.depthOfField.settings;

        settings.focusDistance = focusDistance;
        settings.focalLength = focalLength;

        PostEffect.depthOfField.settings = settings;
    }

    private void SetSaturation(float saturation)
    {
        ColorGradingModel.Settings settings = PostEffect.colorGrading.settings;

        settings.basic.saturation = saturation;

        PostEffect.colorGrading.settings = settings;
        // Each call also re-evaluates which effects are enabled from FX quality, platform and blur
        // state, so UpdatePostEffect refreshes these toggles every frame.
        PostEffect.colorGrading.enabled = Application.platform != RuntimePlatform.XboxOne && GameSettings.Current.FXQuality > 0;
        PostEffect.depthOfField.enabled = !CameraBlurController.IsBlurVisible && GameSettings.Current.FXQuality > 0;
        PostEffect.antialiasing.enabled = !CameraBlurController.IsBlurVisible && GameSettings.Current.FXQuality > 1;
    }

    private void UpdatePostEffect()
    {
        if (!GameManager.GameInitialized)
        {
            return;
        }

        bool shiftFinished = GameManager.State.ShiftFinished;
        float speedMultiplier = shiftFinished ? 0.3f : 1.0f;
        // The coefficients rise, darkening and desaturating the view, when the shift is over, the
        // started day is paused or a window is open, and fall otherwise. A finished shift with
        // pending calls and no window open also makes them fall. Brightness moves twice as fast as
        // saturation, so at full speed it spans 0 to 1 in half a second, and both slow to 0.3
        // speed after the shift.
        if (shiftFinished || (GameManager.State.DayStarted && GameManager.IsPaused) || WindowManager.AnyWindowOpen)
        {
            if (shiftFinished && DayManager.Instance.HasPendingCalls && !WindowManager.AnyWindowOpen)
            {
                brightnessCoef = Mathf.Clamp01(brightnessCoef - Time.deltaTime * speedMultiplier * 2.0f);
                saturationCoef = Mathf.Clamp01(saturationCoef - Time.deltaTime * speedMultiplier);
            }
            else
            {
                brightnessCoef = Mathf.Clamp01(brightnessCoef + Time.deltaTime * speedMultiplier * 2.0f);
                saturationCoef = Mathf.Clamp01(saturationCoef + Time.deltaTime * speedMultiplier);
            }
        }
        else
        {
            brightnessCoef = Mathf.Clamp01(brightnessCoef - Time.deltaTime * speedMultiplier * 2.0f);
            saturationCoef = Mathf.Clamp01(saturationCoef - Time.deltaTime * speedMultiplier);
        }

        SetSaturation(Mathf.Lerp(defaultSaturation, 0.0f, saturationCoef));
        SetBrightness(Mathf.Lerp(1.0f, 0.15f, brightnessCoef));
    }

    private void SetBrightness(float value)
    {
        ColorGradingModel.Settings settings = PostEffect.colorGrading.settings;

        // The channel mixer scales each channel by value alone, so 0.15 keeps 15 percent of each
        // color channel.
        settings.channelMixer.red = new Vector3(value, 0.0f, 0.0f);
        settings.channelMixer.green = new Vector3(0.0f, value, 0.0f);
        settings.channelMixer.blue = new Vector3(0.0f, 0.0f, value);

        PostEffect.colorGrading.settings = settings;
    }

    private void SetChromaticAbberation()
    {
        if (!GameManager.GameInitialized)
        {
            return;
        }

        // Off on day 1 and at the lowest FX quality; before game initialization the method returns
        // early, leaving the profile's setting unchanged.
        PostEffect.chromaticAberration.enabled = GameManager.State.Day != 1 && GameSettings.Current.FXQuality > 0;
    }

    /// <summary>
    /// A quality change reapplies every profile toggle immediately.
    /// </summary>
    void IGraphicsQualityListener.OnGraphicsQualityChanged()
    {
        SetChromaticAbberation();
        UpdatePostEffect();
    }

    /// <summary>
    /// Clearing the static flag and unregistering keep a later scene from seeing a stale cinematic
    /// mode and stop notifications to this destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        CinematicMode = false;
        GraphicsQualityManager.RemoveListener(this);
    }
}
