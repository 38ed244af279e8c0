/*
 * Runs a menu screen that sends the player to the challenge, tournament or league screens, shows a
 * stadium background and opens leaderboards. Awake hides the background and decides whether the
 * leaderboard button may appear. BeginState clears tournament and challenge data, swaps the orbit
 * camera for the path animation, shows the background and reveals buttons once the player's level
 * is known. EndState undoes the camera and background changes, so it depends on BeginState having
 * run first.
 */
using System.Collections;
using UnityEngine;

public class GUIRetos : GUIEstadoBase
{
	// *************************
	// CONFIGURACION
	//
	// Timeout para el envio de datos de rankings
	public float RankingTimeout = 15f;
	// *************************
	// REFERENCIAS
	//
	// Referencia a los botones
	public GameObject btnRetos;
	public GameObject btnCompeticiones;
	public GameObject btnRanking;
	public GameObject btnTops;
	public GameObject ciudadFondo;
    public UIAssetBundleTexture spEstadio;
	public PathAnimation AnimCamara;
	/// <summary>
	/// True only when at least one ranking key is configured and the social platform is supported.
	/// It gates both the leaderboard button and GoTopPlayers.
	/// </summary>
	private bool _showTops;

	private AsyncOperation _loadOp;
	private CamaraAutoOrbit _orbitCam;

	/// <summary>
	/// Upper clamp for the stadium texture index, so the loaded name ranges from "estadio1" to
	/// "estadio3".
	/// </summary>
	private int MAX_ESTADIO = 3;

	public override void Awake()
	{
		base.Awake();
		// Al principio desactivamos todo
		this.SetEstadioFondo(false);

		// Leemos la configuracion
		string lb_battbon = Config.GetApiKey("rankings", "leaderboard_balon_de_oro");
		string lb_worldch = Config.GetApiKey("rankings", "leaderboard_world_champion");
		string ach_fama = Config.GetApiKey("rankings", "ranking_fama");
		this._showTops = (!string.IsNullOrEmpty(lb_battbon) ||
		                  !string.IsNullOrEmpty(lb_worldch) ||
		                  !string.IsNullOrEmpty(ach_fama))
			&& SocialManager.Instance.Supported;
	}
	
	/// <summary>
	/// Boton de retos
	/// </summary>
	public void GoRetos()
	{
		StateManager.Instance.currentState  = "GUISeleccionarRival";
	}
	
	/// <summary>
	/// Boton de competiciones
	/// </summary>
	public void GoTorneos()
	{
 		StateManager.Instance.currentState  = "GUISeleccionarTorneo";	
	}
	


	public void GoLigas()
	{
		StateManager.Instance.currentState = "GUILigas";
	}

	private IEnumerator ShowTops()
	{
		SocialManager social = SocialManager.Instance;

		this.pnFullScreen.ShowLoading(true);
		
		// lanzamos la autenticación
		if (social.Status != SocialManager.LoginStatus.LOGGED_IN)
		{

			social.Login();
		}
		
		// Polls each frame while login is in progress. If login does not succeed, all flags below
		// are set and nothing is reported.
		while (social.Status == SocialManager.LoginStatus.AUTHENTICATING)
		{
			yield return new WaitForEndOfFrame();
		}

		// decimos que no tenemos reportados aun
		bool rep1 = false, rep2 = false, rep3 = false;
		bool ok = false;

		// enviamos los rankings
		if (social.Status == SocialManager.LoginStatus.LOGGED_IN)
		{
			// Leemos la configuracion
			string lb_battbon = Config.GetApiKey("rankings", "leaderboard_balon_de_oro");
			string lb_worldch = Config.GetApiKey("rankings", "leaderboard_world_champion");
			string ach_fama = Config.GetApiKey("rankings", "ranking_fama");

			// balon de oro
			if (!string.IsNullOrEmpty(lb_battbon))
			{
				int punsHab = DatosJugador.Jugador.habilidades.CalcularTotalPuntosRepartidos();
				int incremsAcumHab = DatosJugador.Jugador.equipo.CalcularIncrementoTotalAcumulado();

				// For example, 20 distributed skill points plus 15 accumulated team increments
				// report a score of 35.
				int balonScore = punsHab + incremsAcumHab;

				social.ReportScore(balonScore, lb_battbon, delegate(bool score_ok) {
					rep1 = true;
					ok = ok || score_ok;
				});
			}
			else
			{
				rep1 = true;
			}

			// Also skipped when the player has no career.
			if (!string.IsNullOrEmpty(lb_worldch) && DatosJugador.Jugador.carrera != null)
			{
				int worldChScore = DatosJugador.Jugador.carrera.GetCiudadActual().indice;

				social.ReportScore(worldChScore, lb_worldch, delegate(bool score_ok) {
					rep2 = true;
					ok = ok || score_ok;
				});
			}
			else
			{
				rep2 = true;
			}

			if (!string.IsNullOrEmpty(ach_fama))
			{
				int fama = DatosJugador.Jugador.recursos.fama;

				social.ReportScore(fama, ach_fama, delegate(bool score_ok) {
					rep3 = true;
					ok = ok || score_ok;
				});
			}
			else
			{
				rep3 = true;
			}
		}
		else
		{
			rep3 = rep2 = rep1 = true;
			ok = false;
		}

		float startTime = Time.time;
		// Stops when all three flags are set or after RankingTimeout seconds, 15 by default. After
		// a timeout, ok reflects only callbacks that arrived, and one success is enough to show
		// scores.
		while ((!rep1 || !rep2 || !rep3) && ((Time.time - startTime) < this.RankingTimeout))
		{
			yield return new WaitForEndOfFrame();
		}
		
		if (ok)
		{
			social.ShowScores();
		}
		else
		{
			ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("ranking_error"));
		}
		
