using System.Collections.Generic;

public class MyAnalytics
{
#if UNITY_ANALYTICS && !UNITY_ANALYTICS_DISABLED
    public static void CustomEvent(string customEventName)
    {
        Analytics.CustomEvent(customEventName);
    }

    public static void CustomEvent(string customEventName, int count)
    {
        CustomEvent(customEventName,
                    new Dictionary<string, object> { { "count", count } });
    }

    public static void CustomEvent(string customEventName,
                                   Dictionary<string, object> eventData)
    {
        Analytics.CustomEvent(customEventName, eventData);
    }
#else // UNITY_ANALYTICS
    public static void CustomEvent(string customEventName) { }
    public static void CustomEvent(string customEventName, int count) { }
    public static void CustomEvent(string customEventName, Dictionary<string, object> eventData) { }

#endif // UNITY_ANALYTICS
}
