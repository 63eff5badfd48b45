// Stand-in for OneSignal (push-notification service): keeps the notification handler given to Init.
using System.Collections.Generic;

public class OneSignal {
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    static NotificationReceived handler;

    /// <summary>Registers the app; notifications delivered from now on go to the handler.</summary>
    public static void Init(string appId, string googleProjectNumber, NotificationReceived notificationHandler) {
        handler = notificationHandler;
    }

    // Host side (the start and tests): a notification arrives; isActive is whether the app was in front.
    public static void Deliver(string message, Dictionary<string, object> additionalData, bool isActive) {
        if (handler != null) handler(message, additionalData, isActive);
    }
}
