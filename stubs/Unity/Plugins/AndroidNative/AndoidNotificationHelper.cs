// Stand-in for the game's Android push/local notification plugin (AndoidNotificationHelper, sic):
// push accepted and dropped: registering works but no push service gives a token (empty string),
// local notifications are accepted and never shown.
using UnityEngine;

public static class AndoidNotificationHelper
{
    private static bool _registrado;

    public static void NotificationRegister()
    {
        _registrado = true;
    }

    public static bool NotificationIsReady()
    {
        return _registrado;
    }

    public static string NotificationGetToken()
    {
        return string.Empty;
    }

    public static void PushLocalNotification(int seconds, string id, string message, string action)
    {
    }

    public static void ClearLocalNotificationWithId(string id)
    {
    }
}
