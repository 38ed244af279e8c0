/*
 * Checks reachability every 10 seconds; on a loss it logs a localized notice if the key
 * "aviso_sin_red" exists, otherwise an English one, and then stops watching.
 */
using UnityEngine;
using System.Collections;

public class ConnectivityManager : MonoSingleton<ConnectivityManager>
{
	public ConnectivityManager()
	{
		
	}
	
    /// <summary>
    /// Stopping first keeps only one watcher running; starting by name is what lets Stop find it.
    /// </summary>
    public void Start()
    {
        Stop();

        StartCoroutine("WatchNetworkStatus");
    }

    public void Stop()
    {
        StopCoroutine("WatchNetworkStatus");
    }

    IEnumerator WatchNetworkStatus()
    {
        while (true)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (I18N.ExisteCadena("aviso_sin_red"))
                {
                    PRINOTRADebug.LogError(I18N.GetString("aviso_sin_red"));
                }else
				{
					PRINOTRADebug.LogError("Connection lost!. Please check your network settings");
				}
                yield break;
            }

            yield return new WaitForSeconds(10.0f);
        }
    }
	
}
