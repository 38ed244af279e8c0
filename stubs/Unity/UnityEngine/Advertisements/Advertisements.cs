// Stand-in for UnityEngine.Advertisements (Unity Ads): plain, enough for the game's code to run. No ad network here:
// no ad is ever ready, and showing one reports Failed to the caller's callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return false; } }
        public static bool isInitialized { get { return false; } }
        public static bool isShowing { get { return false; } }
        public static bool testMode { get; set; }
        public static void Initialize(string gameId) { }
        public static void Initialize(string gameId, bool testMode) { }
        public static bool IsReady() { return false; }
        public static bool IsReady(string placementId) { return false; }
        public static void Show() { Show(null, null); }
        public static void Show(string placementId) { Show(placementId, null); }
        public static void Show(ShowOptions showOptions) { Show(null, showOptions); }
        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Failed);
        }
    }
}
