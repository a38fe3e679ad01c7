/// <summary>
/// Interpolation helpers beside Mathf.
/// </summary>
public static class Mathfx
{
    /// <summary>
    /// Eases from start to end with zero slope at both ends (t from 0 to 1); t is not clamped.
    /// </summary>
    public static float Hermite(float start, float end, float t)
    {
        return start + (end - start) * t * t * (3f - 2f * t);
    }
}
