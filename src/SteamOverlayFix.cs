/*
 * Every OnGUI draws a transparent 1×1 texture at the screen's top-left corner, creating it on
 * first use and reusing it after.
 */
using UnityEngine;

public class SteamOverlayFix : MonoBehaviour
{
    private Texture2D _steamWorkaroundTexture;

    // onGUI is required by the steam overlay fix
    private void OnGUI()
    {
        if (_steamWorkaroundTexture == null)
        {
            _steamWorkaroundTexture = new Texture2D(1, 1);
            _steamWorkaroundTexture.SetPixel(0, 0, Color.clear);
            _steamWorkaroundTexture.Apply();

        }
        GUI.DrawTexture(new Rect(0, 0, 1, 1), _steamWorkaroundTexture);
    }
}
