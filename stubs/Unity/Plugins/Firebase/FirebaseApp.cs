// Stand-in for the Firebase Unity SDK core (Firebase.FirebaseApp, DependencyStatus, LogLevel):
// plain: nothing to check or fix on this machine, so the dependency check completes at once with
// Available, and the app object does nothing.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavailableMissing,
        UnavailablePermission,
        UnavailableUpdating,
        UnavailableUpdaterequired,
        UnavailableOther
    }

    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warning,
        Error,
        Assert
    }

    public sealed class FirebaseApp
    {
        private static FirebaseApp _defaultInstance;

        private FirebaseApp(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public static LogLevel LogLevel { get; set; }

        public static FirebaseApp DefaultInstance
        {
            get
            {
                if (_defaultInstance == null)
                    _defaultInstance = new FirebaseApp("__FIRAPP_DEFAULT");
                return _defaultInstance;
            }
        }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
