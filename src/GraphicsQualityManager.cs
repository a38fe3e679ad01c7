/*
 * Static registry that passes graphics-quality changes on to listeners; registering also applies
 * the current settings at once.
 */
using System.Collections.Generic;

public static class GraphicsQualityManager
{
    private static List<IGraphicsQualityListener> listeners = new List<IGraphicsQualityListener>();

    public static void RegisterListener(IGraphicsQualityListener listener)
    {
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }

        // Called even when the listener was already registered, so a newcomer applies the current
        // settings immediately.
        listener.OnGraphicsQualityChanged();
    }

    public static void RemoveListener(IGraphicsQualityListener listener)
    {
        listeners.Remove(listener);
    }

    public static void OnGraphicsQualityChanged()
    {
        for (int i = 0; i < listeners.Count; i++)
        {
            IGraphicsQualityListener listener = listeners[i];
            // Null entries are removed, and stepping i back keeps the next entry from being
            // skipped.
            if (listener == null)
            {
                listeners.RemoveAt(i);
                i--;
            }
            else
            {
                listener.OnGraphicsQualityChanged();
            }
        }
    }
}
