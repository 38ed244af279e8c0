/*
 * Runs one interactive World Cup play as a chain of coroutines: set up both characters, show a
 * pre-play scene and two action buttons on a countdown, score the chosen option, play the outcome
 * scene, then send the result to the server and show the points earned. StateSequencer starts the
 * coroutine whose method name equals `currentState`, so each state method, a button handler or a
 * server callback sets the next state before the running coroutine ends. Update drives the
 * countdown, and a timeout picks an option at random with `_autoFail` set. Character positions are
 * saved in BeginState and restored in EndState.
 */
using UnityEngine;
using System.Collections;
using System;

using System.Collections.Generic;

public class GUIWorldCupPlayEvent : GUIEstadoBase
{
    /// <summary>
    /// The member names are passed as strings to StartCoroutine in StateSequencer, so each must
    /// match a coroutine method name exactly.
    /// </summary>
    private enum State
    {
        InitialSetup,
        ShowAction,
        ShowActionResult,
        ShowContinueScreen,
        Exit
    }

    /// <summary>
    /// Text colour of the result message in ShowActionResult, for a won or a lost action.
    /// </summary>
    public Color ColorVictoria;
    public Color ColorDerrota;

    public AudioClip WooshClip;
    public AudioClip TickTickClip;
    public AudioClip SelectOptionClip;
    public AudioClip ActionWinnerClip;
    public AudioClip ActionLoserClip;

    public AudioSource AmbientAudio;
    public UIAlphaFader Fader = null;

    /// <summary>
    /// Owns the button, message, success and points-overview containers this state drives.
    /// </summary>
    public WorldCupPlayEventViewController ViewController = null;

    public float FadeTime = 0.2f;
    public float AnimationFactor = 1f;
    /// <summary>
    /// Seconds the player has to choose an option; also the base for response time
    /// (`EventResponseTime - _eventSecondsLeft`).
    /// </summary>
    public float EventResponseTime = 5f;
    public float OptionsInterval = 0.2f;
    public float MessageInterval = 0.2f;
    public float ActionMessageDelay = 0.5f;
    public float SuccessMessageDuration = 0.75f;

    private RetosPlayer _scenePlayer = null;
    /// <summary>
    /// Gate for SeleccionarOpcion1/2 and OptionTimeout: true only after the options are on screen
    /// and until one is chosen, so a click and a timeout in the same frame cannot both score.
    /// </summary>
    private bool _unlockButtons = false;
    private bool _lastPlayIsAttack = false;
    private bool _isOptionChosen = false;
    private bool _isActionWinner = false;
    /// <summary>
    /// Set only by OptionTimeout; makes CheckActionWinner return a loss with zero points whatever
    /// the values.
    /// </summary>
    private bool _autoFail = false;
    /// <summary>
    /// Released by ContinuePlaying on success or by OnExit; ShowContinueScreen waits on it.
    /// </summary>
    private bool _continuePlaying = false;
    private bool _requestError = false;
    private bool _isAttackAction = false;
    /// <summary>
    /// Countdown read by Update; it only runs while above zero, so zero means no timer is active.
    /// </summary>
    private float _eventSecondsLeft = 0f;
    /// <summary>
    /// Score after the precision bonus, before the time bonus, as computed in CheckActionWinner.
    /// </summary>
    private int _precisionPoints = 0;
    private int _rivalScore = 0;
    /// <summary>
    /// Score after the time bonus has been added, not the bonus alone.
    /// </summary>
    private int _timeBonusPoints = 0;
    private int _sessionPointsEarned = 0;
    /// <summary>
    /// Scene anchor taken from the match line's 1-based zone; used to place the outcome scene and
    /// to pick the side of the "pasando" scene.
    /// </summary>
    private RetosPlayer.AnclasJugada _initialAnchor;
    /// <summary>
    /// Play definitions keyed by `idjugada`, built once from the config on the first InitialSetup.
    /// </summary>
    private Dictionary<int, Config.Jugada> _actionsDict = null;
    private Config.Jugada _selectedAction = null;
    private Character _playerCharacter = null;
    private Character _opponentCharacter = null;
    /// <summary>
    /// Positions saved in BeginState and restored in EndState, since ResetState moves both
    /// characters away each play.
    /// </summary>
    private Vector3 _savedPlayerPosition;
    private Vector3 _savedOpponentPosition;

    private State currentState;

    private void Awake()
    {
        ViewController.ButtonsContainer.ModificarAlturaTweensPrecision();
        // RetosPlayer is taken from this same GameObject.
        _scenePlayer = GetComponent<RetosPlayer>();
    }

