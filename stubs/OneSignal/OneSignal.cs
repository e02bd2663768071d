// Stands in for the OneSignal Unity SDK (1.x): keeps the notification handler; tags go nowhere.
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    static NotificationReceived handler;
    static List<(string message, Dictionary<string, object> data)> pending = new List<(string, Dictionary<string, object>)>();

    static OneSignal()
    {
        Engine.Resetting += () =>
        {
            handler = null;
            pending.Clear();
        };
    }

    // Notifications that arrived before Init reach the handler now.
    public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate)
    {
        handler = inNotificationDelegate;
        var waiting = pending;
        pending = new List<(string, Dictionary<string, object>)>();
        foreach (var n in waiting) Deliver(n.message, n.data);
    }

    public static void SendTag(string tagName, string tagValue)
    {
    }

    // Host side: a push notification arrives while the app runs.
    public static void Deliver(string message, Dictionary<string, object> additionalData)
    {
        if (handler == null) pending.Add((message, additionalData));
        else handler(message, additionalData, true);
    }
}
