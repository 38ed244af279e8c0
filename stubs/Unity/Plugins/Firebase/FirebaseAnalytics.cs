// Stand-in for Firebase Analytics (Firebase.Analytics.FirebaseAnalytics): analytics accepted and dropped.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";
        public const string UserPropertySignUpMethod = "sign_up_method";

        /// <summary>
        /// Flag ignored here; Firebase would switch collection on or off.
        /// </summary>
        public static void SetAnalyticsCollectionEnabled(bool enabled) { }

        public static void SetUserId(string userId) { }

        public static void SetUserProperty(string name, string property) { }

        public static void LogEvent(string name) { }

        public static void LogEvent(string name, string parameterName, string parameterValue) { }
    }
}
