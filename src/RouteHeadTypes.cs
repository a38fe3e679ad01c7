/// <summary>
/// Route head kinds, with ToCall as the default value 0.
/// </summary>
public enum RouteHeadTypes
{
    ToCall,
    Action,
    GoingBack
}
