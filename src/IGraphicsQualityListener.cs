/// <summary>
/// Contract with one method for objects told of a graphics quality change.
/// </summary>
public interface IGraphicsQualityListener
{
    void OnGraphicsQualityChanged();
}
