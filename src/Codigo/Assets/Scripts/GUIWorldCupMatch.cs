/*
 * Runs the World Cup match screen. On entry it anchors the main camera and fills the match,
 * ranking and info views from WorldCup.Instance.CurrentStatus, fetching that status first when
 * none is cached; closing restores the orbiting camera. Play taps are gated by
 * _playMatchRequested, player level and ticket count, then go through a server player-action
 * request before switching to the play-event state. Reward taps capture the current level and
 * claim the match, round or season reward through server callbacks, logging analytics and clearing
 * the claimed reward once its message closes. Level-up visuals flow from AnimateLevelUp to
 * OnEndLevelup, ShowAbilityScren and finally OnContinuar.
 */
using System;
using System.Collections;
using UnityEngine;
using Share.Gui;

public class GUIWorldCupMatch : GUIEstadoBase
{
	// Camara principal del juego.
	public Camera CamaraPrincipal;
	
	// Punto al que mover la camara.
	public Transform AnclaCamara;

	// Fade manager.
	public UIAlphaFader Fader;

    /// <summary>
    /// All four views read from the same WorldCupStatus instance; BeginState hands this GameObject
    /// as Controller to three of them, not to the rewards view.
    /// </summary>
    public WorldCupMatchViewController MatchViewController;
    public WorldCupRankingViewController RankingViewController;
    public WorldCupMatchRewardsViewController RewardsViewController;
    public WorldCupInfoViewController InfoViewController;

	/// <summary>
	/// CheckForDisabledCheckboxes keeps at least one of these checked.
	/// </summary>
	public UICheckbox[] Checkboxes;
	
	public GameObject LevelUpPanel;
	public EfectosSubidaNivel LevelUpEffects;
	public GameObject ImprovePanel;
	public Camera ImprovePlayerCamera;

    /// <summary>
    /// Set when a play attempt starts so repeated taps are ignored while it runs; cleared when a
    /// ticket refill is declined or the server request fails, and reset on every BeginState.
    /// </summary>
    private bool _playMatchRequested;

    /// <summary>
    /// Captured in OnGetRewards before any claim, so AnimateLevelUp can show the old level next to
    /// the new one.
    /// </summary>
    private int _prevPlayerLevel;  // Nivel del jugador previo a la recompensa

	/// <summary>
	/// The camera is restored before leaving so GUIWorldCup gets the auto-orbit camera back.
	/// </summary>
	private void OnClose()
	{
		RestoreCamera();
		CloseAndGotoState("GUIWorldCup");
	}
	
	public override void BeginState()
	{
		base.BeginState();

        RankingViewController.Controller = gameObject;
        MatchViewController.Controller = gameObject;
        InfoViewController.Controller = gameObject;

		SetupCamera();

		// Without a cached status the views are filled asynchronously in the fetch callback;
		// otherwise the cached status is pushed to them immediately.
		if (WorldCup.Instance.CurrentStatus == null)
		{
			RefreshStatus();
		}
		else
		{
			ForceUpdateStatus();
		}

        _playMatchRequested = false;
    }

    /// <summary>
    /// On a failed fetch the views keep whatever they showed before.
    /// </summary>
    public void RefreshStatus()
	{
		WorldCup.Instance.RefreshStatus(
			delegate(bool ok)
			{
				if(ok)
				{
					WorldCup.WorldCupStatus status = WorldCup.Instance.CurrentStatus;
                    MatchViewController.CurrentStatus = status;
                    RankingViewController.TeamsRanking = status.ranking;
                    InfoViewController.Refresh();
				}
			});
	}

	/// <summary>
	/// Only the info view is refreshed here, after the round data is fetched.
	/// </summary>
	public void RefreshInfoStatus()
	{
		WorldCup.Instance.RefreshRound(
			delegate(bool ok)
			{
				if(ok)
				{
					InfoViewController.Refresh();
				}
			});
	}
		
	public void ForceUpdateStatus()
	{
        // Assignment is skipped when the view already holds the same instance (reference
        // comparison). CurrentStatus must be non-null here, which BeginState ensures before
        // calling.
        if (MatchViewController.CurrentStatus != WorldCup.Instance.CurrentStatus)
        {
            MatchViewController.CurrentStatus = WorldCup.Instance.CurrentStatus;
        }
        if (RankingViewController.TeamsRanking != WorldCup.Instance.CurrentStatus.ranking)
        {
            RankingViewController.TeamsRanking = WorldCup.Instance.CurrentStatus.ranking;
        }
        InfoViewController.Refresh();
    }

	public override void EndState()
	{
		base.EndState();
	}

