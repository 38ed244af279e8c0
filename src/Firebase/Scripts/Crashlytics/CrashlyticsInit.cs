/*
 * At startup, checks Firebase dependencies. When they are available it fetches
 * FirebaseApp.DefaultInstance; otherwise it logs the failing status.
 */
using Firebase;
using UnityEngine;

public class CrashlyticsInit : MonoBehaviour
{

    void Start()
    {
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            var dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
                FirebaseApp app = FirebaseApp.DefaultInstance;
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format(
                  "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        });
    }
}