		this.pnFullScreen.ShowLoading(false);
	}
	/// <summary>
	/// Boton de ranking
	/// </summary>
	public void GoRanking()
	{
	}
		
	/// <summary>
	/// Botones de tops
	/// </summary>
	public void GoTopPlayers()
	{
		if (this._showTops)
		{
			// Passes the loading overlay as the locker so input is blocked while the shared
			// routine runs.
			this.StartCoroutine(SocialManager.ShowTops(new SocialManager.InteractionLocker(this.pnFullScreen.ShowLoading), RankingTimeout));
		}
	}
	
	
	/// <summary>
	/// Estado inicial...
	/// </summary>
	public override void BeginState()
	{
		base.BeginState();
		
		Torneos.LimpiarDatos();
		Retos.LimpiarDatos();
		
		// Cached here because EndState re-enables this component.
		_orbitCam = this.AnimCamara.GetComponent<CamaraAutoOrbit>();
		_orbitCam.enabled = false;

		this.AnimCamara.enabled = true;

		this.SetEstadioFondo(true);

		this.StartCoroutine(this.OcultarBotonesBloqueados());
	}
	
	public void SetEstadioFondo(bool mostrar)
	{
		NGUITools.SetActive(this.ciudadFondo, mostrar);
		if (mostrar)
		{
			int est = 1;
			if (Config.Cuenta != null)
			{
				est = Config.Cuenta.equipoactual.niveldivision;
			}

			// Division 0 becomes 1, 5 becomes 3 and 2 stays 2. With no account the default of 1 is
			// used.
			est = (est < 1) ? 1 : (est > this.MAX_ESTADIO) ? this.MAX_ESTADIO :est;
			this.spEstadio.Load(this.spEstadio.BundleName, "estadio" + est);
        }
	}

	public override void EndState()
	{
		base.EndState();

		this.AnimCamara.enabled = false;

		this._orbitCam.enabled = true;

		this.SetEstadioFondo(false);
	}
	private IEnumerator OcultarBotonesBloqueados()
	{
		// esperamos a saber si está bloqueado o no
		while (DatosJugador.Jugador.recursos.nivel == 0)
		{
			// Checks once per second while the level is still 0.
			yield return new WaitForSeconds(1f);
		}
		NGUITools.SetActive(this.btnRetos.gameObject, true);
		// The competitions button follows the league unlock, while the ranking button is always
		// hidden.
		NGUITools.SetActive(this.btnCompeticiones.gameObject, BloqueoSubsecciones.CheckPermitido(BloqueoSubsecciones.SeccionesBloqueables.ligas));
		NGUITools.SetActive(this.btnRanking.gameObject, false);
		NGUITools.SetActive(this.btnTops.gameObject, this._showTops);
	}
}