	/// <summary>
	/// Turns off the auto orbit and points the anchorable camera at AnclaCamara; RestoreCamera
	/// undoes exactly this. Each component is optional and handled independently, and a missing
	/// camera makes this a no-op.
	/// </summary>
	private void SetupCamera()
	{
		if (CamaraPrincipal == null)
		{
			return;
		}
		
		CamaraAutoOrbit orbit = CamaraPrincipal.GetComponent<CamaraAutoOrbit>();
		if (orbit != null)
		{
			orbit.enabled = false;
		}
		
		CamaraAnclable anclable = CamaraPrincipal.GetComponent<CamaraAnclable>();
		if (anclable != null)
		{
			anclable.enabled = true;
			anclable.Target = AnclaCamara;
		}
	}
	
	private void RestoreCamera()
	{
		if (CamaraPrincipal == null)
		{
			return;
		}
		
		CamaraAutoOrbit orbit = CamaraPrincipal.GetComponent<CamaraAutoOrbit>();
		if (orbit != null)
		{
			orbit.enabled = true;
		}
		
		CamaraAnclable anclable = CamaraPrincipal.GetComponent<CamaraAnclable>();
		if (anclable != null)
		{
			anclable.enabled = false;
			anclable.Target = null;
		}
	}
	
	/// <summary>
	/// If every box is unchecked, the first one is checked; e.g. three unchecked boxes leave index
	/// 0 checked. A null or empty array is left alone.
	/// </summary>
	private void CheckForDisabledCheckboxes()
	{
		if (Checkboxes != null && Checkboxes.Length > 0)
		{
			for (int i = 0; i < Checkboxes.Length; i++)
			{
				if (Checkboxes[i].isChecked == true)
				{
					return;
				}
			}
			Checkboxes[0].isChecked = true;
		}
	}

	// Llamado desde el boton del partido cuando puedes jugarlo.
	private void OnMatchPlay()
	{
		// Skipped while player requests are still resolving or a previous play attempt is pending.
		if ( !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones  && !_playMatchRequested)
		{
            _playMatchRequested = true;
            // Comprobamos tickets
            if (DatosJugador.Jugador.recursos.nivel >= 12 && DatosJugador.Jugador.recursos.ticketsactual < WorldCup.Instance.CurrentStatus.match.tickets)
			{
				ColaMensajes.EncolarMensajeRecargaTickets(
					delegate(bool acept, bool videofinished)
					{
						if (acept && videofinished)
						{
							GotoMatchPlay();
						}
                        else
                        {
                            _playMatchRequested = false;
                        }
					});
			}
			else if (DatosJugador.Jugador.recursos.nivel < 12)
            {
				switch (Config.ConfigActual.config.GetIdiomaActual().name)
                {
					case "Español":
						ColaMensajes.EncolarMensajeBasico("World Cup", "Disponible a partir de nivel 12.");
						break;
					
					case "Deutsch":
						ColaMensajes.EncolarMensajeBasico("World Cup", "Verfügbar auf Stufe 12.");
						break;
					
					case "Italiano":
						ColaMensajes.EncolarMensajeBasico("World Cup", "Disponibile a partire da livello 12.");
						break;
					
					case "Português":
						ColaMensajes.EncolarMensajeBasico("World Cup", "Disponível no nível 12.");
						break;
					
					case "Français":
						ColaMensajes.EncolarMensajeBasico("World Cup", "Disponible au niveau 12.");
						break;
					
					default:
						ColaMensajes.EncolarMensajeBasico("World Cup", "Available at level 12.");
						break;
				}
			}
			else
			{
				// Enough tickets here, though GotoMatchPlay still checks the cost again.
				GotoMatchPlay();
			}
		}
	}

	// Llamado desde el boton del partido cuando puedes recibir una recompensa.
	private void  OnGetRewards()
	{
        WorldCup.WorldCupStatus status = WorldCup.Instance.CurrentStatus;

        if (status == null)
        {
            return;
        }

        // Taken before the claim so the level gained from the reward can be compared afterwards.
        _prevPlayerLevel = DatosJugador.Jugador.recursos.nivel;

        // One reward per tap, in priority order match, round, season; with both a match and a
        // round reward pending, the first tap claims only the match reward.
        if (status.yourmatchreward != null)
        {
            GetMatchReward();
        }
        else if (status.yourroundreward != null)
        {
            GetRoundReward();
        }
        else if (status.yourseasonreward != null)
        {
            GetSeasonReward();
        }
    }

