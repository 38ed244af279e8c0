using UnityEngine;
using System;
using System.Collections;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;


/// <summary>
/// 
/// Social manager, it will talk with social network and leaderboards services.
/// 
/// </summary>
public class SocialManager : MonoSingleton<SocialManager>
{
	public delegate void InteractionLocker(bool locked);
	
	#region PUBLIC_VARIABLES
	public enum LoginStatus { LOGGED_OFF, AUTHENTICATING, LOGGED_IN, LOGIN_FAILED, }
	#endregion
	
	#region PRIVATE_VARIABLES
	private LoginStatus _status;
	private bool _supported;
	#endregion

	#region PUBLIC_METHODS
	public LoginStatus Status { get {return _status; } }	// Returns current login status
	public bool Supported { get {return _supported; } } 	// Indicates if the manager is supported in the platform
    public bool SupportedAchievements {
        get {
            return true;
        }
    }
	#endregion
	
	#region PRIVATE_METHODS

    /// <summary>
    /// Resets the manager to the default status
    /// </summary>
    public override void Init ()
	{
		base.Init ();
		
		_status = LoginStatus.LOGGED_OFF;
		_supported = true;
	}
		
	/// <summary>
	/// 
	/// This method will log in the current user into a social platform
	/// If the platform is not supported or the player is already logged offline event will be send
	/// 
	/// </summary>
	public void Login ()
	{
		if (Supported) {
			// No-op while authenticating or logged in, so repeated calls never start a second
			// authentication.
			if (_status == LoginStatus.LOGGED_OFF || _status == LoginStatus.LOGIN_FAILED) { 	// Only if we are loged off or if previous login failed
				_status = LoginStatus.AUTHENTICATING;
				// The callback sets the final status; LoginRutine and ShowTops poll until it
				// leaves AUTHENTICATING.
				Social.localUser.Authenticate (delegate(bool auth_ok) {
                        if (auth_ok)
                            _status = LoginStatus.LOGGED_IN;
                        else
                            _status = LoginStatus.LOGIN_FAILED;

                });
			}
		}
	}
	
	/// <summary>
	/// Coroutine for polling the current values
	/// </summary>
	private IEnumerator LoginRutine (Action<bool> cback)
	{
		// Only LOGGED_OFF starts a login here; after LOGIN_FAILED the callback receives false
		// without a retry.
		if (Status == LoginStatus.LOGGED_OFF) {
			Login (); 
		}
		while (Status == LoginStatus.AUTHENTICATING) {
			yield return new WaitForEndOfFrame (); 
		}
		
		cback(Status == LoginStatus.LOGGED_IN);
	}
    #endregion

    #region PUBLIC_METHODS

    /// <summary>
    /// 
    /// System achievements UI will be showed
    /// 	
    /// </summary>
    public bool ShowAchievements ()
	{
		if(!Supported || !SupportedAchievements) {
			return false;
		}

		if (_status != LoginStatus.LOGGED_IN)
        {
			// Returns true once the request is started, not when the UI is shown; if login fails
			// nothing is shown.
			StartCoroutine(LoginRutine((obj)=>{ShowAchievements(obj);}));
		} else {
			ShowAchievements(true);
		}

		return true;
	}

	private void ShowAchievements(bool ready) {
		if (!ready)
			return;

        UnityEngine.Social.ShowAchievementsUI ();
	}

	public bool ReportProgressFromApis (string idApi, int incremento, Action<bool> cback=null) {
        string id = Config.GetApiKey("logros", idApi);
		if (!string.IsNullOrEmpty(id)) {
			return ReportProgress(id, incremento, cback);
		}
		return false;
	}

	public bool ReportProgress (string id, int incremento, Action<bool> cback)
	{
		if(!Supported || !SupportedAchievements) {
			return false;
		}

		if (_status != LoginStatus.LOGGED_IN)
        {
			StartCoroutine(LoginRutine((obj)=>{ReportProgress(true, id, incremento, cback);}));
		} else {
			ReportProgress(true, id, incremento, cback);
		}

		return true;
	}

