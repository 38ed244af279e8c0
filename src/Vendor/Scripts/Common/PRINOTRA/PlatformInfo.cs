/*
 * Static access to platform data: the system language, the current Unix time, and device
 * identifiers read from an Android plugin object. The identifiers are cached in static strings and
 * filled together by RellenarDatosAndroid whenever an empty one is asked for.
 */
using UnityEngine;

namespace PRINOTRA {
  public class PlatformInfo {
    private static string _deviceUUID = string.Empty;
    private static string _llaveroUUID = string.Empty;
    private static string _vendorID = string.Empty;

    public static string SystemLanguage {
      get {
        return(Application.systemLanguage.ToString());
      }
    }

    public static long UnixTime {
      get {
        // Whole seconds since 1970-01-01 UTC, truncated by the cast.
        System.TimeSpan vtime = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0));
        return((long)vtime.TotalSeconds);
      }
    }

    public static string DeviceUUID {
      get {
        // The key value is fetched once and cached; if the plugin returns an empty string, it is
        // fetched again on each call.
        if (string.IsNullOrEmpty(_deviceUUID)) {
          RellenarDatosAndroid();
          _deviceUUID = _llaveroUUID;
        }
        return(_deviceUUID);
      }
    }

    public static string VendorUUID {
      get {
        return(_vendorID);
      }
    }

    // IsTablet for Android
    public static bool IsTablet {
      get {
        AndroidJavaObject vactivityObject = AndroidPluginEntry.Instance;
        // Calls the plugin on every access; only a result of 1 counts as a tablet.
        return(vactivityObject.Call<int>("IsTablet") == 1);

      }
    }

    /// <summary>
    /// A single call refreshes all three cached values, whichever getter triggered it.
    /// </summary>
    public static void RellenarDatosAndroid() {
      AndroidJavaObject vactivityObject = AndroidPluginEntry.Instance;
      imei = vactivityObject.Call<string>("GetIMEISHA1");
      mac = vactivityObject.Call<string>("GetMacSHA1");
      _llaveroUUID = vactivityObject.Call<string>("GetLlaveroUID");
    }

    // information
    private static string imei = null;
    private static string mac = null;

    public static string GetSHA1IMEI()
  {
      if (string.IsNullOrEmpty(imei)) {
        RellenarDatosAndroid();
      }
      return(imei);
    }

    public static string GetSHA1Mac()
  {
      if (string.IsNullOrEmpty(mac)) {
        RellenarDatosAndroid();
      }
      return(mac);
    }
  }
}
