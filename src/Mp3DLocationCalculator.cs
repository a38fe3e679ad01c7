/*
 * Converts positions in map coordinates into points on the map's RectTransform, into world space
 * through that rect, and into offsets on a 2D pin rect through the map camera.
 */
using UnityEngine;

public class Mp3DLocationCalculator : MonoBehaviour
{
    [SerializeField] private RectTransform MapRect;
    [SerializeField] private RectTransform Map2DPinRect;
    [SerializeField] private RectTransform[] LocationPins;
    [SerializeField] private Camera MapCamera;

    private Vector2 MapSize = new Vector2(2000, 2000);

    public Vector2 GetPosition(Vector2 locationPosition)
    {
        locationPosition -= MapSize / 2;

        // Both axes are divided by the width only, so the map is treated as square.
        var normalizedPos = locationPosition / MapSize.x;

        var size = MapRect.rect;

        var x = normalizedPos.x * size.width;
        var y = -normalizedPos.y * size.height;

        // Swapping with one negation rotates the point a quarter turn. Input (1500, 1000) on an
        // 800×800 rect gives normalized (0.25, 0), then (200, 0), and finally (0, −200).
        var temp = y;
        y = -x;
        x = temp;

        return new Vector2(x, y);
    }

    public Vector2 GetPosition2D(Vector2 locationPosition)
    {
        var position = GetPosition3D(locationPosition);
        // The screen point is moved to be relative to the camera's center, then scaled from camera
        // pixels to the pin rect's width.
        var screenPos = MapCamera.WorldToScreenPoint(position);
        screenPos.x -= MapCamera.pixelWidth * 0.5f;
        screenPos.y -= MapCamera.pixelHeight * 0.5f;

        screenPos *= (Map2DPinRect.rect.width / MapCamera.pixelWidth);

        return screenPos;
    }

    public Vector3 GetPosition3D(Vector2 locationPosition)
    {
        return GetPosition3DOnRoutesCanvas(GetPosition(locationPosition));
    }

    private Vector3 GetPosition3DOnRoutesCanvas(Vector2 locationPosition)
    {
        return MapRect.TransformPoint(locationPosition);
    }

}
