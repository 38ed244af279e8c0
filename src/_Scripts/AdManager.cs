/*
 * Singleton that takes ad requests, sends each to a provider by name and applies a per-placement
 * frequency rule. QueueAd puts requests on a queue. The AdFetcher coroutine drains that queue once
 * Init has run and the static Ready flag is true. Each request goes to FetchAd, which either shows
 * the ad after its delay or prefetches it and keeps it in _showAds until CheckAndShow uses it.
 * Only the "chartboost" provider string leads to a fetch or show, through ChartBoostWrapper.
 * CheckInterstitial decides, from player level, a cooldown time and a shown-count kept in
 * SessionVariables, whether to call FetchAndShow.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class AdManager : MonoSingleton<AdManager>
{
	public enum AdStatus {
		NOT_READY=0,
		READY =1,
		REQUESTED=2
	}

	public class AdShow {
		public string id;
		public string provider;
		public string category;
		public bool immediate;
		public int timestamp;
		/// <summary>
		/// In milliseconds: it reaches ExecDelayed unchanged when the ad is shown.
		/// </summary>
		public int delay;
	}

	/// <summary>
	/// AdFetcher does nothing, not even drain the queue, until this is set to true.
	/// </summary>
	public static bool Ready = false;

	#region EveryPlay

	public delegate void UnityAdsVideoCallback (ShowResult result);
	private UnityAdsVideoCallback _unityAdsVideoCallback = null;
	public UnityAdsVideoCallback EPVideoCallback
	{
		get {return _unityAdsVideoCallback;}
		set {_unityAdsVideoCallback = value;}
	}

	#endregion
	
	#region ChartBoost

	public delegate void ChartboostVideoCallback(string location, string action);
	private ChartboostVideoCallback _chartboostVideoCallback = null;
	public ChartboostVideoCallback CBVideoCallback
	{
		get {return _chartboostVideoCallback;}
		set {_chartboostVideoCallback = value;}
	}

	public static string ChartBoostId = string.Empty;
	public static string ChartBoostSecret = string.Empty;

	#endregion

	#region Defaults
	public static string DefaultAdProvider = string.Empty;
	#endregion

	#region UnityAds
	public static string UnityAdsId = string.Empty;
	public static string UnityAdsInterstitialZoneId  = string.Empty;
	#endregion

	/// <summary>
	/// spaceEnabled treats this code as enabled even when DisableAds is true.
	/// </summary>
	private const string DynamicSpaceName = "video"; //DO NOT CHANGE THIS NAME.

	/// <summary>
	/// Prefetched, non-immediate ads keyed by code; an entry stays until CheckAndShow shows it, and
	/// a later fetch with the same code replaces it.
	/// </summary>
	private Dictionary<string, AdShow> _showAds = null;
	/// <summary>
	/// Created only in Init, as _showAds is, so QueueAd needs Init to have run first.
	/// </summary>
	private Queue<AdShow> _adQueue = null;

	private bool _managerInitialized = false;

	private bool _disabled = false;
	
	public void Poke()
	{
		//Esto lo hago para llamar el Instance y que se genere todo lo que 
		//se debe generar sobre el gameobject AdManager
	}

	/// <summary>
	/// AdFetcher calls this once, after Ready turns true; on an Android device it attaches the
	/// current thread to the Java VM before any ad call.
	/// </summary>
	private void DoInit() 
	{
		
		if (!Application.isEditor && (Application.platform == RuntimePlatform.Android))
		{
			AndroidJNI.AttachCurrentThread();
		}
		
	}

	public override void Init()
	{
		// The guard keeps repeated Init calls from starting a second AdFetcher or replacing the
		// queue and stored ads.
		if (!_managerInitialized)
		{
			_managerInitialized = true;
			base.Init();
			LoadSavedAds();
			
			StartCoroutine(AdFetcher());
		}
	}
	
	private void LoadSavedAds()
	{
		_showAds = new Dictionary<string, AdShow>();
		_adQueue = new Queue<AdShow>();
	}

	private void SaveAds()
	{
		
	}
	
	private void OnApplicationQuit()
	{
		SaveAds();
	}
	
	public bool DisableAds 
	{
		get 
		{
			return _disabled;
		}
		
		set 
		{
			_disabled = value;
		}
	}

	/// <summary>
	/// Example: with DisableAds true, "video" returns true and "banner" returns false; with
	/// DisableAds false, an empty code still returns false.
	/// </summary>
	private bool spaceEnabled (string code) 
	{
		if (code.CompareTo(DynamicSpaceName) == 0)
		{
			return true;
		}

		return (!_disabled && !string.IsNullOrEmpty(code));
	}

	public void SetUserId (string userid) 
	{
	}
	
	/// <summary>
	/// Only enqueues, and FetchAd runs later from AdFetcher. An empty provider is replaced by
	/// DefaultAdProvider as it stands now, not as it stands when the request is processed.
	/// </summary>
	public void QueueAd (string code, string category, string provider, bool immediate, int timestamp, int delay) 
	{
		if (string.IsNullOrEmpty(provider))
		{
			provider = DefaultAdProvider;
		}
		AdShow aux = new AdShow{id=code, category=category, provider = provider, immediate=immediate, timestamp=timestamp, delay=delay};
		_adQueue.Enqueue(aux);
	}

	/// <summary>
	/// Immediate requests are shown without being stored, so CheckAndShow and IsReady never see
	/// them; the others are prefetched and stored, replacing any earlier entry with the same code.
	/// </summary>
	private void FetchAd (string code, string category, string provider, bool immediate, int timestamp, int delay) 
	{
		if (string.IsNullOrEmpty(provider))
		{
			provider = DefaultAdProvider;
		}

			if (spaceEnabled(code))
			{
				if (immediate) 
				{
					FetchShowAdInternal(code, category, provider, delay);
				}
				else
				{
					AdManager.AdShow aux = new AdManager.AdShow{id=code, category=category, provider = provider, immediate=immediate, timestamp=timestamp, delay=delay};
					FetchAdInternal(code, category, provider);
					_showAds[code] = aux;
				}
			}
	}

	/// <summary>
	/// True only when a stored ad exists for an enabled code, its provider lowercases to
	/// "chartboost" and the wrapper reports it ready; the provider is lowercased here but not
	/// trimmed, as it is in the dispatch methods.
	/// </summary>
	public bool IsReady(string code)
	{

		if (spaceEnabled(code))
		{	
			if (_showAds != null)
			{
				bool aux = _showAds.ContainsKey(code);
				if (aux == true) 
				{
					AdManager.AdShow l_AdShow = _showAds[code];
					switch (l_AdShow.provider.ToLower()) 
					{
						#region ChartBoost
						case "chartboost":
							return ChartBoostWrapper.AdReady(code);
						#endregion
						#region Default
						default:
							return false;
						#endregion
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null when no ad is stored for the code; CheckInterstitial skips a placement whose ad
	/// is still stored.
	/// </summary>
	public AdShow GetAd (string code) 
	{
		AdManager.AdShow l_AdShow = null;
		_showAds.TryGetValue(code, out l_AdShow);
		
		return l_AdShow;
	}


	/// <summary>
	/// Shows a stored ad and removes it, so a second call with the same code does nothing until
	/// that code is fetched again.
	/// </summary>
	public void CheckAndShow (string code)
	{
		if (spaceEnabled(code))
		{
			AdManager.AdShow l_AdShow = null;
			if (_showAds != null && _showAds.TryGetValue(code, out l_AdShow)) 
			{
				ShowAdInternal(l_AdShow.id, l_AdShow.category, l_AdShow.provider, l_AdShow.delay);
				_showAds.Remove(code);
			}
		}

	}
	
	public void FetchAndShow (string code, string category, string provider, int timestamp, int delay) 
	{
		FetchAd(code, category, provider, true, timestamp, delay);
	}
	
	#region AdFetcher

	IEnumerator AdFetcher()
	{
		while (Ready == false)
		{
			yield return new WaitForEndOfFrame();
		}
		DoInit();
		
		while(true)
		{
			// Once a request arrives, the whole queue is drained within one frame, since the loop
			// only yields while the queue is empty.
			while (_adQueue.Count == 0)
			{
				yield return new WaitForEndOfFrame();
			}	
			
			AdManager.AdShow aux = _adQueue.Dequeue();
			FetchAd(aux.id, aux.category, aux.provider, aux.immediate, aux.timestamp, aux.delay);
		}
	}

	#endregion

	private delegate void ExecFunc ();

	/// <summary>
	/// Runs func after msecs milliseconds, e.g. 1500 waits 1.5 seconds; with 0 there is no yield,
	/// so func runs inside the StartCoroutine call itself.
	/// </summary>
	IEnumerator ExecDelayed (int msecs, ExecFunc func)
	{
		if (msecs != 0)
		{
			yield return new WaitForSeconds(msecs/1000f);
		}

		if (func != null)
		{
			func();
		}
	}

	/// <summary>
	/// Path for immediate ads; it does nothing when Config.APIs is null, and it shows the ad
	/// without checking readiness.
	/// </summary>
	private void FetchShowAdInternal (string code, string category, string provider, int delay)
	{
		if (Config.APIs == null)
		{
			return;
		}

		switch (provider.Trim().ToLower()) {
			#region ChartBoost
		case "chartboost":
			StartCoroutine(ExecDelayed(delay, delegate {
				ChartBoostWrapper.ShowAd(code);
				GA.API.Design.NewEvent("Publicidad:"+code+":ChartBoost");
			}));	
			break;
			#endregion
		default:
			break;
		}
	}

	/// <summary>
	/// Prefetch only: "everyplay" is accepted silently, and any provider other than it and
	/// "chartboost" logs a warning.
	/// </summary>
	private void FetchAdInternal (string code, string category, string provider)
	{

		if (Config.APIs == null)
		{
			return;
		}
		
		switch (provider.Trim().ToLower()) 
		{
			#region ChartBoost
			case "chartboost":
				ChartBoostWrapper.FetchAd(code);
				break;
			#endregion

			#region EveryPlay
			case "everyplay":
				break;
			#endregion

			default:
				Debug.LogWarning("AdManager:FetchAdInternal: provider not supported :"+ provider);
				break;
		}		
	}

	/// <summary>
	/// Checks readiness only when the delay ends; a not-ready ad logs a failure design event
	/// instead of showing. There is no Config.APIs check here.
	/// </summary>
	private void ShowAdInternal (string code, string category, string provider, int delay)
	{
		switch (provider.Trim().ToLower()) 
		{
			#region ChartBoost
			case "chartboost":
				StartCoroutine(ExecDelayed(delay, delegate {
					if (!ChartBoostWrapper.AdReady(code))
					{
						GA.API.Design.NewEvent("FalloPublicidad:"+code+":ChartBoost");
					}else
					{
						ChartBoostWrapper.ShowAd(code);
						GA.API.Design.NewEvent("Publicidad:"+code+":ChartBoost");
					}
				}));	
				break;
			#endregion

			default:
				break;
		}		
	}
	
	#region PluginCallbacks

	public void spaceDidDismissEvent(string space) {}
	public void spaceWillLeaveApplicationEvent(string space) {}
	public void spaceDidFailToRenderEvent(string space) 
	{
		Debug.LogWarning("AdManager: Render Failed");
	}
	public void spaceDidFailToReceiveAdEvent(string space) 
	{
		Debug.LogWarning("AdManager: Download Failed "+space);
	}

	public void spaceDidFailToReceiveAdEventVoid()
	{
		Debug.LogWarning("AdManager: Download Failed");
	}

	public void spaceDidReceiveAdEvent(string space) {
	}

	#endregion

	#region Chartboost

	void chartboostVideoFailed(string location, string error)
	{
	}

	void chartboostVideoCached(string location)
	{
		Debug.Log("Chartboost: video cached " + location);
	}

	/// <summary>
	/// Passes the result to CBVideoCallback if one is set, then asks the wrapper to fetch the next
	/// video for the same location.
	/// </summary>
	void chartboostVideoFinished(string location, string action)
	{
		Debug.Log("Chartboost: video finished: " + location + ". action: " + action);
		
		if (_chartboostVideoCallback != null)
		{
			_chartboostVideoCallback(location, action);
		}

		ChartBoostWrapper.FetchVideo(location);
	}

	void chartboostAdFailed (string location, string error)
	{
	}
	void chartboostAdFinished (string location , string action)
	{
		Debug.Log("Chartboost Ad closed for location "+location+" : action "+action);
		ChartBoostWrapper.FetchAd(string.Empty);
	}

	void chartboostMoreAppsFailed (string location, string error)
	{
	}
	void chartboostMoreAppsFinished (string location , string action)
	{
		Debug.Log("Chartboost MoreApps closed for location "+location+" : action "+action);
		ChartBoostWrapper.FetchMoreApps();
	}

	void chartboostMoreAppsCached(string location)
	{
		Debug.Log("Chartboost MoreApps cached for location " + location);
	}
	#endregion

	
	/// <summary>
	/// Returns early when there is no player data or advertising config, when the player's level is
	/// below nivelminimo, or when an ad for the id is still stored. Example with veces 3 and tiempo
	/// 5, once the cooldown has passed: the first two calls store Times 1 and 2; the third reaches
	/// 3, resets Times to 0, sets NextImpression to now plus 300 and calls FetchAndShow. With veces
	/// 0 or less the ad is never shown, and the count keeps rising.
	/// </summary>
	public static void CheckInterstitial (string id)
	{
		//1. Ha sucedido algo en las pantallas que debe mostrar una pub 
		//La siguiente pregunta!: ¿Debo mostrarla?

		//2. ¿Existe configuracion para publicidad ?
		if (DatosJugador.Jugador == null)
		{
			return;
		}

		if (Config.Configuracion == null)
		{
			return;
		}

		if (Config.ConfigActual.config.publicidad == null)
		{
			return;
		}

		//3. Control nivelminimo
		bool shownivel = (DatosJugador.Jugador.recursos.nivel >= Config.ConfigActual.config.publicidad.nivelminimo);
		
		if (shownivel)
		{
			//4. Nos aseguramos que no hay ningún ad en la cola (de este tipo)
			if (MonoSingleton<AdManager>.Instance.GetAd(id)== null && Config.Configuracion != null)
			{
				PublicidadBase l_publi = Config.Configuracion.GetPublicidadFija(id);

				//5. Qué publi debo mostrar ?
				if (l_publi != null)
				{
				 	string keyref  = "NextImpression:"+id;
					string keytime = "Times:"+id;
					
					long nextimp = MonoSingleton<SessionVariables>.Instance.Get<long>(keyref);
					long rightnow = PRINOTRA.PlatformInfo.UnixTime;

					bool show  = (rightnow >= nextimp);

					Debug.Log("CheckPublicidad: " + l_publi.codigo + " Próximo tiempo de impresión " + nextimp + " actual " + rightnow);

					if (show)
					{
						//6. Ok, debo mostrar el pub. Pero voy a comprobar si las veces que se ha mostrado me vale			

						int times = MonoSingleton<SessionVariables>.Instance.Get<int>(keytime);
						times ++;

						Debug.Log("CheckPublicidad : " + l_publi.codigo + " Veces mostrada " +times + " necesarias " + l_publi.veces);
						
						if ((l_publi.veces>0)&&(times >= l_publi.veces))
						{  
							#region showad
							Debug.Log("Mostrando publicidad !" + l_publi.codigo);

							// The counters are reset before the show call, so a new cooldown
							// starts even if the catch below swallows an exception.
							MonoSingleton<SessionVariables>.Instance.Set(keytime, 0);
							MonoSingleton<SessionVariables>.Instance.Set(keyref, rightnow + (l_publi.tiempo*60) );
							try{
								MonoSingleton<AdManager>.Instance.FetchAndShow(l_publi.codigo,l_publi.categoria,l_publi.proveedor,l_publi.timestamp, l_publi.delay);
							}catch{}
							#endregion
						}
						else
						{
							#region incremento
							MonoSingleton<SessionVariables>.Instance.Set(keytime, times);
							#endregion
						}
					}
				}
			}
		}
	}

}
