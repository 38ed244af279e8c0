using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WebRequestManager : MonoSingleton<WebRequestManager>
{
    #region PUBLIC_VARIABLES
    public enum WebRequestStatus {UNDEFINED, DONE, ERROR, TIMEOUT}

    public delegate void WebRequestCallback(WebRequestStatus status, string text, string error);
    #endregion

    #region PRIVATE_VARIABLES
    bool _wasInit = false;
    Queue<WebRequest> _requestQueue;
    private class WebRequest
    {
        public string url;
        public WebRequestCallback callback;
        public WWWForm postdata;
    }

    /// Used in custom Editor to show last request made/received
    [HideInInspector]
    public string LastRequest;
    [HideInInspector]
    public string LastResponse;

    #endregion

    #region PUBLIC_METHODS
    public override void Init()
    {
        base.Init();

        // Only the first Init builds the queue and starts the loop. A direct Reset call drops
        // queued requests and restarts the loop.
        if (!_wasInit)
        {
            _wasInit = true;
            Reset();

        } 
    }

    /// <summary>
	/// Initialize the and start the main request loop. This method is called on the Init call.
	/// </summary>
	public void Reset()
    {
        _requestQueue = new Queue<WebRequest>();
		
		// Started by name so StopCoroutine with the same string stops the earlier loop first.
		StopCoroutine("RequestLoop");
        StartCoroutine("RequestLoop");
    }

    /// <summary>
    /// Adds a new request to the queue.
    /// The user will receive a callback when the request finishes or faile
    /// </summary>
    public void Request(string url, WWWForm postdata, WebRequestCallback callback)
    {
        WebRequest req = new WebRequest() { url = url, callback = callback, postdata = postdata };
        _requestQueue.Enqueue(req);
    }

    /// <summary>
    /// Drops requests not yet started; a request already in flight still gets its callback.
    /// </summary>
    public void ClearRequests()
    {
        _requestQueue.Clear();
    }
    #endregion

    #region COROUTINES

	/// <summary>
	/// Main loop, it should never end
	/// </summary>
    private IEnumerator RequestLoop()
    {
        while (true) {
            // Skip if no requests waiting
            while (_requestQueue.Count == 0) {
                yield return new WaitForEndOfFrame();
            }

            // Wait for network
            int seconds = 0;
            // While there is no network the request stays queued. The loop checks each second and
            // logs every 30 seconds.
            while (Application.internetReachability == NetworkReachability.NotReachable) {
				seconds++;
				if (seconds >= 30) {
					if (I18N.ExisteCadena("aviso_sin_red"))
						PRINOTRADebug.LogError (I18N.GetString ("aviso_sin_red"));
					else
						PRINOTRADebug.LogError ("Connection lost!. Please check your network settings");
					
					seconds = 0;
				}
				yield return new WaitForSeconds(1);
            }

            // Prepare www
            WebRequest req = _requestQueue.Dequeue();
            WWW www = new WWW(req.url, req.postdata);

			// Expects postdata to be non-null. LastRequest and LastResponse only feed the editor
			// display.
			LastRequest = System.Text.Encoding.UTF8.GetString(req.postdata.data);
			LastResponse = string.Empty;
			
			// wait with timeout
			float t = Time.time;
			bool timedOut = false;
			while (!www.isDone) {
				if (!string.IsNullOrEmpty (www.error)) {
					LastResponse = www.error;
               		req.callback(WebRequestStatus.ERROR, string.Empty, www.error);
            	}
				
				// 30 second limit, counted from when the request started. On timeout the callback
				// gets TIMEOUT and the WWW is disposed.
				if (Time.time-t <= 30) {
					yield return new WaitForEndOfFrame();
				}
				else { 
					LastResponse = WebRequestStatus.TIMEOUT.ToString();
					req.callback (WebRequestStatus.TIMEOUT, string.Empty, "WebRequestManager: Timeout");
					timedOut = true;
					break;
				}
			}

			if (timedOut) {
				www.Dispose();
				continue;
			}
			
            if (string.IsNullOrEmpty(www.error)) {
				LastResponse = www.text;
				req.callback(WebRequestStatus.DONE, www.text, string.Empty);
			} else {
				LastResponse = www.error;
                req.callback (WebRequestStatus.ERROR, string.Empty, www.error);
            }

                // Requests run one at a time in queue order.
                www.Dispose();
        }
    }
    #endregion
}