	private void ReportProgress (bool ready, string id, int incremento, Action<bool> cback)
	{
		if (!ready)
			return;

		// Achievements already at 100 report success without incrementing. GetProgres as written
		// always reports 0, so the increment branch is the one taken.
		GetProgres (id, (double actual) => {
			if (actual >= 100)
			{
				cback(true);
			}
			else
			{
				// Adds incremento steps to an incremental achievement, unlike
				// Social.ReportProgress, which takes a percentage.
				PlayGamesPlatform.Instance.IncrementAchievement (id, incremento, cback);
			}
		});
    }

    public bool UnlockAchievementFromApis(string idApi, Action<bool> cback = null)
    {
        string id = Config.GetApiKey("logros", idApi);
        if (!string.IsNullOrEmpty(id))
        {
            return UnlockAchievement(id, cback);
        }
        return false;
    }

    public bool UnlockAchievement (string id, Action<bool> cback)
	{
		if(!Supported || !SupportedAchievements) {
			return false;
		}

		if (_status != LoginStatus.LOGGED_IN) {
			StartCoroutine(LoginRutine((obj)=>{UnlockAchievement(obj, id, cback);}));
		} else {
			UnlockAchievement(true, id, cback);
		}
			
		return true;
	}
	
	private void UnlockAchievement(bool ready, string id, Action<bool> cback) 
	{
		if (!ready)
			return;

        // 100 is a percentage, meaning full completion.
        Social.ReportProgress(id, 100, cback);
    }

	public bool SetProgressFromApis (string idApi, int incremento, Action<bool> cback=null) {
        string id = Config.GetApiKey("logros", idApi);

        if (!string.IsNullOrEmpty (id)) {
			return SetProgress (id, incremento, cback);
		}
		return false;
	}

	public bool SetProgress (string id, int valor, Action<bool> cback = null)
	{
		if(!Supported || !SupportedAchievements) {
			return false;
		}

		if (_status != LoginStatus.LOGGED_IN) {
			StartCoroutine(LoginRutine((obj)=>{SetProgress(obj, id, valor, cback);}));
		} else {
			SetProgress(true, id, valor, cback);
		}
			
		return true;
	}
	
	private void SetProgress(bool ready, string id, int valor, Action<bool> cback) 
	{
		if (!ready)
			return;
			
        // valor times the per-achievement step from config gives a percentage, capped at 100. With
        // a step of 25, 3 gives 75 and 5 gives 125, capped to 100.
        double value = valor*Config.Configuracion.GetAvanceLogro(id);

        value = Math.Min(value, 100);
		
		Social.ReportProgress (id, value, cback);
	}
	
	/// <summary>
	/// 
	/// Shows the system leaderboard UI
	/// 
	/// </summary>
	public bool ShowScores ()
	{
		if(!Supported) {
			return false;
		}

		if (_status != LoginStatus.LOGGED_IN) {
			StartCoroutine(LoginRutine((obj)=>{ShowScores(obj);}));
		} else {
			ShowScores(true);
		}
			
		return true;
	}
	
	private void ShowScores(bool ready) 
	{
		if (!ready)
			return;
		
		Social.ShowLeaderboardUI();
	}
	
	/// <summary>
	/// 
	/// Sends the score to leaderboard system if the user is logged in previously
	/// 
	/// </summary>
	public bool ReportScore (int score, string id, Action<bool> cback)
	{
		if(!Supported) {
			return false;
		}

		if (_status != LoginStatus.LOGGED_IN) {
			StartCoroutine(LoginRutine((obj)=>{ReportScore(obj, score, id, cback);}));
		} else {
			ReportScore(true,score, id, cback);
		}
			
		return true;
	}
	
	private void ReportScore(bool ready, int score, string id, Action<bool> cback) 
	{
		if (!ready)
			return;
		
		Social.ReportScore(score, id, cback);
	}
	
