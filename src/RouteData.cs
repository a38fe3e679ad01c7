/// <summary>
/// Holds one route as two integer point fields, stored in MapDatabase.Routes.
/// </summary>
public class RouteData
{
	public int Point1;

	public int Point2;
}
