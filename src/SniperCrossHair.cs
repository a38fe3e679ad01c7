/*
 * Places a sniper crosshair on the UI over a world-space target, following it each frame by
 * snapping or smoothing. Initialize must supply the battle camera before Show. Show sets the
 * target and flags, and LateUpdate converts the target to screen space and moves the crosshair.
 */
using UnityEngine;

public class SniperCrossHair : MonoBehaviour
{
    public bool IsVisible { get; private set; }

    [SerializeField] private RectTransform RectTransform = null;
    [SerializeField] private RectTransform ScreenRect = null;
    [SerializeField] private Animator Animator = null;

    [SerializeField] private Transform Fill = null;
    [SerializeField] private Transform Cross = null;

    /// <summary>
    /// Clamped to 0 to 1 and mapped to a scale of 0.335 to 1; a value of 0.5 gives 0.6675.
    /// </summary>
    public float CrossSize 
    {
        get => crossSize;
        set
        {
            crossSize = Mathf.Clamp01(value);
            float size = Mathf.Lerp(0.335f, 1f, crossSize);
            Fill.localScale = new Vector3(size, size, size);
            Cross.localScale = new Vector3(size, size, size);
        }
    }
    
    private Camera gameCamera;
    private Transform target;
    private bool lockTarget;
    private Vector2 velocity;
    private float crossSize = 1;

    private static int IsVisibleHash = Animator.StringToHash("IsVisible");
    private static int IsOverEnemyHash = Animator.StringToHash("IsOverEnemy");

    public void Initialize(Battle battle)
    {
        gameCamera = battle.CameraController.GameCamera;
    }

    public void Show(Transform target, bool isOverEnemy, bool lockTarget)
    {
        this.target = target;
        this.lockTarget = lockTarget;

        // Only the first Show snaps to the target and resets size and velocity; later calls just
        // retarget, so the crosshair glides from where it is.
        if (!IsVisible)
        {
            IsVisible = true;
            CrossSize = 1;
            Animator.SetBool(IsVisibleHash, true);

            RectTransform.anchoredPosition = GetScreenPosition(target.position);
            velocity = Vector2.zero;
        }

        Animator.SetBool(IsOverEnemyHash, isOverEnemy);
    }

    public void Hide()
    {
        IsVisible = false;
        Animator.SetBool(IsVisibleHash, false);
        Animator.SetBool(IsOverEnemyHash, false);
    }

    private void LateUpdate()
    {
        if (!IsVisible)
            return;

        // LateUpdate reads the target after this frame's Update movement.
        Vector2 targetPosition = GetScreenPosition(target.position);

        if (lockTarget)
        {
            RectTransform.anchoredPosition = targetPosition;
        }
        else
        {
            // SmoothDamp reaches the target in about 0.1 s, capped at 10000 units per second.
            var position = Vector2.SmoothDamp(RectTransform.anchoredPosition, targetPosition, ref velocity, 0.1f, 10000f, Time.deltaTime);
            RectTransform.anchoredPosition = position;
        }
    }

    /// <summary>
    /// Pixel coordinates become offsets from the screen centre scaled to ScreenRect; on a 1920x1080
    /// camera, pixel (1440, 270) gives (0.25, -0.25), and a 1600x900 rect turns that into (400,
    /// -225).
    /// </summary>
    private Vector2 GetScreenPosition(Vector3 position)
    {
        Vector2 p = gameCamera.WorldToScreenPoint(position);
        p.x = (p.x / gameCamera.pixelWidth) - 0.5f;
        p.y = (p.y / gameCamera.pixelHeight) - 0.5f;
        p.x *= ScreenRect.rect.width;
        p.y *= ScreenRect.rect.height;
        return p;
    }
}
