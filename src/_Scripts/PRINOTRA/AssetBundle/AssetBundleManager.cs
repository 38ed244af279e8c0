/*
 * Loads asset bundles over the network one request at a time and caches loaded bundles by name.
 * The Instance getter creates a persistent GameObject with this component on first use and calls
 * Init, which starts the RequestLoop coroutine. LoadAssetBundle only enqueues a request.
 * RequestLoop serves it from the cache when caching is on and the version matches; otherwise it
 * downloads the bundle. It then calls the request's callback with a status and the bundle or null.
 * The cache keeps one bundle per name, so a new version replaces and unloads the old one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PRINOTRA
{
public class AssetBundleManager : MonoBehaviour {

	//singleton instance
	private static AssetBundleManager _instance;
	public AssetBundleManager() {}
	
	private Queue<Request> _requestQueue;
	
	public delegate void AssetBundleCallback(RequestStatus status, AssetBundle bundle );
	public enum RequestStatus {
		PENDING,
		EXECUTING,
		ERROR,
		NOT_REACHABLE,
		DONE,
	}
	
	#region Request
	
	private class Request {
		public int id;
		public string name;
		public string file;
		public string CDN;
		public WWW request;
		public int version;
		public bool cache;
		public RequestStatus status;
		public AssetBundleCallback callback;
	}
	#endregion
	
	
	#region CacheEntry
	
	private class CacheEntry {
		public string name;
		public int lastVersion;
		public AssetBundle bundle;
	}
	#endregion
	
	/// <summary>
	/// Entries are added only for requests with cache set that yield a non-null bundle.
	/// </summary>
	private Dictionary<string, CacheEntry> _bundleCache;
	
	private int _currentRequestId;
	
	/// <summary>
	/// Set only while RequestLoop handles a request; CancelAllRequests, CurrentProgres and
	/// PendingOps read it.
	/// </summary>
	private Request _currentRequest;
	
	#region instance
	
	//This call the singleton instance and return to other objects
	public static AssetBundleManager Instance {
		get {
			if (_instance == null) {
				//new Instance
				GameObject go = new GameObject ();
				//persist
				DontDestroyOnLoad (go);
				//set main component
				_instance = go.AddComponent<AssetBundleManager> ();
				//set object name
				go.name = "AssetBundleManager";
				_instance.Init ();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// The next Instance access then builds a fresh manager with an empty queue and cache.
	/// </summary>
	public static void ClearInstance()
	{
		if (_instance!=null)
		{
			DestroyImmediate(_instance.gameObject);
			_instance = null;
		}
	}
	
	#endregion
	
	#region cache_entry
	
	/// <summary>
	/// Returns null both when the name is missing and when the version differs, e.g. cached 3 and
	/// requested 4, so RequestLoop downloads again.
	/// </summary>
	private CacheEntry GetCacheEntry(string name, int version)
	{
		CacheEntry entry = null;
		if (_bundleCache.TryGetValue(name, out entry))
		{
			//check version
			if (entry.lastVersion != version)
				return null;
		}
		return entry;
	}

	/// <summary>
	/// Unload(false) frees the bundle but keeps assets already loaded from it alive.
	/// </summary>
	public bool UnloadCacheEntry(string name)
	{
		CacheEntry entry = null;
		if (_bundleCache.TryGetValue(name, out entry))
		{
			//unload Bundle
			entry.bundle.Unload(false);
			//remove cache
			_bundleCache.Remove(name);
			return true;
		}
		return false;
	}

	
	public void UnloadAllCaches(bool clear)
	{
		foreach (CacheEntry data in _bundleCache.Values)
		{
			if (data.bundle!=null)
			{
				data.bundle.Unload(clear);

			}
		}
		
		_bundleCache.Clear();
	}
	
	/// <summary>
	/// The old entry is unloaded first because Dictionary.Add throws on a duplicate name.
	/// </summary>
	private void AddCacheEntry(string name, int version, AssetBundle bundle) {
		if (bundle != null) {
			UnloadCacheEntry(name);
			CacheEntry entry = new CacheEntry();
			entry.name = name;
			entry.lastVersion = version;
			entry.bundle = bundle;
			_bundleCache.Add(name, entry);
		}
		else
		{
			PRINOTRADebug.LogWarning("AssetBundleManager:AddCacheEntry null bundle !");
		}
	}
	#endregion
	
	
	#region process_loop
	
	/// <summary>
	/// Unless CancelAllRequests stops it, each dequeued request gets one callback: DONE with the
	/// cached bundle, NOT_REACHABLE with null when offline, ERROR with null on a download error, or
	/// DONE with the downloaded bundle. The loop yields after each request, so at most one finishes
	/// per frame.
	/// </summary>
	IEnumerator RequestLoop() {
		while (true) {
			AssetBundle bundle = null;
			if (_requestQueue.Count == 0) {
				yield return new WaitForEndOfFrame ();
				continue;
			} else {
				_currentRequest = _requestQueue.Dequeue ();
				_currentRequest.status = RequestStatus.EXECUTING;
				//check cache entry
				CacheEntry entry = null;
				if (_currentRequest.cache)
					entry = GetCacheEntry (_currentRequest.name, _currentRequest.version);
				if (entry != null) {
					//set status as done
					_currentRequest.status = RequestStatus.DONE;
					//avoid WWW request!!!!
					_currentRequest.callback (_currentRequest.status, entry.bundle);
					_currentRequest = null;
					yield return null;
					continue;
				} else 
				{
					
					if (Application.internetReachability == NetworkReachability.NotReachable)
					{
						_currentRequest.callback (RequestStatus.NOT_REACHABLE, null);
						_currentRequest = null;
						yield return null;
						continue;
					}

					//instance WWW request
					if (_currentRequest.cache) {
						// Unity's disk cache is keyed on URL and version, so a different version
						// number forces a new download.
						_currentRequest.request = WWW.LoadFromCacheOrDownload (_currentRequest.CDN+"/"+_currentRequest.file, _currentRequest.version);
						_currentRequest.request.threadPriority = ThreadPriority.Low;
						
					} else {
						_currentRequest.request = new WWW (_currentRequest.CDN+"/"+_currentRequest.file);
					}
				
					//wait while request
					while (!_currentRequest.request.isDone && string.IsNullOrEmpty (_currentRequest.request.error)) {
						yield return new WaitForEndOfFrame ();
					}
				
					//check request result
					if (!string.IsNullOrEmpty (_currentRequest.request.error)) {
						PRINOTRADebug.LogWarning ("Error loading bundle " + _currentRequest.request.error + " for url " + _currentRequest.request.url);
						_currentRequest.status = RequestStatus.ERROR;
					} else {
						//set status as done
						_currentRequest.status = RequestStatus.DONE;
						bundle = _currentRequest.request.assetBundle;
						if (_currentRequest.cache)
							AddCacheEntry (_currentRequest.name, _currentRequest.version, bundle);
					}
				}
				//call callback function
				_currentRequest.callback (_currentRequest.status, bundle);
				_currentRequest = null;
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Started by name so that StopCoroutine("RequestLoop") here and in CancelAllRequests can stop
	/// it.
	/// </summary>
	private void Init() {
		_requestQueue = new Queue<Request> ();
		_bundleCache = new Dictionary<string, CacheEntry> ();
		StopCoroutine ("RequestLoop");
		StartCoroutine ("RequestLoop");
	}
	#endregion
	
	//PUBLIC
	
	#region AssetBundle_management
	
	//return id
	public int LoadAssetBundle(string name, string file, string cdn, int version, bool cache, AssetBundleCallback callback) {
		// Ids count up from 0; the callback never runs inside this call, only later from
		// RequestLoop.
		Request request = new Request ();
		request.id = _currentRequestId++;
		request.name = name;
		request.file = file;
		request.version = version;
		request.cache = cache;
		request.request = null;
		request.callback = callback;
	    request.CDN = cdn;
		request.status = RequestStatus.PENDING;
		_requestQueue.Enqueue (request);
		return request.id;
	}

	/// <summary>
	/// Looks up by name whatever the version; destroy true also destroys assets loaded from the
	/// bundle.
	/// </summary>
	public void UnloadAssetBundle(string name, bool destroy)
	{
		AssetBundle bundle = GetAssetBundle(name);
		if (bundle!=null)
		{
			//unload
			bundle.Unload(destroy);
			//clear cache
			_bundleCache.Remove(name);
		}
	}
	
	public AssetBundle GetAssetBundle(string name, int version)
	{
		CacheEntry entry = null;
		if (_bundleCache.TryGetValue(name, out entry))
		{
			//check version
			if (entry.lastVersion == version)
				return entry.bundle;
		}
		
		return null;
	}
	
	public AssetBundle GetAssetBundle(string name)
	{
		CacheEntry entry = null;
		if (_bundleCache.TryGetValue(name, out entry))
		{
			return entry.bundle;
		}
		
		return null;
		
	}
	#endregion
	
	#region request_management
	/// <summary>
	/// Queued and in-flight requests are dropped without callbacks; a finished download is unloaded
	/// with its assets, and the loop is restarted.
	/// </summary>
	public void CancelAllRequests() 	
	{
		_requestQueue.Clear();
		if (_currentRequest != null)
		{
			StopCoroutine ("RequestLoop");
			if (_currentRequest.request!=null)
			{
				
				if ((string.IsNullOrEmpty(_currentRequest.request.error))&&(_currentRequest.request.isDone))
					_currentRequest.request.assetBundle.Unload(true);
				
				_currentRequest.request.Dispose();
			}
			_currentRequest = null;
			StartCoroutine ("RequestLoop");
		}
	}
	#endregion
	
	#region status
	public float CurrentProgres {
		get {
			if (_currentRequest != null) {
				return _currentRequest.request.progress;
			}
			return 0f;
		}
	}
	
	/// <summary>
	/// Queued requests plus the one in progress, e.g. 2 queued and one downloading gives 3.
	/// </summary>
	public int PendingOps {
		get {
			int count = _requestQueue.Count;
			if (_currentRequest != null)
				count++;
			return count;
		}
	}
	
	#endregion
}
}
