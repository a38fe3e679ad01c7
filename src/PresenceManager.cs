/*
 * Static list of presence services; UpdatePresence calls each in registration order and does
 * nothing when none are registered.
 */
using System.Collections.Generic;
using UnityEngine;

public class PresenceManager
{
    static List<IPresenceService> services = new List<IPresenceService>();

    public static void RegisterPresenceService(IPresenceService service)
    {
        services.Add(service);
    }

    public static void UpdatePresence()
    {
        foreach (var service in services)
        {
            service.UpdatePresence();
        }
    }
}
