// Stand-in for the GameAnalytics Unity SDK (namespace GA: API.Design/Business/Error, SettingsGA;
// GA_Error, GA_Queue): analytics accepted and dropped.
namespace GA
{
    public static class API
    {
        private static readonly GA_Design _design = new GA_Design();
        private static readonly GA_Business _business = new GA_Business();
        private static readonly GA_Error _error = new GA_Error();

        public static GA_Design Design { get { return _design; } }
        public static GA_Business Business { get { return _business; } }
        public static GA_Error Error { get { return _error; } }
    }

    public static class SettingsGA
    {
        public static string Build = "0.1";
    }
}

public class GA_Design
{
    public void NewEvent(string eventName) { }

    public void NewEvent(string eventName, float? eventValue) { }
}

public class GA_Business
{
    public void NewEvent(string eventName, string currency, int amount) { }
}

public class GA_Error
{
    public enum SeverityType
    {
        critical,
        error,
        warning,
        info,
        debug
    }

    public void NewErrorEvent(SeverityType severity, string message) { }
}

public static class GA_Queue
{
    /// <summary>
    /// Empty: nothing is queued here, so nothing is sent, unlike the real queue, which submits its
    /// stored events.
    /// </summary>
    public static void ForceSubmit() { }
}
