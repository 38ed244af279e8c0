// Stand-in for the AppsFlyer Unity plugin (install attribution): accepted and dropped.
using System.Collections.Generic;

public class AppsFlyer
{
    public static void setAppsFlyerKey(string key) { }

    public static void setAppID(string appleAppId) { }

    public static void init(string devKey, string callbackObject) { }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
}