    public override void BeginState()
    {
        base.BeginState();

        // Points are summed over every play until Exit stores the total in the session variables.
        _sessionPointsEarned = 0;

        _savedPlayerPosition = _scenePlayer.Jugador.transform.position;
        _savedOpponentPosition = _scenePlayer.Oponente.transform.position;

        StartCoroutine(StateSequencer());
    }

    public override void EndState()
    {
        base.EndState();

        _scenePlayer.Jugador.transform.position = _savedPlayerPosition;
        _scenePlayer.Oponente.transform.position = _savedOpponentPosition;

        SetEnableCameraScripts(true);
    }

    private IEnumerator StateSequencer()
    {
        currentState = State.InitialSetup;

        while (true)
        {
            // Waits for the named state coroutine to finish, then loops and reads `currentState`
            // again; Exit never finishes, so the loop stops advancing there.
            yield return StartCoroutine(currentState.ToString());
        }
    }

    private IEnumerator InitialSetup()
    {
        // The camera orientation script is off for the whole event and is turned back on in
        // EndState.
        SetEnableCameraScripts(false);

        _scenePlayer.Jugador.gameObject.SetActive(true);
        _scenePlayer.Oponente.gameObject.SetActive(true);

        _playerCharacter = _scenePlayer.Jugador.GetComponentInChildren<Character>();
        _opponentCharacter = _scenePlayer.Oponente.GetComponentInChildren<Character>();

        // Polls every 0.1 s until both characters report ready before outfits are applied.
        while (!_playerCharacter.IsReadyAndTexturesLoaded || !_opponentCharacter.IsReadyAndTexturesLoaded)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // SetupCharacters changes outfits and skins, so the ready flags are polled again before
        // part groups are hidden.
        SetupCharacters();

        while (!_playerCharacter.IsReadyAndTexturesLoaded || !_opponentCharacter.IsReadyAndTexturesLoaded)
        {
            yield return new WaitForSeconds(0.1f);
        }

        _playerCharacter.HideShowPartGroups();
        _opponentCharacter.HideShowPartGroups();
        _playerCharacter.HidePartType("balon", true);
        _opponentCharacter.HidePartType("balon", true);

        // With duplicate `idjugada` values the last entry wins.
        if (_actionsDict == null)
        {
            _actionsDict = new Dictionary<int, Config.Jugada>();

            foreach (Config.Jugada jugada in Config.ConfigActual.config.jugadas)
            {
                _actionsDict[jugada.idjugada] = jugada;
            }
        }

        // Ambient audio replaces the background music only when music is enabled; Exit reverses
        // this under the same check.
        if (MonoSingleton<MusicManager>.Instance.MusicEnabled)
        {
            MonoSingleton<MusicManager>.Instance.StopBackgroundMusic();
            AmbientAudio.enabled = true;
        }

        ViewController.DisableAllContainers();

        currentState = State.ShowAction;
        yield return null;
    }

    private IEnumerator ShowAction()
    {
        // Clears every per-play flag, including `_isOptionChosen`, so the wait loop below blocks
        // until a new choice.
        ResetState();

        // The match can end between plays; the message is queued and the state goes straight to
        // Exit.
        if (MonoSingleton<WorldCup>.Instance.CurrentStatus.status != WorldCup.StatusType.InGame)
        {
            ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("worldcup_partido_terminado"));
            currentState = State.Exit;
            yield break;
        }

        Retos.LineaPartido matchLine = MonoSingleton<WorldCup>.Instance.CurrentActionStatus.actionmatch;
        RetosPlayer.AnclasJugada anchor = RetosPlayer.AnclasJugada.CENTRO;
        _initialAnchor = RetosPlayer.AnclasJugada.CENTRO;

        UIContenedorBotonesReto buttons = ViewController.ButtonsContainer;
        UIMensajesExitoReto success = ViewController.SucessContainer;
        UIContenedorMensajesReto messages = ViewController.MessagesContainer;

        messages.gameObject.SetActive(true);
        buttons.gameObject.SetActive(true);

        String nombrescena = string.Empty;

        _unlockButtons = false;

        // A null `accion` counts as 0, which is treated as attack.
        _isAttackAction = matchLine.accion.GetValueOrDefault() == 0;

        // A negative `tiempoprecision` keeps the precision marker's current duration.
        if (matchLine.tiempoprecision >= 0f)
        {
            buttons.MarcadorPrecision.duration = matchLine.tiempoprecision;
        }

        // Both option labels are cleared and the timer hidden so the buttons animate in empty and
        // are filled later.
        buttons.Activar();
        buttons.OcultarIconosAccion();
        buttons.MostrarOpcion1(string.Empty);
        buttons.MostrarOpcion2(string.Empty);
        buttons.MostrarMarcadorTiempo(false);
        buttons.LimpiarRadiales();

        // Fade out 

        yield return new WaitForSeconds(Fader.FadeFromCurrent(true, 1f, 0.3f));

