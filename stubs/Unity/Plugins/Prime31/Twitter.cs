// Stand-in for Prime31's Twitter plugin for Android (TwitterAndroid, TwitterManager): no Twitter here,
// so nobody is ever logged in: the login dialog answers "cancelled" and every post fails, through the
// events the real plugin raises.
using System;
using UnityEngine;

public static class TwitterManager
{
    // loginSucceededEvent and requestDidFinishEvent are never raised here.
    public static event Action<string> loginSucceededEvent;
    public static event Action<string> loginFailedEvent;
    public static event Action<object> requestDidFinishEvent;
    public static event Action<string> requestDidFailEvent;

    internal static void LanzarLoginFallido(string error)
    {
        if (loginFailedEvent != null)
            loginFailedEvent(error);
    }

    internal static void LanzarPeticionFallida(string error)
    {
        if (requestDidFailEvent != null)
            requestDidFailEvent(error);
    }
}

public static class TwitterAndroid
{
    public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme)
    {
        Debug.Log("TwitterAndroid.init: Twitter is not available here; nobody logs in");
    }

    public static bool isLoggedIn()
    {
        return false;
    }

    public static void showLoginDialog(bool useExternalBrowserForAuthentication)
    {
        TwitterManager.LanzarLoginFallido("User cancelled login: Twitter is not available on this device");
    }

    public static void logout()
    {
    }

    public static void postStatusUpdate(string status)
    {
        TwitterManager.LanzarPeticionFallida("not logged in: the status update was not posted");
    }

    public static void postStatusUpdate(string status, byte[] image)
    {
        TwitterManager.LanzarPeticionFallida("not logged in: the status update with image was not posted");
    }
}
