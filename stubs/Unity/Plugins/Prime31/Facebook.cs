// Stand-in for Prime31's Facebook plugin for Android (Facebook, FacebookAndroid, FacebookManager and
// the session enums): no Facebook here, so nobody is ever logged in. Every login, reauthorization,
// dialog or Graph request answers at once, through the same events/callbacks the real plugin uses,
// that the user cancelled / is not logged in.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum FacebookSessionLoginBehavior
{
    SSO_WITH_FALLBACK,
    SSO_ONLY,
    SUPPRESS_SSO
}

public enum FacebookSessionDefaultAudience
{
    NONE,
    ONLY_ME,
    FRIENDS,
    EVERYONE
}

/// <summary>Events of the native Facebook session (Prime31's FacebookManager).</summary>
public static class FacebookManager
{
    // sessionOpenedEvent, reauthorizationSucceededEvent and dialogCompletedWithUrlEvent are never raised here.
    public static event Action sessionOpenedEvent;
    public static event Action<P31Error> loginFailedEvent;
    public static event Action reauthorizationSucceededEvent;
    public static event Action<P31Error> reauthorizationFailedEvent;
    public static event Action<string> dialogCompletedWithUrlEvent;
    public static event Action<P31Error> dialogFailedEvent;

    internal static void LanzarLoginFallido(string mensaje)
    {
        if (loginFailedEvent != null)
            loginFailedEvent(new P31Error(mensaje) { domain = "Facebook" });
    }

    internal static void LanzarReautorizacionFallida(string mensaje)
    {
        if (reauthorizationFailedEvent != null)
            reauthorizationFailedEvent(new P31Error(mensaje) { domain = "Facebook" });
    }

    internal static void LanzarDialogoFallido(string mensaje)
    {
        if (dialogFailedEvent != null)
            dialogFailedEvent(new P31Error(mensaje) { domain = "Facebook" });
    }
}

/// <summary>Prime31's static Android bridge to the Facebook SDK.</summary>
public static class FacebookAndroid
{
    internal const string Cancelado = "User cancelled login: Facebook is not available on this device";

    private static FacebookSessionLoginBehavior _comportamiento = FacebookSessionLoginBehavior.SSO_WITH_FALLBACK;

    public static void init(bool printKeyHash)
    {
        Debug.Log("FacebookAndroid.init: Facebook is not available here; sessions never open");
    }

    public static void setSessionLoginBehavior(FacebookSessionLoginBehavior loginBehavior)
    {
        _comportamiento = loginBehavior;
    }

    public static void loginWithReadPermissions(string[] permissions)
    {
        FacebookManager.LanzarLoginFallido(Cancelado);
    }

    public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
    {
        FacebookManager.LanzarReautorizacionFallida("Reauthorization cancelled: no Facebook session");
    }

    public static bool isSessionValid()
    {
        return false;
    }

    public static string getAccessToken()
    {
        return string.Empty;
    }

    public static void logout()
    {
    }

    public static void showDialog(string dialogType, Dictionary<string, string> parameters)
    {
        FacebookManager.LanzarDialogoFallido("Dialog '" + dialogType + "' cancelled: no Facebook session");
    }
}

/// <summary>Prime31's Graph API helper (Facebook.instance).</summary>
public class Facebook
{
    private const string SinSesion = "not logged in: no Facebook session";
    private static readonly Facebook _instance = new Facebook();

    public static Facebook instance
    {
        get { return _instance; }
    }

    public string accessToken
    {
        get { return FacebookAndroid.getAccessToken(); }
    }

    public void graphRequest(string graphPath, Action<string, object> completionHandler)
    {
        if (completionHandler != null)
            completionHandler(SinSesion, null);
    }

    public void postMessage(string message, Action<string, object> completionHandler)
    {
        if (completionHandler != null)
            completionHandler(SinSesion, null);
    }

    public void postImage(byte[] image, string message, Action<string, object> completionHandler)
    {
        if (completionHandler != null)
            completionHandler(SinSesion, null);
    }
}
