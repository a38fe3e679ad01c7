/// <summary>
/// Obstacle heights; None, at 0, means no obstacle.
/// </summary>
public enum ObstacleTypes
{
    None,
    Low,
    High
}