        // The match line may name its pre-play scene; empty means a random one is used.
        nombrescena = matchLine.prejugada;

        // Cargamos la animación de prejugada

        _lastPlayIsAttack = matchLine.accion.GetValueOrDefault() == 0;

        if (string.IsNullOrEmpty(nombrescena))
        {
            // Integer Random.Range excludes the upper bound, so the scene index is 4 to 9.
            int anim_index = UnityEngine.Random.Range(4, 10);
            anchor = RetosPlayer.AnclasJugada.CENTRO;
            _scenePlayer.LoadEscena("prejugada", anim_index.ToString(), anchor, !_lastPlayIsAttack, false, AnimationFactor);
        }
        else
        {
            var scinfo = _scenePlayer.GetEscenaReto(nombrescena.ToLower());
            anchor = RetosPlayer.AnclasJugada.CENTRO;
            _scenePlayer.LoadEscena(scinfo.categoria, scinfo.escena, anchor, !_lastPlayIsAttack, false, AnimationFactor);
        }

        success.OcultarExito(false);

        // Fade in 
        yield return new WaitForSeconds(Fader.FadeFromCurrent(true, 0, 0.2f));

        // `zona` is 1-based: zone 1 becomes enum value 0.
        _initialAnchor = (RetosPlayer.AnclasJugada)(matchLine.zona - 1);

        // Mostramos el mensaje interno y esperamos que se complete
        yield return new WaitForSeconds(messages.MostrarMensaje(matchLine.textofijo.ToUpper(), true));

        // Esperamos unos segundos

        yield return new WaitForSeconds(MessageInterval);

        // Ocultar el mensaje interno y esperar que se complete ...
        yield return new WaitForSeconds(messages.OcultarMensaje());

        // Sonido de movimiento de botones y sacar los botones (animar)

        NGUITools.PlaySound(WooshClip, 0.5f);

        buttons.Animar(true);

        // Esperamos unos segundos
        yield return new WaitForSeconds(OptionsInterval / 2f);

        // Mostrar bot??n obligatorio ?? optativo y esperar unos segundos

        ShowRightActionOptions(matchLine, _actionsDict);
        ShowLeftActionOptions(matchLine, _actionsDict);

        yield return new WaitForSeconds(OptionsInterval);
        
        // Mostrar marcador de tiempo y activar interfaz de seleccion de jugada

        buttons.MostrarMarcadorTiempo(true);

        // Buttons unlock and the countdown starts only after the options are shown, so no choice
        // or timeout can happen during the intro.
        _unlockButtons = true;
        _eventSecondsLeft = EventResponseTime;

        buttons.ActualizarTemporizadorEvento(false, _eventSecondsLeft, EventResponseTime, null);