	/// <summary>
	/// 
	/// Returns the name of the current user
	/// 
	/// </summary>
	public string GetUserName ()
	{
		string name = string.Empty;
		
		if (_status == LoginStatus.LOGGED_IN) {
			return Social.localUser.userName;
		}
		
		return name;
	}

	/// <summary>
	/// Retunrs the ID of the current user
	/// </summary>
	public string GetUserID()
	{
		string name = string.Empty;
		
		if (_status == LoginStatus.LOGGED_IN) {
			return Social.localUser.id;
		}
		
		return name;
	}

    /// <summary>
    /// Returns the current progress  for an a valid id. Result is between 0 and 100
    /// Usado para consultar el progreso de los logros por su ID de Plataforma.
    /// </summary>
    public void GetProgres(string id, Action<double> cback) {
        // Callback runs synchronously with 0 for every id.
        cback(0);
    }
    #endregion

    #region COROUTINES
    /// <summary>
    /// Shoes the top rankings 
    /// </summary>
    public static IEnumerator ShowTops (InteractionLocker locker, float RankingTimeout)
	{
		// Interaction stays locked for the whole coroutine and is unlocked at the end on every
		// path.
		SocialManager manager = MonoSingleton<SocialManager>.Instance;
		if (locker != null) {
			locker(true);
		}
		if (manager.Status != LoginStatus.LOGGED_IN) {
			manager.Login();
		}
		while (manager.Status == LoginStatus.AUTHENTICATING) {
			yield return new WaitForEndOfFrame();
		}
		
		// Each rep flag marks one leaderboard as answered or skipped; ok becomes true if any
		// single report succeeds.
		bool rep1 = false, rep2 = false, rep3 = false, ok = false;
		if (manager.Status == LoginStatus.LOGGED_IN) {
			string leaderboard_balon_de_oro = Config.GetApiKey("rankings", "leaderboard_balon_de_oro");
			string leaderboard_world_champion = Config.GetApiKey("rankings", "leaderboard_world_champion");
			string leaderboard_fama = Config.GetApiKey("rankings", "ranking_fama");
			
			//score balon oro player 
			if (!string.IsNullOrEmpty(leaderboard_balon_de_oro)) {
				// Score is the sum of distributed skill points and the accumulated team increment.
				int puntos = DatosJugador.Jugador.habilidades.CalcularTotalPuntosRepartidos ()
					+ DatosJugador.Jugador.equipo.CalcularIncrementoTotalAcumulado ();
				manager.ReportScore (puntos, leaderboard_balon_de_oro, (score_ok) => {
					rep1 = true;
					ok = ok || score_ok;
				});
			} else {
				rep1 = true;
			}
			
			// world champion
			if (!string.IsNullOrEmpty(leaderboard_world_champion) && DatosJugador.Jugador.carrera != null) {
				int num_ligas = DatosJugador.Jugador.carrera.GetCiudadActual ().indice;
				manager.ReportScore (num_ligas, leaderboard_world_champion, (score_ok) => {
					rep2 = true;
					ok = ok || score_ok;
				});
			} else {
				rep2 = true;
			}
			
			// fama
			if (!string.IsNullOrEmpty(leaderboard_fama)) {
				int fama = DatosJugador.Jugador.recursos.fama;
				manager.ReportScore (fama, leaderboard_fama, (score_ok) => {
					rep3 = true;
					ok = ok || score_ok;
				});
			} else {
				rep3 = true;
			}
		} else {
			rep1 = rep2 = rep3 = true;
			ok = false;
		}

		// Waits for all three answers, but no longer than RankingTimeout seconds; answers arriving
		// later do not affect the decision below.
		float t = Time.time;
		// wait for confirmation until the ranking timeout
		while ((!rep1 || !rep2 || !rep3) && Time.time-t < RankingTimeout) {
			yield return new WaitForEndOfFrame();
		}

		// The leaderboard UI opens if at least one score was reported; otherwise an error message
		// is queued.
		if (ok) {
			manager.ShowScores ();
		} else {
			ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("ranking_error"));
		}

		if (locker != null) {
			locker(false);
		}
	}
	#endregion
}