    /// <summary>
    /// Sets up the level-up effect with old and new levels and skill points, and shows the
    /// character at nine times scale turned 180 degrees around Y. It yields nothing, so everything
    /// runs in its first step.
    /// </summary>
    private IEnumerator AnimateLevelUp()
    {
        LevelUpEffects.gameObject.SetActive(true);
        ImprovePanel.SetActive(false);

        LevelUpEffects.PanelesFS = pnFullScreen;
        LevelUpEffects.NivelNuevo = DatosJugador.Jugador.recursos.nivel;
        LevelUpEffects.NivelAntiguo = _prevPlayerLevel;
        LevelUpEffects.PuntosHabilidad = DatosJugador.Jugador.habilidades.phabilidad;
        LevelUpEffects.Jugador.SetActive(true);
        Character c = LevelUpEffects.Jugador.GetComponentInChildren<Character>();

        if (c != null)
        {
            c.StopIdle();
            c.GoIdle();
            c.GetComponent<ControlesJugador>().SetRotacion(180f);

            c.gameObject.transform.localScale = Vector3.one * 9f;
            c.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, -180f, 0f));
        }

        LevelUpEffects.Play();
        yield break;
    }

	/// <summary>
	/// Resets and hides the level-up effect, then opens the improvement screen.
	/// </summary>
	public void OnEndLevelup()
 	{	
        LevelUpEffects.ResetStatus();
        LevelUpEffects.gameObject.SetActive(false);

        ShowAbilityScren();
	}
	
	/// <summary>
	/// Hides the main GUI and shows the level-up and improve panels over a translucent black
	/// background. The character is put back to unit scale (undoing the 9x from AnimateLevelUp),
	/// facing 0 with the General camera zoom, seen through ImprovePlayerCamera. OnContinuar
	/// reverses these steps.
	/// </summary>
	private void ShowAbilityScren()
    {
        AdManager.CheckInterstitial("SubidaNivel");

		NGUITools.SetActive(LevelUpPanel, true);
		NGUITools.SetActive(ImprovePanel, true);

		NGUITools.SetActive(PanelGUI, false);

		// Sends Reactivar to every component in the improve panel's hierarchy.
		ImprovePanel.BroadcastMessage("Reactivar");
		
		pnFullScreen.MostrarFondoNegroAlpha();
		pnFullScreen.ActivarDestello(false);
		
		NGUITools.SetActive(LevelUpEffects.Jugador, true);

		Character mCharacter = LevelUpEffects.Jugador.GetComponentInChildren<Character>();

		if (mCharacter != null)
		{
			mCharacter.gameObject.transform.localScale = Vector3.one;
			mCharacter.StopIdle();
			mCharacter.GoIdle();
			mCharacter.GetComponent<ControlesJugador> ().SetRotacion (0f);
			mCharacter.GetComponent<ControlesJugador> ().CambiarZoomYFijar (EPosicionesCamaraJugador.General);
		}
		ImprovePlayerCamera.enabled = true;
    }
	
	public void OnContinuar()
	{
		pnFullScreen.OcultarFondo();
		pnFullScreen.ActivarDestello(false);
		LevelUpEffects.Jugador.SetActive(true);
        NGUITools.SetActive(LevelUpEffects.Jugador, false);
		ImprovePlayerCamera.enabled = false;
		NGUITools.SetActive(LevelUpPanel, false);
		NGUITools.SetActive(PanelGUI, true);
	}

    /// <summary>
    /// The status is captured before the request so the callback clears the reward on that same
    /// object. Loading stays visible until the server answers. The reward is nulled only after the
    /// animated message closes, so after a failed claim it stays pending and can be retried.
    /// </summary>
    private void GetMatchReward()
    {
        pnFullScreen.ShowLoading(true);

        WorldCup.WorldCupStatus status = WorldCup.Instance.CurrentStatus;
        WorldCup.Instance.GetMatchReward(
            delegate (bool ok)
            {
                pnFullScreen.ShowLoading(false);
                if (ok)
                {
                    SendRewardGAEvents(status.yourmatchreward);
                    ColaMensajes.EncolarMensajeRecompensasAnimadas(I18N.GetString("worldcup_recompensa_partido"), status.yourmatchreward, delegate (bool b) {
                        status.yourmatchreward = null;
                        MatchViewController.UpdateRewards();
                    });
                }
            });
    }

    /// <summary>
    /// Same flow as GetMatchReward, for the round reward.
    /// </summary>
    private void GetRoundReward() {
        pnFullScreen.ShowLoading(true);

        WorldCup.WorldCupStatus status = WorldCup.Instance.CurrentStatus;
        WorldCup.Instance.GetRoundReward(
            delegate (bool ok)
            {
                pnFullScreen.ShowLoading(false);
                if (ok)
                {
                    SendRewardGAEvents(status.yourroundreward);
                    ColaMensajes.EncolarMensajeRecompensasAnimadas(I18N.GetString("worldcup_recompensa_ronda"), status.yourroundreward, delegate (bool b) {
                        status.yourroundreward = null;
                        MatchViewController.UpdateRewards();
                    });
                }
            });
    }

	/// <summary>
	/// Same flow as GetMatchReward, for the season reward.
	/// </summary>
	private void GetSeasonReward() {
        pnFullScreen.ShowLoading(true);

        WorldCup.WorldCupStatus status = WorldCup.Instance.CurrentStatus;
        WorldCup.Instance.GetSeasonReward(
            delegate (bool ok)
            {
                pnFullScreen.ShowLoading(false);
                if (ok)
                {
                    SendRewardGAEvents(status.yourseasonreward);
                    ColaMensajes.EncolarMensajeRecompensasAnimadas(I18N.GetString("worldcup_recompensa_temporada"), status.yourseasonreward, delegate (bool b) {
                        status.yourseasonreward = null;
                        MatchViewController.UpdateRewards();
                    });
                }
            });
    }

    /// <summary>
    /// Sends one analytics event per reward type with a positive amount; a null reward sends
    /// nothing.
    /// </summary>
    private void SendRewardGAEvents(RecompensaMision recompensa)
    {
        if (recompensa == null)
        {
            return;
        }

        if (recompensa.escudos > 0)
        {
            GA.API.Design.NewEvent("EscudosGanados:WorldCup", recompensa.escudos);
        }
        if (recompensa.creditos > 0)
        {
            GA.API.Design.NewEvent("DineroGanado:WorldCup", recompensa.creditos);
        }
        if (recompensa.fama > 0)
        {
            GA.API.Design.NewEvent("FamaGanada:WorldCup", recompensa.fama);
        }
        if (recompensa.phabilidad > 0)
        {
            GA.API.Design.NewEvent("PuntosHabilidadGanados:WorldCup", recompensa.phabilidad);
        }
    }

    /// <summary>
    /// The ticket cost is read once and passed on, so the analytics event logs the cost checked
    /// here.
    /// </summary>
    private void GotoMatchPlay()
	{
        if (WorldCup.Instance.CurrentStatus == null || WorldCup.Instance.CurrentStatus.match == null)
        {
            return;
        }

        pnFullScreen.ShowLoading(true);

        int ticket_cost = WorldCup.Instance.CurrentStatus.match.tickets;

        if (DatosJugador.Jugador.recursos.ticketsactual < ticket_cost)
		{
			ColaMensajes.EncolarMensajeRecargaTickets(
				delegate(bool ok, bool video)
				{
					if (ok && video)
					{
						MatchPlayRequest(ticket_cost);
					}
					else
                    {
                        _playMatchRequested = false;
                    }
				});
		}
		else
		{
			MatchPlayRequest(ticket_cost);
		}
	}

    /// <summary>
    /// On success it logs the tickets spent, fades the fader from 0 to 1 over 0.2 seconds and
    /// switches to the play-event state; on failure it hides loading and clears the flag so the
    /// player can tap again.
    /// </summary>
    private void MatchPlayRequest(int ticket_cost)
    {
        WorldCup.Instance.GetPlayerAction(
            delegate (bool ok)
            {
                if (ok)
                {
                    GA.API.Design.NewEvent("TicketsGastados:WorldCup", ticket_cost);
                    pnFullScreen.ShowLoading(false);
                    Fader.Fade(false, 0f, 1f, 0.2f, false);
                    CloseAndGotoState("GUIWorldCupPlayEvent");
                }
                else
                {
                    pnFullScreen.ShowLoading(false);
                    _playMatchRequested = false;
                }
            });
    }

	/// <summary>
	/// On success the localized message is formatted with the chosen team's name. If the lookup or
	/// formatting throws, a warning is logged and the message is shown unformatted. Afterwards the
	/// match and ranking views are refreshed from the current status.
	/// </summary>
	private void ChangeSelection(int teamid)
	{
		pnFullScreen.ShowLoading(true);
		WorldCup.Instance.ChangeSelection(
			teamid,
			delegate (bool ok)
			{
				pnFullScreen.ShowLoading(false);
				if (ok)
				{
					ErrorRedBase m = Config.Localizacion.GetMensaje("worldcup_seleccion_ok");
					try
					{
						WorldCup.TeamRanking t = WorldCup.Instance.CurrentStatus.GetTeamWithId(teamid);
						m.mensaje = string.Format(m.mensaje, t.datosbaseequipo.nombreequipo);
					}
					catch (Exception e)
					{
						PRINOTRADebug.LogWarning("ChangeSelection: Format error " + e.Message);
					}
					ColaMensajes.EncolarMensajeBasicoServer(m);
					WorldCup.WorldCupStatus status = WorldCup.Instance.CurrentStatus;
                    MatchViewController.CurrentStatus = status;
                    RankingViewController.TeamsRanking = status.ranking;
                }
			});
	}
}