        // Cuando se pulse el boton o pasen x segundos continuar al siguiente estado
        while (!_isOptionChosen)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(FadeOut());
    }

    private IEnumerator ShowActionResult()
    {
        // Lets the selection feedback (punch scale, flash) start before the screen fades.
        yield return null;
        // Desactivamos la interfaz de seleccion de jugada

        yield return new WaitForSeconds(FadeOut());

        // Cargamos la animación de la jugada determinada en base al estado 
        // anterior y la mostramos

        if (_selectedAction == null)
        {
            Debug.LogWarning("No encontré jugada, usando la 1 por defecto");
            _selectedAction = _actionsDict[1];
        }

        RetosPlayer.AnclasJugada ancla = RetosPlayer.AnclasJugada.CENTRO;
        String nombrescena = _selectedAction.escena;
        // `esc` is null only when the scene name is empty, and that case takes the first branch,
        // so the later branches can read `esc`.
        RetosPlayer.EscenaReto esc = string.IsNullOrEmpty(nombrescena) ? null : _scenePlayer.GetEscenaReto(nombrescena.ToLower());

        if (string.IsNullOrEmpty(nombrescena))
        {
            _scenePlayer.LoadEscenaRandom("jugada", ancla);
        }
        else if (_isActionWinner)
        {
            String escenajugada = esc.escena;

            if (escenajugada == "pasando")
            {
                switch (_initialAnchor)
                {
                    case RetosPlayer.AnclasJugada.LOCAL_IZQUIERDA:
                    case RetosPlayer.AnclasJugada.IZQUIERDA:
                    case RetosPlayer.AnclasJugada.VISIT_IZQUIERDA:
                        escenajugada = "pasando_inv";
                        break;
                    case RetosPlayer.AnclasJugada.LOCAL_DERECHA:
                    case RetosPlayer.AnclasJugada.DERECHA:
                    case RetosPlayer.AnclasJugada.VISIT_DERECHA:
                        escenajugada = "pasando";
                        break;
                    default:
                        escenajugada = (UnityEngine.Random.Range(0, 2) > 0) ? "pasando" : "pasando_inv";
                        break;
                }
            }

            esc.escena = escenajugada;

            _scenePlayer.LoadEscena(esc.categoria, esc.escena, _initialAnchor, false, !_isAttackAction, AnimationFactor);
        }
        else if (_scenePlayer.ExisteEscena("fallo", "mal" + esc.escena))
        {
            _scenePlayer.LoadEscena("fallo", "mal" + esc.escena, _initialAnchor, false, !_isAttackAction, AnimationFactor);
        }
        else
        {
            // With no failure scene, a random one of the three is loaded with the flags swapped
            // relative to the win branch.
            string[] listaideal = { "corte", "disparo", "entrada" };
            esc.escena = RandomString(listaideal);
            _scenePlayer.LoadEscena(esc.categoria, esc.escena, _initialAnchor, true, _isAttackAction, AnimationFactor);
        }
        
        // Hacemos fadein para iniciar la jugada

        FadeIn();

        // Esperamos unos segundos hasta que demos el mensaje
        yield return new WaitForSeconds(ActionMessageDelay);

        // Obtenemos el mensaje correcto dependiendo si ganó o perdió la acción
        // y la mostramos
        String mensaje = string.Empty;

        if (_isActionWinner)
        {
            mensaje = Config.ConfigActual.config.GetJugadaPositiva();
        }
        else
        {
            mensaje = Config.ConfigActual.config.GetJugadaNegativa();
        }

        // Esperamos a que hayamos limpiado la interfaz de botones y opciones
        yield return new WaitForSeconds(CleanButtonsInterface());

        if (_isActionWinner)
        {
            NGUITools.PlaySound(ActionWinnerClip, 0.5f);
        }
        else
        {
            NGUITools.PlaySound(ActionLoserClip, 0.5f);
        }

        // Mostramos el mensaje y esperamos un tiempo definido
        UIMensajesExitoReto success = ViewController.SucessContainer;
        success.MostrarExito(mensaje.ToUpper(), (_isActionWinner) ? ColorVictoria : ColorDerrota);

        yield return new WaitForSeconds(SuccessMessageDuration);
        // Waits for the hide animation, then calls the non-animated hide to leave the message
        // fully cleared.
        yield return new WaitForSeconds(success.OcultarExito(true));
        success.OcultarExito(false);

        // The continue screen sends the result computed here.
        currentState = State.ShowContinueScreen;
    }

    private IEnumerator ShowContinueScreen()
    {
        // Aquí debemos hacer un fade rápido para saltar a los puntos ganados en la jugada

        yield return new WaitForSeconds(Fader.FadeFromCurrent(true, 0.5f, 0.5f));

        // Realizamos la solicitud de informaciÃ³n de partido
        yield return StartCoroutine(DoRequest());

        if (_requestError)
        {
            currentState = State.Exit;
            yield break;
        }

        if (MonoSingleton<WorldCup>.Instance.CurrentStatus.status != WorldCup.StatusType.InGame)
        {
            ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("worldcup_partido_terminado"));
            currentState = State.Exit;
            yield break;
        }

        WorldCup.MatchAppearance lastAppearance = MonoSingleton<WorldCup>.Instance.LastMatchAppearance;
        WorldCup.Match mcurrentmatch = MonoSingleton<WorldCup>.Instance.CurrentStatus.match;

        // A missing appearance is replaced by a new default object so the fields below can be
        // read.
        if (lastAppearance == null)
        {
            lastAppearance = new WorldCup.MatchAppearance();
        }

        _sessionPointsEarned += lastAppearance.pointsearned;

        // Waits for the overview's show animation, which gets the match ticket cost and the
        // win/lose appearances and points.
        yield return new WaitForSeconds(ViewController.ShowPointsOverview(mcurrentmatch.tickets, lastAppearance.appearancewin, lastAppearance.appearancelose, lastAppearance.pointswin, lastAppearance.pointslose));

        // Also waits while a full-screen message is showing, such as the ticket recharge prompt
        // from OnContinuePlaying.
        while (!_continuePlaying || pnFullScreen.IsMostrandoMensaje())
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(ViewController.HidePointsOverView());

        // The next state was already set by ContinuePlaying (ShowAction) or OnExit (Exit) before
        // `_continuePlaying` turned true.
        ViewController.PointsOverviewContainer.Container.SetActive(false);
    }

    private IEnumerator DoRequest()
    {
        bool requestFinished = false;
        // Callback-based request turned into a coroutine wait: the callback sets `requestFinished`
        // and the loop below polls it every frame.
        MonoSingleton<WorldCup>.Instance.SetPlayerAction(_isActionWinner, delegate (bool ok)
        {
            if (ok)
            {
                // Analytics events are sent only on success; the team points event also needs a
                // status, an appearance and base team data.
                GA.API.Design.NewEvent("ParticipacionWorldCup:" + ((_isActionWinner) ? "Gana" : "Pierde"));

                WorldCup.WorldCupStatus status = MonoSingleton<WorldCup>.Instance.CurrentStatus;
                WorldCup.MatchAppearance appearance = MonoSingleton<WorldCup>.Instance.LastMatchAppearance;

                if ((status != null) && (appearance != null))
                {
                    WorldCup.TeamRanking ranking = status.GetTeamWithId(status.teamid);

                    if ((ranking != null) && (ranking.datosbaseequipo != null))
                    {
                        GA.API.Design.NewEvent("PuntosSeleccionWorldCup:" + ranking.datosbaseequipo.nombreequipo, appearance.pointsearned);
                    }
                }
            }

            // `_requestError` is set in the same callback as the finish flag, so it is valid when
            // the waiting loop ends.
            requestFinished = true;
            _requestError = !ok;
        });

        while (!requestFinished)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator Exit()
    {
        // The screen is faded before the scene is cleared and the characters hidden.
        yield return new WaitForSeconds(FadeOut());

        if (MonoSingleton<MusicManager>.Instance.MusicEnabled)
        {
            MonoSingleton<MusicManager>.Instance.StartBackGroundMusic();
            AmbientAudio.enabled = false;
        }

        _scenePlayer.LimpiarEscenaActual();
        _scenePlayer.Jugador.gameObject.SetActive(false);
        _scenePlayer.Oponente.gameObject.SetActive(false);

        // We got to the end of the line so we exit to the match flow
        StateManager.Instance.currentState = "GUIWorldCupMatch";

        MonoSingleton<SessionVariables>.Instance.Set("WorldCupSessionPointsEarned", _sessionPointsEarned);

        while (true)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    private void ResetState()
    {
        _unlockButtons = false;
        _lastPlayIsAttack = false;
        _isOptionChosen = false;
        _isActionWinner = false;
        _autoFail = false;
        _continuePlaying = false;
        _eventSecondsLeft = 0f;
        _precisionPoints = 0;
        _rivalScore = 0;
        _timeBonusPoints = 0;
        _requestError = false;

        // Move for initial purposes
        _scenePlayer.Jugador.transform.position = Vector3.one * 1000f;
        _scenePlayer.Oponente.transform.position = Vector3.one * 1000f;
    }

    /// <summary>
    /// Checks, with a warning for each, that the status, both team rankings and their base data
    /// exist; any gap leaves the outfits unchanged and returns.
    /// </summary>
    private void SetupCharacters()
    {
        // Obtain data for teams

        WorldCup.WorldCupStatus status = MonoSingleton<WorldCup>.Instance.CurrentStatus;

        if (status == null)
        {
            PRINOTRADebug.LogWarning("GUIWorldCupPlayEvent: Null WorldCup status !");
            return;
        }

        int otherTeamId = status.GetOtherTeamId();

        WorldCup.TeamRanking rankingMyTeam = status.GetTeamWithId(status.teamid);
        WorldCup.TeamRanking rankingOtherTeam = status.GetTeamWithId(otherTeamId);

        if (rankingMyTeam == null)
        {
            PRINOTRADebug.LogWarning("GUIWorldCupPlayEvent: Null team data for my team " + status.teamid);
            return;
        }

        if (rankingOtherTeam == null)
        {
            PRINOTRADebug.LogWarning("GUIWorldCupPlayEvent: Null team data for other team " + otherTeamId);
            return;
        }

        if (rankingMyTeam.datosbaseequipo == null)
        {
            PRINOTRADebug.LogWarning("GUIWorldCupPlayEvent: Null team base data for team " + status.teamid);
            return;
        }

        if (rankingOtherTeam.datosbaseequipo == null)
        {
            PRINOTRADebug.LogWarning("GUIWorldCupPlayEvent: Null team base for other team " + otherTeamId);
            return;
        }

        SetupEquipments(rankingMyTeam, rankingOtherTeam);
    }

    /// <summary>
    /// Applies each team's official kit, then the rival's skin, then asks for each team's low image
    /// and sets it as texture overrides when it arrives.
    /// </summary>
    private void SetupEquipments(WorldCup.TeamRanking myTeamData, WorldCup.TeamRanking otherTeamData)
    {
        // Obtain equipment for teams
        
        _playerCharacter.ShowFromEquipoInMatch(myTeamData.datosbaseequipo.equipacionoficial);
        _opponentCharacter.ShowFromEquipoInMatch(otherTeamData.datosbaseequipo.equipacionoficial);

        var pastatus = MonoSingleton<WorldCup>.Instance.CurrentActionStatus;

        if ((pastatus != null) && (pastatus.rival != null) && (pastatus.rival.physical != null))
        {
            var pj = pastatus.rival.physical;
            // The server's physical values are 1-based; the skin options take them minus one.
            _opponentCharacter.SetSkinOptions(pj.cabeza - 1, pj.pelo - 1, pj.piel - 1, pj.colorpelo - 1, pj.barba - 1, pj.colorpelo - 1);
        }
        else
        {
            Debug.LogWarning("GUIWorldCupPlayEvent: Physical for rival not found using Random");
            _opponentCharacter.ShowRandomSkin();
        }

        // The answer arrives later in the callback; the scene player field is read again there
        // before overrides are set.
        ImageManager.Instance.RequestImage(Config.CDN, myTeamData.datosbaseequipo.imagenlow.ruta, myTeamData.datosbaseequipo.imagenlow.version, true, true, false, new ImageManager.ImageRequestCallback((status, tex) =>
        {
            if (tex != null)
            {
                RetosPlayer rpTmp = this._scenePlayer;
                if (rpTmp != null)
                {
                    rpTmp.SetTextureOverride("low", tex);
                    rpTmp.SetTextureOverride("ultralow", tex);
                    // Own team keys have no suffix; the rival's image below sets the keys ending
                    // in "2".
                    rpTmp.SetTextureOverride("persolow_prepenalty", tex);
                }
            }
            else
            {
                Debug.LogWarning("ObtenerTexturasEquipoPropio : No encuentro la textura para low propio");
            }
        }));

        ImageManager.Instance.RequestImage(Config.CDN, otherTeamData.datosbaseequipo.imagenlow.ruta, otherTeamData.datosbaseequipo.imagenlow.version, true, true, false, new ImageManager.ImageRequestCallback((status, tex) =>
        {
            if (tex != null)
            {
                RetosPlayer rpTmp = this._scenePlayer;
                if (rpTmp != null)
                {
                    rpTmp.SetTextureOverride("low2", tex);
                    rpTmp.SetTextureOverride("ultralow2", tex);
                }
            }
            else
            {
                Debug.LogWarning("ObtenerTexturasEquipoPropio : No encuentro la textura para low propio");
            }
        }));
    }

    /// <summary>
    /// Clears both labels, the timer and the radials, then animates the buttons out and returns the
    /// seconds that animation takes, for a WaitForSeconds.
    /// </summary>
    private float CleanButtonsInterface()
    {
        UIContenedorBotonesReto buttons = ViewController.ButtonsContainer;
        buttons.MostrarOpcion1(string.Empty);
        buttons.MostrarOpcion2(string.Empty);
        buttons.MostrarMarcadorTiempo(false);
        buttons.LimpiarRadiales();

        return buttons.Animar(false);
    }

    /// <summary>
    /// Picks an element with integer Random.Range (upper bound excluded); a null array logs a
    /// warning and returns an empty string.
    /// </summary>
    String RandomString(String[] list)
    {
        if (list != null)
        {
            int indice = UnityEngine.Random.Range(0, list.Length);
            return list[indice];
        }

        PRINOTRADebug.LogWarning("RandomString: null array");
        return string.Empty;
    }

    private void SetEnableCameraScripts(bool enable)
    {
        // Activamos los controles de la camara (orientacion)
        CamaraAnclable camanc = _scenePlayer.Camara.GetComponent<CamaraAnclable>();

        if (camanc != null)
        {
            camanc.enabled = enable;
        }
    }

    /// <summary>
    /// Both helpers return the fade duration so callers can wait on it; FadeIn targets 0 and
    /// FadeOut targets 1.
    /// </summary>
    private float FadeIn()
    {
        return Fader.FadeFromCurrent(true, 0f, 0.3f, true);
    }

    private float FadeOut()
    {
        return Fader.FadeFromCurrent(true, 1f, 0.3f);
    }

    /// <summary>
    /// Fills the second (left) button with the name and image of `idjugada2`.
    /// </summary>
    private void ShowLeftActionOptions(Retos.LineaPartido linea, Dictionary<int, Config.Jugada> jugadas)
    {
        int nombreid = linea.acciones.idjugada2.idjugada;
        Config.Jugada jug = jugadas[nombreid];
        ViewController.ButtonsContainer.MostrarJugadaBoton2(linea.acciones.idjugada2.nombre, jug, jug.imagen);
    }

    private void ShowRightActionOptions(Retos.LineaPartido linea, Dictionary<int, Config.Jugada> jugadas)
    {
        int nombreid = linea.acciones.idjugada1.idjugada;
        Config.Jugada jug = jugadas[nombreid];
        ViewController.ButtonsContainer.MostrarJugadaBoton1(linea.acciones.idjugada1.nombre, jug, jug.imagen);
    }
    
    /// <summary>
    /// Counts down the response timer and ticks each time the whole-second part drops: 3.02 minus
    /// 0.03 gives 2.99, floor 3 becomes 2, so a tick plays.
    /// </summary>
    public override void Update()
    {
        base.Update();

        if (_eventSecondsLeft > 0f)
        {
            int oldSeconds = Mathf.FloorToInt(_eventSecondsLeft);

            _eventSecondsLeft -= Time.deltaTime;

            int newSeconds = Mathf.FloorToInt(_eventSecondsLeft);
            bool playTick = false;

            if (oldSeconds > newSeconds)
            {
                playTick = true;
            }

            ViewController.ButtonsContainer.ActualizarTemporizadorEvento(playTick, _eventSecondsLeft, EventResponseTime, TickTickClip);

            // The value is clamped to 0 so the countdown stops on the next frame, then a timeout
            // choice is forced.
            if (_eventSecondsLeft <= 0)
            {
                _eventSecondsLeft = 0f;
                OptionTimeout();
            }
        }
    }

    private void OptionTimeout()
    {
        // If a choice was already made the gate is closed and nothing happens.
        if (_unlockButtons)
        {
            _autoFail = true;

            // Which button is pressed on timeout does not change the outcome, since `_autoFail`
            // makes CheckActionWinner report a loss.
            if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
            {
                SeleccionarOpcion1();
            }
            else
            {
                SeleccionarOpcion2();
            }
        }
    }

    private void SeleccionarOpcion1()
    {
        if (_unlockButtons)
        {
            Retos.LineaPartido matchline = MonoSingleton<WorldCup>.Instance.CurrentActionStatus.actionmatch;

            if (matchline != null)
            {
                _unlockButtons = false;
                UIContenedorBotonesReto buttons = ViewController.ButtonsContainer;
                buttons.MarcadorPrecision.enabled = false;

                buttons.MostrarOpcion2(string.Empty);
                buttons.ActualizarRadialDerecho(null, true);
                buttons.OcultarIconoAccion2();

                // Response time is taken before SelectOption zeroes the countdown: with 5 s
                // allowed and 3.4 s left it is 1.6 s; on timeout it equals EventResponseTime.
                SelectOption(matchline, 0, EventResponseTime - _eventSecondsLeft);

                buttons.ActivarDestelloIzq(null);
                // SelectOption has already filled the scores shown here.
                buttons.MostrarResultadoJugada1(_selectedAction, _precisionPoints, _timeBonusPoints, _rivalScore, 0);
                buttons.PulsarTemporizadorEvento();

                // Picked up by StateSequencer once ShowAction's wait loop and fade finish.
                currentState = State.ShowActionResult;

                NGUITools.PlaySound(SelectOptionClip);
                iTween.PunchScale(buttons.BotonOpcion1.gameObject, new Vector3(0.5f, 0.5f, 0f), 1f);
            }
        }
    }

    private void SeleccionarOpcion2()
    {
        if (_unlockButtons)
        {
            Retos.LineaPartido matchline = MonoSingleton<WorldCup>.Instance.CurrentActionStatus.actionmatch;

            if (matchline != null)
            {
                _unlockButtons = false;
                UIContenedorBotonesReto buttons = ViewController.ButtonsContainer;
                buttons.MarcadorPrecision.enabled = false;

                buttons.MostrarOpcion1(string.Empty);
                buttons.ActualizarRadialIzquierdo(null, true);
                buttons.OcultarIconoAccion1();

                // Mirrors SeleccionarOpcion1 for the second option: option index 1, left radial
                // and icon 1 cleared.
                SelectOption(matchline, 1, EventResponseTime - _eventSecondsLeft);

                buttons.ActivarDestelloDer(null);
                buttons.MostrarResultadoJugada2(_selectedAction, _precisionPoints, _timeBonusPoints, _rivalScore, 0);
                buttons.PulsarTemporizadorEvento();

                currentState = State.ShowActionResult;

                NGUITools.PlaySound(SelectOptionClip);
                iTween.PunchScale(buttons.BotonOpcion2.gameObject, new Vector3(0.5f, 0.5f, 0f), 1f);
            }
        }
    }

    /// <summary>
    /// Marks the choice made, stops the timer, stores the chosen play and sets `_isActionWinner`
    /// from CheckActionWinner.
    /// </summary>
    private void SelectOption(Retos.LineaPartido matchLine, int option, float responseTime)
    {
        _isOptionChosen = true;
        _eventSecondsLeft = 0f;
        _isActionWinner = false;

        int dif;

        float precision = ViewController.ButtonsContainer.GetPrecision();
        // The precision bonus is read here, but CheckActionWinner replaces it with 1 for action
        // lines.
        float bonusprec = Config.ConfigActual.config.GetBonusPrecision(Mathf.FloorToInt(precision));

        if (option == 0)
        {
            _selectedAction = _actionsDict[matchLine.acciones.idjugada1.idjugada];
        }
        else
        {
            _selectedAction = _actionsDict[matchLine.acciones.idjugada2.idjugada];
        }

        bool bGano = CheckActionWinner(matchLine, option, responseTime, bonusprec, out dif, _autoFail);

        _isActionWinner = bGano;
    }

    /// <summary>
    /// For an action line, the player's value for the chosen option gets a percentage time bonus
    /// and wins when it is at least the rival's value for that option. Example: jugador11 40,
    /// jugador21 35, option 0, 20% time bonus: 40 + 8 = 48, difference 13, a win. Other line types
    /// log an error and lose.
    /// </summary>
    private bool CheckActionWinner(Retos.LineaPartido matchLine, int id_opcion, float tiempo_respuesta,
        float bonus_precision, out int diferencia, bool autofail)
    {
        diferencia = 0;

        if (matchLine.tipo == Retos.TipoLinea.ACCION)
        {
            // Precision has no effect on the score: the multiplier is forced to 1.
            bonus_precision = 1f;

            int linea_val1_op1, linea_val2_op1, linea_val1_op2, linea_val2_op2;

            int valor_op1 = 0, valor_op2 = 0;

            linea_val1_op1 = Mathf.RoundToInt(matchLine.acciones.jugador11);
            linea_val2_op1 = Mathf.RoundToInt(matchLine.acciones.jugador21);

            linea_val1_op2 = Mathf.RoundToInt(matchLine.acciones.jugador12);
            linea_val2_op2 = Mathf.RoundToInt(matchLine.acciones.jugador22);

            if (id_opcion == 0)
            {
                valor_op1 = linea_val1_op1;
                valor_op2 = linea_val2_op1;
            }
            else
            {
                valor_op1 = linea_val1_op2;
                valor_op2 = linea_val2_op2;

            }

            valor_op1 = Mathf.RoundToInt(valor_op1 * bonus_precision);
            valor_op1 = Mathf.RoundToInt(valor_op1 * bonus_precision);

            _precisionPoints = valor_op1;

            if (Config.ConfigActual == null)
            {
                PRINOTRADebug.LogError("No pude obtener la configuracion actual !");
                return false;
            }

            float multiplicador_tiempo = Config.ConfigActual.config.GetBonusTiempo(tiempo_respuesta);
            // The time bonus is a percentage of the value, rounded to the nearest integer.
            valor_op1 += Mathf.RoundToInt((multiplicador_tiempo / 100f) * valor_op1);

            _timeBonusPoints = valor_op1;

            diferencia = valor_op1 - valor_op2;
            _rivalScore = valor_op2;

            // The scores are computed first so `_rivalScore` is still set for the result display,
            // then the player's points are zeroed.
            if (autofail)
            {
                Debug.Log("Autofail is true !");

                _timeBonusPoints = 0;
                _precisionPoints = 0;
                return false;
            }

            // PAra poder decidir si gano o no necesitamos poder conseguir el puntaje actual
            return (diferencia >= 0);
        }
        else
        {
            PRINOTRADebug.LogError("ComprobarGanadorAccion: La linea no es de tipo accion " + matchLine.tipo);
            return false;
        }
    }
    
    /// <summary>
    /// Does nothing while player requests are still resolving. With fewer tickets than the match
    /// costs it queues a recharge prompt and continues only if it is accepted and a video was
    /// watched.
    /// </summary>
    private void OnContinuePlaying()
    {
        if (!DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            if (DatosJugador.Jugador.recursos.ticketsactual < MonoSingleton<WorldCup>.Instance.CurrentStatus.match.tickets)
            {
                ColaMensajes.EncolarMensajeRecargaTickets((acept, videoVisto) =>
                {
                    if (acept)
                    {
                        if (videoVisto)
                        {
                            ContinuePlaying();
                        }
                    }
                });
            }
            else
            {
                ContinuePlaying();
            }
        }
    }

    /// <summary>
    /// A failed request only hides the loading panel; the continue screen keeps waiting.
    /// </summary>
    private void ContinuePlaying()
    {
        pnFullScreen.ShowLoading(true);
        MonoSingleton<WorldCup>.Instance.GetPlayerAction(delegate (bool ok)
        {
            pnFullScreen.ShowLoading(false);

            if (ok)
            {
                // The state is set before the flag, so when ShowContinueScreen's wait ends the
                // sequencer starts a new play.
                currentState = State.ShowAction;

                _continuePlaying = true;
            }
        });
    }

    /// <summary>
    /// Releases the continue-screen wait and sends the sequencer to Exit.
    /// </summary>
    private void OnExit()
    {
        _continuePlaying = true;
        currentState = State.Exit;
    }
}
