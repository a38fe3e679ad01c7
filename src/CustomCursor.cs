/*
 * Switches between two cursor modes in the editor and on the platforms PlatformSupported allows: a
 * software cursor drawn as a canvas Image that follows the mouse and fades, or the
 * operating-system cursor with a chosen texture. Most state is static so the static setters can be
 * called from anywhere, while image data goes through the one registered instance. LateUpdate
 * applies the current mode each frame, and the fade direction, the mouse-input flag, screen fades,
 * fullscreen messages and the pause menu decide visibility in both modes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomCursor : MonoBehaviour
{
    [SerializeField] private Texture2D SystemCursorTexture;
    [SerializeField] private Vector2 SystemCursorHotspot;
    [SerializeField] private Canvas Canvas;
    [SerializeField] private Image Image;

    private static bool useCustomCursor = false;
    private static bool isEnabled = false;

    private Texture2D customSystemCursor = null;
    private Sprite DefaultCursorSprite;
    private static CustomCursor instance;
    private Vector2 DefaultCusorSize;

    /// <summary>
    /// Set once the system texture has been applied; the image setters clear it so the next
    /// LateUpdate in system mode applies the new texture.
    /// </summary>
    private static bool setSystemCursorTexture = false;

    public static bool IsVisible
    {
        get { return fadeDirection > 0; }
        set { fadeDirection = value ? 1 : -1; }
    }

    /// <summary>
    /// Only its sign is read: positive fades in and negative fades out.
    /// </summary>
    private static float fadeDirection = 1;
    [SerializeField] private float FadeSpeed = 2f;
    private bool imageEnabled = true;
    private float alpha = 1;

    public static void MouseInputEnabled()
    {
        isEnabled = true;
    }

    public static void SetCustomCursor(bool customCursor)
    {
        if (!PlatformSupported)
        {
            return;
        }

        useCustomCursor = customCursor;

        if (useCustomCursor)
        {
            // In the editor Cursor.visible is not changed here.
            if (!Application.isEditor)
            {
                Cursor.visible = false;
            }
        }
        else
        {
            Cursor.visible = true;
        }
    }

    public static void MouseInputDisabled()
    {
        isEnabled = false;
    }

    public static void FadeIn()
    {
        fadeDirection = 1;
    }

    public static void FadeOut()
    {
        fadeDirection = -1;
    }

    public static void SetCursorImage(Sprite software, Texture2D system, Vector2 softwareSize)
    {
        if (!PlatformSupported)
        {
            return;
        }

        instance.Image.sprite = software;
        instance.Image.GetComponent<RectTransform>().sizeDelta = softwareSize;

        instance.customSystemCursor = system;
        setSystemCursorTexture = false;
    }

    public static void ResetCursorImage()
    {
        if (!PlatformSupported)
        {
            return;
        }

        instance.Image.sprite = instance.DefaultCursorSprite;
        instance.Image.GetComponent<RectTransform>().sizeDelta = instance.DefaultCusorSize;

        instance.customSystemCursor = null;
        setSystemCursorTexture = false;
    }

    private void Awake()
    {
        // The first component to wake stays registered, and later ones skip setup.
        if (instance != null)
        {
            return;
        }

        if (!PlatformSupported)
        {
            gameObject.SetActive(false);
            return;
        }

        SetCustomCursor(useCustomCursor);
        // The defaults captured here are what ResetCursorImage restores.
        DefaultCursorSprite = Image.sprite;
        DefaultCusorSize = Image.GetComponent<RectTransform>().sizeDelta;

        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private void LateUpdate()
    {
        if (useCustomCursor)
        {
            // Image.enabled is written only when the mode changes, as tracked by imageEnabled.
            if (!imageEnabled)
            {
                Image.enabled = true;
                imageEnabled = true;
            }

            UpdateCustomCursor();
        }
        else
        {
            if (imageEnabled)
            {
                Image.enabled = false;
                imageEnabled = false;
            }

            if (!setSystemCursorTexture)
            {
                Texture2D texture = customSystemCursor != null ? customSystemCursor : SystemCursorTexture;
                Cursor.SetCursor(texture, SystemCursorHotspot, CursorMode.Auto);
                setSystemCursorTexture = true;
            }

            // In system mode the pause menu and a fullscreen message show the cursor even while
            // mouse input is disabled or a screen fade runs.
            Cursor.visible = ((fadeDirection > 0 && isEnabled && !ScreenFade.IsFading) || ScreenFade.FullscreenMessageVisible || PauseMenu.IsVisible);
        }
    }

    private void UpdateCustomCursor()
    {
        // Needs Canvas.worldCamera to be set; z is zeroed so the image stays in the canvas plane.
        Vector3 position = Canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition);
        position.z = 0;
        transform.position = position;

        float fade = fadeDirection;
        // The overrides apply in order and the last match wins, so disabled mouse input hides the
        // software cursor even over the pause menu, unlike system mode.
        if (PauseMenu.IsVisible) fade = 1;
        if (ScreenFade.IsFading) fade = -1;
        if (ScreenFade.FullscreenMessageVisible) fade = 1;
        if (!isEnabled) fade = -1;

        // Unscaled time keeps the fade moving when Time.timeScale is 0; with FadeSpeed 2 and a 0.1
        // s frame alpha moves by 0.2, so a full fade takes 0.5 s.
        alpha += fade * FadeSpeed * Time.unscaledDeltaTime;
        alpha = Mathf.Clamp01(alpha);

        Image.color = new Color(1, 1, 1, alpha);
    }

    private static bool PlatformSupported
    {
        get
        {
            if (Application.isEditor)
            {
                return true;
            }

            return Application.platform != RuntimePlatform.Android &&
                    Application.platform != RuntimePlatform.IPhonePlayer &&
                    Application.platform != RuntimePlatform.XboxOne &&
                    Application.platform != RuntimePlatform.PS4 &&
                    Application.platform != RuntimePlatform.Switch;
        }
    }
}
