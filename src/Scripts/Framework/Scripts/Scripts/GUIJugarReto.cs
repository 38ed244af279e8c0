using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using JsonFx.Json;

using UnityEngine.Advertisements;

/// <summary>
/// Drives one reto match. It plays each LineaPartido of Retos.PartidoJugado in order, handles the
/// player's choices, penalties, free kicks, corners, the final balón a la olla and the shootout,
/// then sends the result. Event coroutines are started and stopped by name, and nested routines are
/// pumped inside them, so stopping an outer one also stops what it is running.
/// </summary>
[RequireComponent(typeof(SceneSequencer))]
public class GUIJugarReto : GUIEstadoBase
{
    public GameObject PrefabGOAL;
    public Transform PersoJugador, PersoOponente;
    public Camera Camara;
    public UIAlphaFader BlackFaderBack, WhiteFaderFront;
    public GameObject ContenedorSuperior, ContenedorExito, ContenedorGol, ContenedorReloj;
    public UIAlphaFader BrilloGolJugador, BrilloGolOponente;
    public GameObject EscudoJugador, EscudoOponente;
    public GameObject VentanaCompra;

    // Control de penaltis
    public GameObject ContenedorPenaltis;
    public GameObject PrefabFlechaCorner;
    public GameObject PrefabFlechaSombra;
    public Gradient GradienteColorFlecha;

    public ContenedorPenalti PenaltisJugador;
    public ContenedorPenalti PenaltisOponente;

    //Control de Tutorial
    public UIRoot PanelTutorial;
    public UILabel TextoTutorial;
    public UIAssetBundleTexture TexturaTutorial;
    public GameObject BotonTutorial;
    public GameObject SpinnerTutorial;

    public UILabel TemporizadorPartido;
    public UILabel LabelGolesJugador;
    public UILabel LabelGolesOponente;
    public UIBalonALaOlla UIBalonOlla;
    public UIContenedorBotonesReto UIBotones;
    public UIContenedorMensajesReto UIMensajes;
    public UIMensajesExitoReto UIExito;
    public Color ColorVictoria, ColorDerrota, ColorEmpate, ColorLabelPulsado, ColorLabelNoPulsado;
    public AudioClip SonidoAplausos, SonidoFallo, SonidoGol, SonidoGolCasi, SonidoGolOponente,
        SonidoPitoInicial, SonidoPitoFalta, SonidoPitoFinal, SonidoTicTac, SonidoWoosh, SonidoBotonJugar;
    public AudioClip[] SonidosRandom;

    // Valor para el cálculo de los segundos que pueden pasar entre jugada y jugada
    public float TiempoDuracionGol = 2.5f, SegundosEscena = 3.5f, SegundosEscenaInicial = 5.0f, RetardoInicialInterfaz = 2.0f, RetardoFinalInterfaz = 2.0f,
                RetardoMensajeJugada = 2.5f, RetardoMensajeFinal = 2.0f, DuracionMensajeExito = 1.0f, IntervaloJugadas = 0.2f, IntervaloNarracion = 0.2f,
                TiempoFadeInicial = 0.5f,
                RandomSonidoMax = 10.0f, RandomSonidoMin = 20.0f,
                TiempoRespuestaEvento = 5.0f, // Tiempo que se tarda en resolver un evento
                ProbabilidadGolBase = 25.0f,
                ProbabilidadGolRivalBase = 25.0f,
                TiempoMensajeFijo = 5.0f, TiempoMensajeInicial = 3.0f,
                FlashGolAtaque = 0.1f, FlashGolDecay = 0.25f, FlashGolSostenido = 0.2f,
                RetardoGolMarcador = 1f,
                TiempoFadeBrillo = 0.25f,
                TimeoutTutorial = 3f;

    // Factor de velocidad global para animaciones
    public float FactorAnimacionGlobal = 1.33f;
    
    // Estado de los penaltis escogidos
    private enum EstadoPenalti { INVALIDO, LISTO, IZQUIERDA, DERECHA };
    private enum EstadoFalta { INVALIDO, LISTO, FUERZA_SELECCIONADA, PRECISION_SELECCIONADA };
    private bool _partidoFinalizado, _autoFail, _seMostroTienda;
    private int _puntuacionPrecision, _puntuacionBonusTiempo, _puntuacionRival;
    private RetosPlayer.AnclasJugada _anclaPrejugada;

    private Retos.StatusGetPartido _partido;
    private float _segundosEvento;
    private int _accionesTotales, _accionesRestantes, _totalEventos, _eventosGanados, _eventosPerdidos,
                  _golesAFavor, _golesEnContra,
                  _penaltisAFavor, _penaltisLanzadosFavor, _penaltisEnContra, _penaltisLanzadosContra;
    private float _respuestaAcumulada, _puntosAcumulados;

    private bool _eventosProcesados, _opcionEscogida, _ultimoGanado, _ultimoGol, _golPropio, _cuentaMinutos, _desbloquearBotones;
    private int _numeroEvento;
    private EstadoPenalti _estadoPenalti;
    private EstadoFalta _estadoFalta;
    private float _precisionPenalti;
    private bool _jugadorLanzoPenalti, _tutorialSkip;
    private float _porcentajeGolJugador, _porcentajeGolOponente;
    private float _tiempoReloj;
    private string item_key = "abandon_in_app_purchase";
    private bool _balonALaOllaSeleccionado, _compraActiva;
    private Character _characterJugador, _characterOponente;
    private Character.SkinOptions _playerSkin, _opponentSkin;
    private Dictionary<int, Config.Jugada> _jugadas;
    private Config.Jugada _ultimaJugada;
    private bool _ultimaAtaque;
    private RetosPlayer _retosPlayer;
    private SceneSequencer _sceneSequencer;
    private Retos.LineaPartido _lineaPartidoActual;

    private bool _fadePopup;
    private int _minutoActual;
    private int _minutoAnterior;
    private ControlEstadio _controlEstadio;
    private bool _IronSourceConfigured = false;
    private long _videoTimestamp;
    private bool _videoshown = false;


    #region START Y UPDATE
    // Use this for initialization
    public override void Start()
    {
        base.Start();
        _numeroEvento = 0;
        _eventosProcesados = false;
        _eventosGanados = 0;
        _eventosPerdidos = 0;
        _golesAFavor = 0;
        _golesEnContra = 0;
        _ultimoGanado = false;
        _accionesRestantes = 0;
        _respuestaAcumulada = 0;
        _puntosAcumulados = 0;
        _porcentajeGolJugador = 0;
        _porcentajeGolOponente = 0;
        _tiempoReloj = 0;
        // The match clock's first count starts from minute 1.
        _minutoAnterior = 1;
        // Started by name and never stopped here. It keeps running for as long as this component's
        // coroutines run.
        StartCoroutine("RutinaSonidosAleatorios");
    }


    void SeleccionaOpcionRandomOrNext()
    {
        Retos.LineaPartido linea = GetLineaActual();
        if (linea != null)
        {
            if (linea.EsJugable && !_opcionEscogida)
            {
                Debug.Log("Seleccionando Random");

                // On timeout an option is picked at random. _autoFail makes ComprobarGanadorAccion
                // count it as lost whichever side comes up.
                if (UnityEngine.Random.Range(0, 2) != 0)
                {
                    _autoFail = true;
                    SeleccionarOpcion1();
                }
                else
                {
                    _autoFail = true;
                    SeleccionarOpcion2();
                }
            }
            else if (_estadoPenalti != EstadoPenalti.LISTO)
            {
                // Non-playable lines just advance. While a penalty is ready, the penalty routine
                // handles its own timeout instead.
                SiguienteEvento();
            }
        }
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();

        // For the first frames, wait until the match data exists, then count the playable lines
        // and start event 0.
        if (!_eventosProcesados)
        {
            if (Retos.PartidoJugado != null)
            {
                _partido = Retos.PartidoJugado;
                // With precision 0 the precision marker tweens are changed for the whole match.
                // Penalty and action routines restore them and re-apply the change afterwards.
                if (_partido.precision == 0)
                    UIBotones.ModificarAlturaTweensPrecision();

                _totalEventos = _partido.partido.Length;
                foreach (Retos.LineaPartido linea in _partido.partido)
                {
                    if (linea.EsJugable)
                    {
                        _accionesRestantes++;
                    }
                }
                _accionesTotales = _accionesRestantes;
                _eventosProcesados = true;
                _numeroEvento = 0;
                ReproducirEventoActual();
            }
        }
        else if (_estadoPenalti == EstadoPenalti.LISTO
            || (_lineaPartidoActual != null && _lineaPartidoActual.EsJugable))
        {
            if (!_opcionEscogida)
            {
                if (_segundosEvento > 0f)
                {
                    // Comparing the floor before and after the decrement catches each whole second
                    // crossed, which drives the tick. Example: 3.02 to 2.99 ticks once.
                    int antes = Mathf.FloorToInt(_segundosEvento);
                    _segundosEvento -= Time.deltaTime;
                    int despues = Mathf.FloorToInt(_segundosEvento);
                    bool crono = false;

                    if (antes > despues)
                    {
                        crono = true;
                    }

                    // Actualizar montaña rusa temporizadora
                    UIBotones.ActualizarTemporizadorEvento(crono, _segundosEvento, TiempoRespuestaEvento, SonidoTicTac);

                    if (_segundosEvento <= 0f)
                    {
                        // Clamped to 0 so the automatic choice records the full answer time.
                        _segundosEvento = 0;
                        SeleccionaOpcionRandomOrNext();
                    }
                }
            }
        }
    }
    #endregion

    #region OVERRIDE ESTADOS
    public override void BeginState()
    {
        base.BeginState();

        UnityEngine.Random.seed = (int)System.DateTime.Now.ToBinary();
        _controlEstadio = FindObjectOfType<ControlEstadio>();
        if (_controlEstadio == null)
        {
            Debug.LogWarning("GUIJugarReto:BeginState: No pude obtener ControlEstadio");
        }

        _seMostroTienda = false;
        _characterJugador = PersoJugador.GetComponentInChildren<Character>();
        _characterOponente = PersoOponente.GetComponentInChildren<Character>();
        _playerSkin = _characterJugador.GetSkinOptions();
        _opponentSkin = _characterOponente.GetSkinOptions();
        _retosPlayer = GetComponentInChildren<RetosPlayer>();
        _sceneSequencer = GetComponentInChildren<SceneSequencer>();
        _characterJugador.StopIdle();
        _characterOponente.StopIdle();
        // The jugada lookup is built once per component from the config of that moment and reused
        // on later state entries.
        if (_jugadas == null)
        {
            _jugadas = new Dictionary<int, Config.Jugada>();
            foreach (Config.Jugada jugada in Config.ConfigActual.config.jugadas)
            {
                _jugadas[jugada.idjugada] = jugada;
            }
        }
        OcultarTutorial();

        UIBotones.Activar(false);
        UIExito.OcultarExito(false);

        OcultarGol(false);

        NGUITools.SetActive(WhiteFaderFront.gameObject, false);

        // Each match gets a fresh goal history.
        Retos.HistorialGolesActual = new Retos.HistoriaGoles();

        NGUITools.SetActive(ContenedorPenaltis, false);
        _estadoPenalti = EstadoPenalti.INVALIDO;
        _estadoFalta = EstadoFalta.INVALIDO;

        // The config overrides the inspector values on every state entry.
        ProbabilidadGolBase = Config.ConfigActual.config.partido.porcentajebasemarcargol;
        ProbabilidadGolRivalBase = Config.ConfigActual.config.partido.porcentajebasemarcargolrival;
        _porcentajeGolJugador = 0;
        _porcentajeGolOponente = 0;
    }
    #endregion

    #region GRAFICO
    /// <summary>
    /// Activar o no el pulso sobre el reloj
    /// </summary>
    /// <param name="activ">If set to <c>true</c> activated.</param>
    private void ActivarPulsosReloj(bool activ)
    {
        if (activ)
        {
            UtilidadesNGUI.PlayAllTweens(ContenedorReloj, true, true, 3);
        }
        else
        {
            // Parar pulsos y volver al estado inicial
            UtilidadesNGUI.StopAllTweens(ContenedorReloj, true, 3);
            TemporizadorPartido.alpha = 255;
        }
    }

    /// <summary>
    /// Anima el reloj del partido.
    /// </summary>
    /// <param name="direction">direction = false => Salida, direction = true => entrada.</param>
    private void AnimarInterfazReloj(bool direction, bool reset)
    {
        UtilidadesNGUI.PlayAllTweens(ContenedorReloj, direction, reset, 2);
    }

    /// <summary>
    /// Comienza ejecución de animación de la parte superior
    /// </summary>
    /// <param name="dir">Dir.</param>
    private float AnimarInterfazSuperior(bool dir, bool reset)
    {
        return UtilidadesNGUI.PlayAllTweens(ContenedorSuperior, dir, reset, 2);
    }

    /// <summary>
    /// Muestra el marcador de gol. 
    /// </summary>
    /// <param name="cadena">Cadena.</param>
    /// <param name="color">Color.</param>
    /// <param name="flash">Si verdadero, activa el efecto NGUI.</param>
    private float MostrarGol(string cadena, Color color, bool flash, int minuto, string jugador)
    {
        NGUITools.SetActive(ContenedorGol, true);
        UILabel[] labels = ContenedorGol.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            label.color = color;
        }
        if (flash)
        {
            // The goal particles are destroyed after TiempoDuracionGol.
            GameObject particulasGol = Instantiate(PrefabGOAL, Vector3.one * 1000, Quaternion.identity);
            Destroy(particulasGol, TiempoDuracionGol);
            UtilidadesNGUI.PlayAllTweens(ContenedorGol, true, true, 1);
        }
        // Returns the tween duration so callers can wait it out.
        return UtilidadesNGUI.PlayAllTweens(ContenedorGol, true, true);
    }

    /// <summary>
    /// Oculta el gol. Si anim es verdadero ejecuta animación
    /// </summary>
    /// <param name="anim">If set to <c>true</c> animación.</param>
    /// <returns>The gol.</returns>
    private float OcultarGol(bool anim)
    {
        if (anim)
        {
            return UtilidadesNGUI.PlayAllTweens(ContenedorGol, false, false);
        }
        else
        {
            NGUITools.SetActive(ContenedorGol, false);
            return 0;
        }
    }

    private float FadeIn()
    {
        // FadeIn clears the black fader and FadeOut makes it opaque. Both return the fade time for
        // use with WaitForSeconds.
        return BlackFaderBack.FadeFromCurrent(true, 0, 0.3f, true);
    }

    private float FadeOut()
    {
        return BlackFaderBack.FadeFromCurrent(true, 1.0f, 0.3f, false);
    }

    private void DesactivarObjeto(Component comp)
    {
        NGUITools.SetActive(comp.gameObject, false);
    }

    private void MostrarPorteriaEstadio(bool mostrar)
    {
        // If BeginState found no ControlEstadio, the nets are left as they are.
        if (_controlEstadio != null && _controlEstadio.RedesPorteria != null)
        {
            foreach (GameObject redPorteria in _controlEstadio.RedesPorteria)
            {
                NGUITools.SetActive(redPorteria, mostrar);
            }
        }
    }
    #endregion GRAFICO

    #region UTILIDADES
    private Retos.LineaPartido GetLineaActual()
    {
        return _lineaPartidoActual;
    }

    private float CalcularFactorCagada(float precision, float esperada)
    {
        // Share of the required precision that was missed. Example: 30 reached of 60 required
        // gives 0.5, and with ProbabilidadGolRivalBase 25 the rival's chance grows by 12.5. It is
        // only called for out shots, where precision is below esperada.
        float factor = precision / esperada;
        return 1f - factor;
    }

    private string RandomString(string[] list)
    {
        if (list != null) {
            // A non-null array must not be empty, because Range(0, 0) returns 0 and the indexing
            // would throw.
            int index = UnityEngine.Random.Range(0, list.Length);
            return list[index];
        } else {
            PRINOTRADebug.LogWarning("RandomString: null array");
            return string.Empty;
        }
    }
    #endregion UTILIDADES

    #region RUTINAS
    private IEnumerator RutinaSequencePlayer(SceneSequencer.Scene[] seqs, bool defensa)
    {
        if (seqs != null)
        {
            foreach (SceneSequencer.Scene seq in seqs)
            {
                // A scene may fade to black before loading, and the fade is waited for.
                if (seq.FadeOut)
                    yield return new WaitForSeconds(FadeOut());

                switch (seq.Aspecto)
                {
                    case SceneSequencer.PlayerAspect.RANDOM:
                         _characterJugador.ShowRandomSkin();
                        _characterOponente.ShowRandomSkin();
                        break;
                    case SceneSequencer.PlayerAspect.PLAYER:
                        _characterJugador.SetSkinOptions(_playerSkin);
                        _characterOponente.SetSkinOptions(_opponentSkin);
                        break;
                    case SceneSequencer.PlayerAspect.NOCHANGE:
                        break;
                }

                _retosPlayer.LoadEscena(seq.Seccion, RandomString(seq.Jugadas), seq.Ancla, defensa, seq.Invertir, seq.MultiplicadorTiempo, false);
                if (!string.IsNullOrEmpty(seq.Texto))
                {
                    string texto = I18N.GetString(seq.Texto);
                    try
                    {
                        // {0} in the text becomes the rival's name when defending and the own user
                        // name otherwise. A bad format string is logged and the text is shown
                        // unformatted.
                        string nombre = defensa ? Retos.RivalSeleccionado.nombre : Config.Cuenta.nombreusuario;
                        texto = string.Format(texto, nombre);
                    }
                    catch (Exception e)
                    {
                        PRINOTRADebug.LogWarning("RutinaSequencePlayer: FormatError " + e.Message);
                    }

                    UIMensajes.MostrarMensaje(texto.ToUpper(), false);
                }
                else
                {
                    UIMensajes.OcultarMensaje();
                }

                if (seq.FadeIn)
                    FadeIn();

                // Scene time is divided by its speed multiplier. Example: 3 s at 1.5 waits 2 s.
                yield return new WaitForSeconds(seq.TiempoAnimacion / seq.MultiplicadorTiempo);
            }
            UIMensajes.OcultarMensaje();
        }
    }

    private IEnumerator RutinaBalonALaOlla()
    {
        NGUITools.SetActive(UIBalonOlla.gameObject, true);
        _balonALaOllaSeleccionado = false;

        // Registro en GA el uso de esta funcionalidad
        {
            string idBalonOlla = string.Format("BalonOlla:{0}", Retos.TipoRetoActual);
            if (Retos.TipoRetoActual == Retos.TipoReto.LIGA)
            {
                idBalonOlla += ":" + Config.Cuenta.equipoactual.niveldivision;
            }

            GA.API.Design.NewEvent(idBalonOlla);
        }

        // The countdown is kept as a float for the radial fill and as an int for the label.
        float restantes = _partido.segundosolla;
        float flt_segundos = restantes;
        int restantes_int = _partido.segundosolla;
        Vector3 punch_amount = new Vector3(50f, 50f, 0f);
        float punch_time = 0.5f;

        ActualizarBotonOlla();

        // When there is a shield cost, the video button is shown and the coin button is moved left
        // to make room for it.
        if (_partido.escudosolla > 0)
        {
            UIBalonOlla.LabelCantidad.text = _partido.escudosolla.ToString();
            UIBalonOlla.TextureEscudos.enabled = true;
            UIBalonOlla.ButtonVideo.SetActive(true);
            UIBalonOlla.ButtonCoins.transform.localPosition = new Vector3(-140f, UIBalonOlla.ButtonCoins.transform.localPosition.y, UIBalonOlla.ButtonCoins.transform.localPosition.z);
        }
        else
        {
            UIBalonOlla.LabelCantidad.text = "0";
            UIBalonOlla.TextureEscudos.enabled = true;
        }

        UIBalonOlla.LabelSegundos.text = restantes_int.ToString();

        // Animar entrada
        yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens(UIBalonOlla.gameObject, true, true));

        // Sonido
        NGUITools.PlaySound(SonidoWoosh, 0.5f);

        iTween.PunchScale(UIBalonOlla.LabelSegundos.gameObject, punch_amount, punch_time);
        NGUITools.PlaySound(SonidoTicTac);

        // The loop ends at timeout or when a throw is chosen.
        while (restantes >= 0f && !_balonALaOllaSeleccionado)
        {
            // Radial
            UIBalonOlla.SpriteRadial.fillAmount = (restantes / flt_segundos);

            // Actualizar texto y animar
            int res = Mathf.CeilToInt(restantes);
            // CeilToInt keeps the label at 3 until the remainder reaches 2.0, and it punches and
            // ticks once per change.
            if (res != restantes_int)
            {
                restantes_int = res;
                UIBalonOlla.LabelSegundos.text = restantes_int.ToString();
                iTween.PunchScale(UIBalonOlla.LabelSegundos.gameObject, punch_amount, punch_time);
                NGUITools.PlaySound(SonidoTicTac);
            }

            yield return new WaitForEndOfFrame();
            // The countdown pauses while the shop or a video ad is open.
            if (!_compraActiva)
            {
                restantes -= Time.deltaTime;
            }
        }

        // Animar salida
        float t = UtilidadesNGUI.PlayAllTweens(UIBalonOlla.gameObject, false, false);
        yield return new WaitForSeconds(t);
        NGUITools.SetActive(UIBalonOlla.gameObject, false);

        // Calculo si la acción es victoriosa
        if (_balonALaOllaSeleccionado)
        {
            // Int Range gives 0..99. With probabilidadolla 30, 31 of the 100 values hit. Having
            // opened the shop, or a free throw (escudosolla 0 or less), always hits.
            float tirada = UnityEngine.Random.Range(0, 100);
            bool olla_acertada = ((tirada <= _partido.probabilidadolla)  || _seMostroTienda || (_partido.escudosolla <= 0));
           
            if (_partido.escudosolla > 0)
            {
                GA.API.Design.NewEvent("EscudosGastados:BalonOlla:" + Retos.TipoRetoActual, _partido.escudosolla);
            }

            yield return new WaitForSeconds(FadeOut());
            _retosPlayer.LoadEscena("jugada", olla_acertada ? "cabezazo" : "malcabezazo", RetosPlayer.AnclasJugada.VISIT, false, false, FactorAnimacionGlobal, false);
            yield return new WaitForSeconds(FadeIn());

            // Animar partes importantes
            yield return new WaitForSeconds(2.1f);

            if (olla_acertada)
            {
                // Analytics
                {
                    string id = string.Format("BalonOllaGanado:{0}", Retos.TipoRetoActual);
                    if (Retos.TipoRetoActual == Retos.TipoReto.LIGA)
                    {
                        id += ":" + Config.Cuenta.equipoactual.niveldivision;
                    }

                    GA.API.Design.NewEvent(id);
                }

                // The goal is counted before its animation so the score label picks it up.
                _golesAFavor++;
                IEnumerator gol = RutinaEventoGolOlla();
                if (gol != null)
                {
                    // Nested routine pattern used throughout: yield the initial Current (null, one
                    // frame), then pump MoveNext. This coroutine waits for the whole sub-routine
                    // and stops with it.
                    yield return gol.Current;
                    while (gol.MoveNext())
                    {
                        yield return gol.Current;
                    }
                }
            }
            else
            {
                // Analytics
                {
                    string id = string.Format("BalonOllaPerdido:{0}", Retos.TipoRetoActual);
                    if (Retos.TipoRetoActual == Retos.TipoReto.LIGA)
                    {
                        id += ":" + Config.Cuenta.equipoactual.niveldivision;
                    }

                    GA.API.Design.NewEvent(id);
                }

                NGUITools.PlaySound(SonidoFallo, 0.5f);
                yield return new WaitForSeconds(UIExito.MostrarExitoDurante(I18N.GetString("fallo_olla"), Color.red, IntervaloNarracion));
            }
        }

        // Returns to a final scene whether or not a throw was taken.
        yield return new WaitForSeconds(FadeOut());
        _retosPlayer.LoadEscenaRandom("final", RetosPlayer.AnclasJugada.CENTRO);
        yield return new WaitForSeconds(FadeIn());

        yield return null;
    }

    private IEnumerator RutinaPenaltis()
    {
        // Guardar los aspectos de ambos jugadores
        Character.SkinOptions skin_jugador = _characterJugador.GetSkinOptions();
        Character.SkinOptions skin_oponente = _characterJugador.GetSkinOptions();

        // Rival skills stay an empty set when no rival details are loaded. Equipment bonuses apply
        // only when equipment is present.
        Jugador_Habilidades habilidades_jugador = DatosJugador.Jugador.GetHabilidadesConEquipoActual();
        Jugador_Habilidades habilidades_rival = new Jugador_Habilidades();
        if (Retos.DetallesRival != null)
        {
            habilidades_rival = new Jugador_Habilidades(Retos.DetallesRival.habilidades);
            if (Retos.DetallesRival.equipacion != null)
            {
                Retos.DetallesRival.equipacion.AplicarIncrementos(ref habilidades_rival, Retos.DetallesRival.bonusequipo);
            }
        }

        NGUITools.SetActive(ContenedorPenaltis, true);

        string texto = I18N.GetString("retos_penaltis").ToUpper();
        
        NGUITools.PlaySound(SonidoPitoFinal, 0.5f);
        yield return new WaitForSeconds(UIMensajes.MostrarMensaje(texto, true));
        yield return new WaitForSeconds(IntervaloNarracion * 2f);
        yield return new WaitForSeconds(UIMensajes.OcultarMensaje());
        FadeOut();

        // Ten kicks alternate sides: even numbers are the player's and odd ones the rival's, so
        // each side has slots 0..4. A tie after the last kick adds two more kicks as sudden death.
        int total_penaltis = 10;
        for (int numero_penalti = 0; numero_penalti < total_penaltis; ++numero_penalti)
        {
            // Only kick numbers from 10 on are sudden death.
            bool muerte_subita = (numero_penalti >= 10);

            yield return new WaitForSeconds(IntervaloNarracion);

            bool penalti_propio = (numero_penalti % 2 == 0);
            int indice_local_penalti = numero_penalti / 2;
            ContenedorPenalti contenedor = penalti_propio ? PenaltisJugador : PenaltisOponente;

            // Comprobar si le toca al jugador lanzar
            bool lanzo_penalti = ComprobarLanzamientoPropio(penalti_propio, indice_local_penalti, muerte_subita);
            // The player takes at most one regular kick, and only when it can decide the shootout.
            // All other kicks are resolved by ComprobarMarcaPenalti.
            if (lanzo_penalti)
            {
                _opcionEscogida = false;
                IEnumerator rutina_lanzamiento = RutinaLanzamientoPenaltis(indice_local_penalti, skin_jugador, muerte_subita, true);
                if (rutina_lanzamiento != null)
                {
                    yield return rutina_lanzamiento.Current;
                    while (rutina_lanzamiento.MoveNext())
                    {
                        yield return rutina_lanzamiento.Current;
                    }
                }
            }
            else
            {
                bool marca = ComprobarMarcaPenalti(penalti_propio, indice_local_penalti, habilidades_jugador, habilidades_rival, muerte_subita);

                string id_texto;
                if (marca)
                {
                    if (!muerte_subita)
                    {
                        contenedor.Penaltis[indice_local_penalti].Ganar();
                    }
                    else
                    {
                        contenedor.MuerteSubita.Ganar();
                    }

                    id_texto = penalti_propio ? "retos_penalti_jugador_marca" : "retos_penalti_oponente_marca";

                    if (penalti_propio)
                    {
                        NGUITools.PlaySound(SonidoAplausos, 0.5f);
                        // Only auto-resolved goals are counted here. A kick the player takes
                        // counts in RutinaLanzamientoPenaltis.
                        _penaltisAFavor++;
                    }
                    else
                    {
                        NGUITools.PlaySound(SonidoFallo, 0.5f);
                        _penaltisEnContra++;
                    }
                }
                else
                {
                    if (!muerte_subita)
                    {
                        contenedor.Penaltis[indice_local_penalti].Perder();
                    }
                    else
                    {
                        contenedor.MuerteSubita.Perder();
                    }

                    id_texto = penalti_propio ? "retos_penalti_jugador_falla" : "retos_penalti_oponente_falla";

                    if (!penalti_propio)
                    {
                        NGUITools.PlaySound(SonidoAplausos, 0.5f);
                    }
                    else
                    {
                        NGUITools.PlaySound(SonidoFallo, 0.5f);
                    }
                }
                    
                texto = I18N.GetString(id_texto).ToUpper();
                yield return new WaitForSeconds(UIExito.MostrarExitoDurante(texto, Color.white, IntervaloNarracion));
            }

            // Both sides' attempt counts feed the early-finish check.
            if (penalti_propio)
            {
                _penaltisLanzadosFavor++;
            }
            else
            {
                _penaltisLanzadosContra++;
            }

            // Comprobar ampliar por muerte súbita
            if ((numero_penalti + 1) == total_penaltis && _penaltisAFavor == _penaltisEnContra)
            {
                // Ampliar muerte súbita
                Debug.Log("Ampliando por muerte súbita");

                // Each extension adds one kick per side and resets the single sudden-death marker
                // of each side.
                total_penaltis += 2;

                NGUITools.SetActive(PenaltisJugador.MuerteSubita.gameObject, true);
                NGUITools.SetActive(PenaltisOponente.MuerteSubita.gameObject, true);
                PenaltisJugador.MuerteSubita.Reset();
                PenaltisOponente.MuerteSubita.Reset();
            }

            // Comprobar finalizar tanda régimen normal
            if (total_penaltis <= 10)
            {
                // Regular phase: stop as soon as one side cannot catch up within 5 kicks each.
                if (ComprobarTandaPenaltis(5, _penaltisAFavor, _penaltisLanzadosFavor, _penaltisEnContra, _penaltisLanzadosContra))
                {
                    break;
                }
            }
            else
            {
                // Comprobar finalizar tanda muerte súbita
                if (muerte_subita)
                {
                    // Sudden death is only decided after both sides have kicked the same number of
                    // times.
                    if (_penaltisLanzadosContra == _penaltisLanzadosFavor)
                    {
                        Debug.Log("Salimos de la muerte súbita al fin !");
                        // Romper si sólo están empatados
                        if (_penaltisAFavor != _penaltisEnContra)
                        {
                            break;
                        }
                    }
                }   
            }
        }

        // Restauración de los aspectos
        _characterJugador.SetSkinOptions(skin_jugador);
        _characterOponente.SetSkinOptions(skin_oponente);

        // Registro de los datos en la base de datos de análisis
        if (_penaltisAFavor > _penaltisEnContra)
        {
            GA.API.Design.NewEvent("TandaPenaltys:Ganada", _penaltisLanzadosFavor + _penaltisLanzadosContra);
        }
        else
        {
            GA.API.Design.NewEvent("TandaPenaltys:Perdida", _penaltisLanzadosFavor + _penaltisLanzadosContra);
        }

        GA.API.Design.NewEvent("PenaltysEquipo:AFavor", _penaltisAFavor);
        GA.API.Design.NewEvent("PenaltysEquipo:EnContra", _penaltisEnContra);

        _retosPlayer.LoadEscenaRandom("final", RetosPlayer.AnclasJugada.CENTRO);
        yield return new WaitForSeconds(0.5f);
        FadeIn();

        yield return null;
    }

    private IEnumerator RutinaLanzamientoFalta()
    {
        _ultimoGanado = false;
        _ultimoGol = false;
        LimpiarInterfazBotones();
        // The side is chosen at random and picks both the prejugada and the jugada scene names.
        bool is_derecha = UnityEngine.Random.Range(0, 2) > 0;     
        string direccion_falta = is_derecha ? "der" : "izq";

        yield return new WaitForSeconds(FadeOut());

        // Reseteo de torsos
        _characterJugador.SetSkinOptions(_playerSkin);
        _characterOponente.SetSkinOptions(_opponentSkin);

        _retosPlayer.LoadEscena("prejugada", "falta" + direccion_falta, RetosPlayer.AnclasJugada.CENTRO, false, false, 1f, false);
        if (SonidoPitoFalta != null)
        {
            NGUITools.PlaySound(SonidoPitoFalta);
        }
        yield return new WaitForSeconds(FadeIn());
        string id_texto = "retos_lanza_falta";
        
        string texto = I18N.GetString(id_texto).ToUpper();
        yield return new WaitForSeconds(UIMensajes.MostrarMensaje(texto, true));
        yield return new WaitForSeconds(IntervaloNarracion);
        yield return new WaitForSeconds(UIMensajes.OcultarMensaje());
        yield return new WaitForSeconds(0.25f);
        UIBotones.Animar(true);
        UIBotones.OcultarIconosAccion();
        UIBotones.MostrarMarcadorTiempo(false);
        yield return new WaitForSeconds(0.25f);

        yield return new WaitForSeconds(0.25f);
        UIBotones.MostrarMarcadorTiempo(true);
        _segundosEvento = TiempoRespuestaEvento;
        UIBotones.ActualizarTemporizadorEvento(false, _segundosEvento, TiempoRespuestaEvento, null);

        // tiempos[0] and tiempos[1] set the power and precision tween timings for this free kick.
        UIBotones.ResetTweensFalta(_lineaPartidoActual.especial.tiempos[0], _lineaPartidoActual.especial.tiempos[1]);
        MostrarOpcionFaltaDerecha();
        UIBotones.MostrarFuerzaFalta(true);
        // Entrar tabla de precisiones-fuerza
        yield return new WaitForSeconds(UIBotones.AnimarFuerzaFalta(true));

        // The buttons unlock only once the power bar is in, so an earlier tap does nothing.
        _desbloquearBotones = true;
        _estadoFalta = EstadoFalta.LISTO;

        // Apuntando
        while (_segundosEvento > 0f && _estadoFalta != EstadoFalta.PRECISION_SELECCIONADA)
        {
            // Waits until both presses are made or time runs out. The first press fixes power and
            // the second fixes precision (see FaltaGen).
            yield return new WaitForEndOfFrame();
        }

        FadeOut();

        _segundosEvento = 0f;
        // Fuerza y precisión ... BANG !
        float t = UIBotones.AnimarFuerzaFalta(false);
        UIBotones.AnimarPrecisionFalta(false);
        yield return new WaitForSeconds(t);

        UIBotones.MostrarFuerzaFalta(false);
        UIBotones.MostrarPrecisionFalta(false);

        yield return new WaitForSeconds(LimpiarInterfazBotones());

        float _valorPotencia = 0f;
        float _valorPrecision = 0f;

        // Timing out before the second press leaves both values at 0, so the kick goes out.
        if (_estadoFalta == EstadoFalta.PRECISION_SELECCIONADA)
        {
            _valorPotencia = UIBotones.GetValorFuerzaFalta();
            _valorPrecision = UIBotones.GetValorPrecisionFalta();
        }

        // precisiones[0] is the power threshold and precisiones[1] the precision threshold.
        // Reaching a threshold exactly passes it.
        bool potencia_ok = _valorPotencia >= _lineaPartidoActual.especial.precisiones[0];
        bool precision_ok = _valorPrecision >= _lineaPartidoActual.especial.precisiones[1];
        bool fuera = !(potencia_ok && precision_ok);

        // Calcular factor de cagada
        float factor_cagada = 0f;
        if (fuera)
        {
            // The shortfall is measured on the sums. Example: 40 + 30 against 50 + 60 gives 1 -
            // 70/110 ≈ 0.36.
            factor_cagada = CalcularFactorCagada(_valorPotencia + _valorPrecision, _lineaPartidoActual.especial.precisiones[0] + _lineaPartidoActual.especial.precisiones[1]);
        }

        // Even a kick on target scores only with probabilidadgol percent.
        bool marca = !fuera && UnityEngine.Random.Range(0f, 100f) <= _lineaPartidoActual.especial.probabilidadgol;
        string nombre_jugada = string.Empty;
        string ga_id = "Falta:Gol";
        if (!marca)
        {
            // Low power reads as a wall block, low precision as wide, and both met but unlucky as
            // a save.
            if (!potencia_ok)
            {
                nombre_jugada = "barrera";
                ga_id = "Falta:Barrera";
            }
            else if (!precision_ok)
            {
                nombre_jugada = "fuera";
                ga_id = "Falta:Fuera";
            }
            else
            {
                nombre_jugada = "parada";
                ga_id = "Falta:Parada";
            }
        }

        GA.API.Design.NewEvent(ga_id);

        _retosPlayer.LoadEscena("jugada", "falta" + direccion_falta + nombre_jugada, RetosPlayer.AnclasJugada.CENTRO, false, false, 1f, false);
        FadeIn();

        yield return new WaitForSeconds(3.0f);

        if (marca)
        {
            _golesAFavor++;
            _ultimoGanado = true;
            _ultimoGol = true;
            _golPropio = true;
            _eventosGanados++;
            
            IEnumerator rutina_gol = RutinaGol(null, RetosPlayer.AnclasJugada.CENTRO, false, 2);
            if (rutina_gol != null)
            {
                yield return rutina_gol.Current;
                while (rutina_gol.MoveNext())
                {
                    yield return rutina_gol.Current;
                }
            }
        }
        else
        {
            _eventosPerdidos++;
            // Any miss adds the shortfall to the rival's chance. A save adds nothing, since
            // factor_cagada stays 0.
            _porcentajeGolOponente += ProbabilidadGolRivalBase * factor_cagada;
            string texto_fallo = I18N.GetString("retos_fallo_falta").ToUpper();
            NGUITools.PlaySound(SonidoFallo, 0.5f);
            yield return new WaitForSeconds(UIExito.MostrarExitoDurante(texto_fallo, ColorDerrota, IntervaloNarracion));
            UIBotones.MostrarMarcadorTiempo(false);
        }

        _estadoFalta = EstadoFalta.INVALIDO;

        // Revancha del rival ?
        if (marca == false && fuera)
        {
            // The rival counterattack is only rolled when the kick was out, not when it was saved.
            float tirada = UnityEngine.Random.Range(0f, 100f);
            if (tirada <= _porcentajeGolOponente)
            {
                yield return new WaitForSeconds(FadeOut());
                IEnumerator rutina = RutinaGolRivalJugadaEspecial(jugada : string.Empty);
                if (rutina != null)
                {

                    yield return rutina.Current;
                    while (rutina.MoveNext())
                    {
                        yield return rutina.Current;
                    }
                }
            }
        }
    }

    private IEnumerator RutinaLanzamientoCorner()
    {
        _ultimoGanado = false;
        _ultimoGol = false;
        LimpiarInterfazBotones();
        bool is_derecha = UnityEngine.Random.Range(0, 2) > 0;
        Debug.Log("Corner derecho ?" + is_derecha);
        string direccion_corner = is_derecha ? "der" : "izq";

        float angulo_ini = is_derecha ? -8 : 45;
        float angulo_fin = is_derecha ? 32 : 0;

        yield return new WaitForSeconds(FadeOut());

        // Reseteo de torsos
        _characterJugador.SetSkinOptions(_playerSkin);
        _characterOponente.SetSkinOptions(_opponentSkin);

        _retosPlayer.LoadEscena("prejugada", "corner" + direccion_corner, RetosPlayer.AnclasJugada.CENTRO, false, false, 1f, false);
        GameObject flecha_corner = null;
        GameObject flecha_sombra = null;
        Renderer render_flecha_corner = null;
        // The arrow exists only when the loaded scene has an AnclaFlechaPrejugada child.
        if (_retosPlayer.EscenaActual != null)
        {
            Transform ancla_flecha_prejugada = _retosPlayer.EscenaActual.transform.Find("AnclaFlechaPrejugada");
            if (ancla_flecha_prejugada != null)
            {
                flecha_corner = NGUITools.AddChild(ancla_flecha_prejugada.gameObject, PrefabFlechaCorner);
                flecha_sombra = NGUITools.AddChild(ancla_flecha_prejugada.gameObject, PrefabFlechaSombra);
                render_flecha_corner = flecha_corner.GetComponentInChildren<Renderer>();
                render_flecha_corner.material.color = GradienteColorFlecha.Evaluate(0f);
                flecha_sombra.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(angulo_ini, angulo_fin, 0.5f));
                flecha_corner.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(angulo_ini, angulo_fin, 0.5f));
                flecha_corner.transform.localPosition = new Vector3(0f, 0f, 0.05f);
            }
        }

        if (SonidoPitoFalta != null)
        {
            NGUITools.PlaySound(SonidoPitoFalta);
        }
        yield return new WaitForSeconds(FadeIn());
        string id_texto = "retos_lanza_corner";

        string texto = I18N.GetString(id_texto).ToUpper();
        yield return new WaitForSeconds(UIMensajes.MostrarMensaje(texto, true));
        yield return new WaitForSeconds(IntervaloNarracion);
        yield return new WaitForSeconds(UIMensajes.OcultarMensaje());
        yield return new WaitForSeconds(0.25f);
        UIBotones.Animar(true);
        UIBotones.OcultarIconosAccion();
        UIBotones.MostrarMarcadorTiempo(false);
        yield return new WaitForSeconds(0.25f);

        MostrarOpcionPenaltiDerecho();
        MostrarOpcionPenaltiIzquierdo();

        yield return new WaitForSeconds(0.25f);
        UIBotones.MostrarMarcadorTiempo(true);
        _segundosEvento = TiempoRespuestaEvento;
        UIBotones.ActualizarTemporizadorEvento(false, _segundosEvento, TiempoRespuestaEvento, null);

        float segundosTotales = 0f;
        float precision = 0f;

        UIBotones.BotonOpcion1.ResetPulsado();
        UIBotones.BotonOpcion2.ResetPulsado();

        // Flips the sign of tiempos[0] at random on each corner and writes it back into the line
        // data.
        float tmp = Mathf.Abs(_lineaPartidoActual.especial.tiempos[0]) * (UnityEngine.Random.Range(0, 2) > 0 ? 1f : -1f);
        _lineaPartidoActual.especial.tiempos[0] = tmp;

        while (_segundosEvento > 0f)
        {
            yield return new WaitForEndOfFrame();
            segundosTotales += Time.deltaTime;
            // Precision is advanced each frame from its previous value, the elapsed time and both
            // button states.
            precision = UIBotones.CalcularPrecisionCorner
                            ( precision, _lineaPartidoActual.especial.tiempos, segundosTotales, TiempoRespuestaEvento,
                                Time.deltaTime, is_derecha,
                                UIBotones.BotonOpcion1.Pulsado, UIBotones.BotonOpcion2.Pulsado);

            // Actualizar flecha
            Color color_flecha = GradienteColorFlecha.Evaluate(Mathf.Abs(precision));
            render_flecha_corner.material.color = color_flecha;
            // Maps -1 to angulo_ini and 1 to angulo_fin, so precision 0 points to the middle of
            // the range.
            float precision_acot = ((precision + 1f) / 2f);
            float angulo = Mathf.Lerp(angulo_ini, angulo_fin, precision_acot);
            flecha_corner.transform.localRotation = Quaternion.Euler(0f, 0f, angulo);
        }

        // The percentage is closeness to 0. Example: precision 0.3 or -0.3 gives 70.
        float precision_porcentaje = (1f - Mathf.Abs(precision)) * 100f;
        // Below precisiones[0] the corner is out.
        bool fuera = ((precision_porcentaje) < _lineaPartidoActual.especial.precisiones[0]);
        bool marca_corner = (!fuera) && UnityEngine.Random.Range(0f, 100f) <= _lineaPartidoActual.especial.probabilidadgol;

        // Calcular factor de cagada
        float factor_cagada = 0f;
        if (fuera)
        {
            factor_cagada = CalcularFactorCagada(precision_porcentaje, _lineaPartidoActual.especial.precisiones[0]);
        }

        yield return new WaitForSeconds(FadeOut());

        string nombre_jugada = "corner" + direccion_corner;
        if (!marca_corner)
        {
            nombre_jugada += "fallo";
        }

        _retosPlayer.LoadEscena("jugada", nombre_jugada, RetosPlayer.AnclasJugada.CENTRO, false, false, 1f, false);
        LimpiarInterfazBotones();
        yield return new WaitForSeconds(FadeIn());
        // Dar pase personaje
        yield return new WaitForSeconds(2.5f);

        yield return new WaitForSeconds(FadeOut());

        Character.SkinOptions skin_jugador = _characterJugador.GetSkinOptions();
        
        string ga_id = "Corner:Gol";

        string jugada_oponente = string.Empty;
        if (marca_corner)
        {
            // The scorer gets a random look. The skin saved above is restored after the result.
            _characterJugador.ShowRandomSkin();

            string[] der = { "cabeza", "disparo_inv", "volea" };
            string[] izq = { "cabeza_inv", "disparo", "volea_inv" };
            // The set of finishing clips depends on the corner's side.
            string[] jugadas = is_derecha ? der : izq;
            int index = UnityEngine.Random.Range(0, jugadas.Length);
            string nombre = jugadas[index];
            _retosPlayer.LoadEscena("jugada", nombre, RetosPlayer.AnclasJugada.VISIT, false, false, FactorAnimacionGlobal, false);

        }
        else
        {
            ga_id = "Corner:Falla";

            jugada_oponente = is_derecha ? "disparo" : "corte";
            _retosPlayer.LoadEscena("oponente", jugada_oponente, RetosPlayer.AnclasJugada.VISIT, true, true, FactorAnimacionGlobal, false);
        }
        GA.API.Design.NewEvent(ga_id, precision_porcentaje);

        FadeIn();

        yield return new WaitForSeconds(1.5f / FactorAnimacionGlobal);

        // Adds a fixed 0.01 s to the response total for a corner.
        _respuestaAcumulada += 0.01f;

        if (marca_corner)
        {
            _golesAFavor++;
            _ultimoGanado = true;
            _ultimoGol = true;
            _golPropio = false;
            _eventosGanados++;
            IEnumerator rutina_gol = RutinaGol(_lineaPartidoActual, RetosPlayer.AnclasJugada.CENTRO, true, 0);
            if (rutina_gol != null)
            {
                yield return rutina_gol.Current;
                while (rutina_gol.MoveNext())
                {
                    yield return rutina_gol.Current;
                }
            }
        }
        else
        {
            string texto_fallo = I18N.GetString("retos_fallo_corner").ToUpper();
            NGUITools.PlaySound(SonidoFallo, 0.5f);
            yield return new WaitForSeconds(UIExito.MostrarExitoDurante(texto_fallo, ColorDerrota, IntervaloNarracion));
            UIBotones.MostrarMarcadorTiempo(false);

            _eventosPerdidos++;
            // Same rule as the free kick: only an out corner raises the rival's chance.
            _porcentajeGolOponente += ProbabilidadGolRivalBase * factor_cagada;
        }

        _characterJugador.SetSkinOptions(skin_jugador);

        // Revancha del rival ?
        if (marca_corner == false && fuera)
        {
            float tirada = UnityEngine.Random.Range(0f, 100f);
            if (tirada <= _porcentajeGolOponente)
            {
                yield return new WaitForSeconds(FadeOut());
                IEnumerator rutina = RutinaGolRivalJugadaEspecial(jugada : jugada_oponente);
                if (rutina != null)
                {
                    yield return rutina.Current;
                    while (rutina.MoveNext())
                    {
                        yield return rutina.Current;
                    }
                }
            }
        }
    }

    private IEnumerator RutinaLanzamientoPenaltis(int indice_local_penalti, Character.SkinOptions skin, bool muerte_subita, bool tanda_penaltis)
    {
        if (tanda_penaltis)
        {
            // Records that the player has used their single shootout kick.
            _jugadorLanzoPenalti = true;
        }
        _ultimoGanado = false;
        _ultimoGol = false;
        LimpiarInterfazBotones();

        // Undoes the precision-0 tween height change for the penalty marker. It is re-applied at
        // the end.
        if (_partido.precision == 0)
            UIBotones.RecuperarAlturaTweensPrecision();

        if (tanda_penaltis)
        {
            // A negative duration keeps the marker's current speed.
            if (_partido.tiempopenalty >= 0f)
            {
                UIBotones.MarcadorPrecision.duration = _partido.tiempopenalty;
            }
        }
        else
        {
            if (_lineaPartidoActual.especial.tiempos[0] >= 0f)
            {
                UIBotones.MarcadorPrecision.duration = _lineaPartidoActual.especial.tiempos[0];
            }

            yield return new WaitForSeconds(FadeOut());
        }
        // The marker starts at a random phase on each kick.
        UIBotones.MarcadorPrecision.Sample(UnityEngine.Random.Range(0f, 1f), false);
        _characterJugador.SetSkinOptions(_playerSkin);
        _characterOponente.SetSkinOptions(_opponentSkin);
        
        if (SonidoPitoFalta != null)
        {
            NGUITools.PlaySound(SonidoPitoFalta);
        }
        _retosPlayer.LoadEscena("prejugada", "penalty", RetosPlayer.AnclasJugada.VISIT, false, false, 1f, false);
        yield return new WaitForSeconds(FadeIn());
        string id_texto = muerte_subita ? "retos_muerte_subita" : "retos_penalti_lanzamiento";
        string texto = I18N.GetString(id_texto).ToUpper();
        yield return new WaitForSeconds(UIMensajes.MostrarMensaje(texto, true));
        yield return new WaitForSeconds(IntervaloNarracion);
        yield return new WaitForSeconds(UIMensajes.OcultarMensaje());
        yield return new WaitForSeconds(0.5f);
        UIBotones.Animar(true);
        UIBotones.OcultarIconosAccion();
        UIBotones.MostrarMarcadorTiempo(false);
        yield return new WaitForSeconds(0.25f);

        MostrarOpcionPenaltiDerecho();
        MostrarOpcionPenaltiIzquierdo();

        yield return new WaitForSeconds(0.25f);
        UIBotones.MostrarMarcadorTiempo(true);
        _opcionEscogida = false;
        _desbloquearBotones = true;
        // The ready state makes SeleccionarOpcion1/2 route presses to the penalty handlers.
        _estadoPenalti = EstadoPenalti.LISTO;
        _segundosEvento = TiempoRespuestaEvento;
        UIBotones.ActualizarTemporizadorEvento(false, _segundosEvento, TiempoRespuestaEvento, null);

        // Apuntando
        while (_segundosEvento > 0f && _estadoPenalti == EstadoPenalti.LISTO)
        {
            yield return new WaitForEndOfFrame();
        }

        // No press before timeout: a random side with precision 0, so the kick is out unless the
        // requirement is 0.
        if (_estadoPenalti == EstadoPenalti.LISTO)
        {
            _precisionPenalti = 0f;
            _estadoPenalti = (UnityEngine.Random.Range(0, 2) > 0) ? EstadoPenalti.IZQUIERDA : EstadoPenalti.DERECHA;
        }

        UIBotones.MostrarMarcadorTiempo(false);
        UIBotones.Animar(false);
        yield return new WaitForSeconds(FadeOut());

        // Restaurar aspecto si es necesario
        if (skin != null)
        {
            _characterJugador.SetSkinOptions(skin);
        }

        // Comprobar si se marca o no el penalti
        bool marca = false;
        if (tanda_penaltis)
        {
            // In a shootout, scoring is a coin flip. During play it uses probabilidadgol.
            marca = UnityEngine.Random.Range(0, 2) > 0;
        }
        else
        {
            marca = UnityEngine.Random.Range(0f, 100f) <= _lineaPartidoActual.especial.probabilidadgol;
        }

        float precision_penalti = tanda_penaltis ? _partido.precisionpenalty : _lineaPartidoActual.especial.precisiones[0];
        // Precision is rounded up before comparing. Example: 59.2 meets a requirement of 60.
        bool fuera = Mathf.CeilToInt(_precisionPenalti) < precision_penalti;

        // Calcular factor de cagada
        float factor_cagada = 0f;
        if (fuera)
        {
            factor_cagada = CalcularFactorCagada(_precisionPenalti, precision_penalti);
        }

        string id_ga = "Gol";
        if (fuera)
        {
            id_ga = "Fuera";
        }
        else if (!marca)
        {
            id_ga = "Parado";
        }

        // The outcome label is taken before the out case forces marca to false below.
        GA.API.Design.NewEvent("PenaltyPropio:" + id_ga + ":" + _estadoPenalti, _precisionPenalti);

        if (fuera)
        {
            marca = false;
        }

        // The scene name is penalty plus outcome plus side. A scored kick gets the alt variant
        // half the time.
        string jugada = "penaltyfuerader";
        switch (_estadoPenalti)
        {
            case EstadoPenalti.DERECHA:
                if (fuera)
                {
                    jugada = "penaltyfuerader";
                }
                else if (marca)
                {
                    jugada = "penaltygolder";
                }
                else
                {
                    jugada = "penaltyparadader";
                }

                break;
            case EstadoPenalti.IZQUIERDA:
                if (fuera)
                {
                    jugada = "penaltyfueraizq";
                }
                else if (marca)
                {
                    jugada = "penaltygolizq";
                }
                else
                {
                    jugada = "penaltyparadaizq";
                }

                break;
        }

        // Elegir penalti alternativo
        if (marca && UnityEngine.Random.Range(0, 2) > 0)
        {
            jugada += "alt";
        }

        _retosPlayer.LoadEscena("jugada", jugada, RetosPlayer.AnclasJugada.VISIT, false, false, FactorAnimacionGlobal, false);
        FadeIn();
        // Dar pase personaje y golear o no
        yield return new WaitForSeconds(2.8f / FactorAnimacionGlobal);

        if (marca)
        {
            // Shootout goals count as penalties, not as match goals or won events.
            if (tanda_penaltis)
            {
                _penaltisAFavor++;
            }
            else
            {
                _golesAFavor++;
                _eventosGanados++;
            }

            IEnumerator rutina = RutinaEventoGolPenalty(indice_local_penalti, muerte_subita, tanda_penaltis);
            if (rutina != null)
            {
                yield return rutina.Current;
                while (rutina.MoveNext())
                {
                    yield return rutina.Current;
                }
            }
        }
        else
        {
            if (!tanda_penaltis)
            {
                _eventosPerdidos++;
                _porcentajeGolOponente += ProbabilidadGolRivalBase * factor_cagada;
            }

            string texto_fallo = I18N.GetString("retos_penalti_propio_falla").ToUpper();
            yield return new WaitForSeconds(UIExito.MostrarExitoDurante(texto_fallo, ColorDerrota, IntervaloNarracion));
        }

        yield return new WaitForSeconds(FadeOut());

        // A missed shootout kick marks its slot here. Scored ones are marked in
        // RutinaEventoGolPenalty.
        if (tanda_penaltis && !marca)
        {
            if (muerte_subita)
            {
                PenaltisJugador.MuerteSubita.Perder();
            }
            else
            {
                PenaltisJugador.Penaltis[indice_local_penalti].Perder();
            }
        }
        _estadoPenalti = EstadoPenalti.INVALIDO;
        _desbloquearBotones = false;
        if (_partido.precision == 0)
            UIBotones.ModificarAlturaTweensPrecision();

        // Revancha del rival ?
        if (tanda_penaltis == false && marca == false && fuera)
        {
            // The counterattack is only rolled during play and after an out shot.
            float tirada = UnityEngine.Random.Range(0f, 100f);
            if (tirada <= _porcentajeGolOponente)
            {
                IEnumerator rutina = RutinaGolRivalJugadaEspecial(jugada : "corte");
                if (rutina != null)
                {

                    yield return rutina.Current;
                    while (rutina.MoveNext())
                    {
                        yield return rutina.Current;
                    }
                }
            }
        }
    }

    // Genérica para cualquier gol marcado por el rival
    private IEnumerator RutinaGolRivalJugadaEspecial(string jugada)
    {
        // An empty name falls back to the corte sequence.
        if (string.IsNullOrEmpty(jugada)) {
            jugada = "corte";
        } 
        bool es_rival = true;
        bool ataque = false;
        RetosPlayer.AnclasJugada ancla = RetosPlayer.AnclasJugada.LOCAL;
        // Rival sequences are looked up at the LOCAL anchor with ataque false.
        SceneSequencer.Sequence[] sequences = _sceneSequencer.GetSequences(ancla, jugada, ataque);
        if (sequences != null && sequences.Length > 0)
        {
            SceneSequencer.Sequence seq = sequences[UnityEngine.Random.Range(0, sequences.Length)];
            IEnumerator rutina_seq = RutinaSequencePlayer(seq.Escenas, es_rival);
            if (rutina_seq != null)
            {
                yield return rutina_seq.Current;
                while (rutina_seq.MoveNext())
                {
                    yield return rutina_seq.Current;
                }
            }
        }
        else
        {
            PRINOTRADebug.LogWarning("SequencePlayer:NotFound: " + ancla + " atk: " + ataque + " anim: " + jugada);
        }

        _ultimoGanado = false;
        _ultimoGol = true;
        // The goal is counted before RutinaGol so the score label shows it.
        _golesEnContra++;
        IEnumerator rutina_gol = RutinaGol(null, RetosPlayer.AnclasJugada.CENTRO, false, 2);
        if (rutina_gol != null)
        {
            yield return rutina_gol.Current;
            while (rutina_gol.MoveNext())
            {
                yield return rutina_gol.Current;
            }
        }
    }

    private IEnumerator RutinaSonidosAleatorios()
    {
        while (true) {
            if (SonidosRandom.Length > 0)
            {
                AudioClip sonido = SonidosRandom[UnityEngine.Random.Range(0, SonidosRandom.Length)];
                NGUITools.PlaySound(sonido, 0.25f);
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(RandomSonidoMin, RandomSonidoMax));
        }
    }

    private IEnumerator AnimacionInicioPartido()
    {
        UIBotones.MostrarOpcion1(string.Empty);
        UIBotones.MostrarOpcion2(string.Empty);
        yield return new WaitForSeconds(2.0f);
        FadeIn();
    }

    private IEnumerator RutinaEventoTutorial(Retos.LineaPartido linea)
    {
        _tutorialSkip = false;
        NGUITools.SetActive(PanelTutorial.gameObject, true);
        NGUITools.SetActive(BotonTutorial, false);
        NGUITools.SetActive(SpinnerTutorial, true);
        TextoTutorial.text = linea.texto;
        // With no image, the text gets a visible [NOIMG] mark.
        if (!string.IsNullOrEmpty(linea.imagentutorial))
        {
            TexturaTutorial.Load(TexturaTutorial.BundleName, linea.imagentutorial);
        }
        else
        {
            TextoTutorial.text += " [NOIMG]";
        }

        yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens(PanelTutorial.gameObject, true, true, 2));

        // The continue button appears only after TimeoutTutorial.
        yield return new WaitForSeconds(TimeoutTutorial);
        NGUITools.SetActive(BotonTutorial, true);
        NGUITools.SetActive(SpinnerTutorial, false);

        // Waits for OnBotonContinuarTutorial.
        while (!_tutorialSkip)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens(PanelTutorial.gameObject, false, false, 2));
        OcultarTutorial();
    }

    private IEnumerator RutinaEventoAccion(Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla)
    {
        string nombrescena = string.Empty;
        
        // The buttons stay locked through the intro, so early taps are ignored.
        _desbloquearBotones = false;
        UIBotones.OcultarIconosAccion();
        UIBotones.MostrarOpcion1(string.Empty);
        UIBotones.MostrarOpcion2(string.Empty);
        UIBotones.MostrarMarcadorTiempo(true);
        UIBotones.LimpiarRadiales(true);
        if (_partido.precision == 0)
            UIBotones.RecuperarAlturaTweensPrecision();

        yield return new WaitForSeconds(BlackFaderBack.FadeFromCurrent(true, 1f, 0.3f, false));

        nombrescena = linea.prejugada;
        // accion 0 or missing means attack.
        _ultimaAtaque = linea.accion.GetValueOrDefault() == 0;

        // Escena aleatoria de prejugada si no está definida
        if (string.IsNullOrEmpty(nombrescena))
        {
            // Jugada aleatoria
            PRINOTRADebug.LogWarning("RetosPlayer: Prejugada de linea " + _numeroEvento + " sin escena asignada: " + nombrescena);
            // When no prejugada name is set, a random scene 4 to 9 is used (the upper bound is
            // exclusive).
            int randomPre = UnityEngine.Random.Range(4, 10);
            ancla = RetosPlayer.AnclasJugada.CENTRO;
            // The scene is mirrored when defending.
            _retosPlayer.LoadEscena("prejugada", randomPre.ToString(), ancla, !_ultimaAtaque, false, FactorAnimacionGlobal, false);
        }
        else
        {
            RetosPlayer.EscenaReto escena = _retosPlayer.GetEscenaReto(nombrescena.ToLower());
            ancla = RetosPlayer.AnclasJugada.CENTRO;
            _retosPlayer.LoadEscena(escena.categoria, escena.escena, ancla, !_ultimaAtaque, false, FactorAnimacionGlobal, false);
        }

        UIExito.OcultarExito(false);

        // Hacer visible interfaz 3d
        BlackFaderBack.FadeFromCurrent(true, 0f, 0.2f, false);


        yield return new WaitForSeconds(AnimarRelojPartido(false) * 2f);

        // Pulsos sobre el reloj
        ActivarPulsosReloj(true);
        // zona is 1-based in the line data.
        _anclaPrejugada = (RetosPlayer.AnclasJugada)(linea.zona - 1);


        // Fijo junto a acción a ser posible
        yield return new WaitForSeconds(UIMensajes.MostrarMensaje(linea.textofijo.ToUpper(), true));
        yield return new WaitForSeconds(IntervaloNarracion);
        yield return new WaitForSeconds(UIMensajes.OcultarMensaje());

        ActivarPulsosReloj(false);
        FadeIn();

        // Sonido
        NGUITools.PlaySound(SonidoWoosh, 0.5f);

        UIBotones.Animar(true);
        yield return new WaitForSeconds(IntervaloJugadas / 2);
        MostrarOpcionesJugada1(linea, _jugadas);
        MostrarOpcionesJugada2(linea, _jugadas);
        yield return new WaitForSeconds(IntervaloJugadas);
        // The buttons unlock only once both options are on screen.
        _desbloquearBotones = true;

        _segundosEvento = TiempoRespuestaEvento;
        UIBotones.ActualizarTemporizadorEvento(false, _segundosEvento, TiempoRespuestaEvento, null);

        // The timeout is handled in Update. This wait only keeps the routine alive until a choice
        // replaces it.
        yield return new WaitForSeconds(TiempoRespuestaEvento);
    }

    private RetosPlayer.AnclasJugada GetAnclaTrans(RetosPlayer.AnclasJugada ancla, bool es_rival)
    {

        // For rival plays, LOCAL and VISIT anchors swap while keeping left and right. Other
        // anchors pass through unchanged.
        if (es_rival)
        {
            switch (ancla)
            {
                case RetosPlayer.AnclasJugada.LOCAL:
                    return RetosPlayer.AnclasJugada.VISIT;
                case RetosPlayer.AnclasJugada.LOCAL_DERECHA:
                    return RetosPlayer.AnclasJugada.VISIT_DERECHA;
                case RetosPlayer.AnclasJugada.LOCAL_IZQUIERDA:
                    return RetosPlayer.AnclasJugada.VISIT_IZQUIERDA;
                case RetosPlayer.AnclasJugada.VISIT:
                    return RetosPlayer.AnclasJugada.LOCAL;
                case RetosPlayer.AnclasJugada.VISIT_DERECHA:
                    return RetosPlayer.AnclasJugada.LOCAL_DERECHA;
                case RetosPlayer.AnclasJugada.VISIT_IZQUIERDA:
                    return RetosPlayer.AnclasJugada.LOCAL_IZQUIERDA;
            }
        }

        return ancla;
    }

    private IEnumerator RutinaEventoFijoResultado(Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla)
    {
        yield return new WaitForSeconds(FadeOut());
        if (_ultimaJugada == null)
        {
            Debug.LogWarning("No encontré jugada, usando la 1 por defecto");
            // This fallback requires jugada 1 to exist in the config.
            _ultimaJugada = _jugadas[1];
        }

        bool ultimaJugadaPropia = _ultimaJugada != null ? _ultimaJugada.gol == 1 : false;
        string nombrescena = _ultimaJugada.escena;
        RetosPlayer.EscenaReto esc = _retosPlayer.GetEscenaReto((nombrescena ?? string.Empty).ToLower());

        if (string.IsNullOrEmpty(nombrescena))
        {
            _retosPlayer.LoadEscenaRandom("jugada", ancla);
        }
        else
        {
            if (_ultimoGanado)
            {
                // Randomizar direccion del pase
                string nombre_esc = esc.escena;
                // The pass direction follows the prejugada side. Centred or other anchors pick a
                // direction at random.
                if (nombre_esc == "pasando")
                {
                    switch (this._anclaPrejugada)
                    {
                        case RetosPlayer.AnclasJugada.LOCAL_IZQUIERDA:
                        case RetosPlayer.AnclasJugada.IZQUIERDA:
                        case RetosPlayer.AnclasJugada.VISIT_IZQUIERDA:
                            nombre_esc = "pasando_inv";
                            break;
                        case RetosPlayer.AnclasJugada.LOCAL_DERECHA:
                        case RetosPlayer.AnclasJugada.DERECHA:
                        case RetosPlayer.AnclasJugada.VISIT_DERECHA:
                            nombre_esc = "pasando";
                            break;
                        default:
                            {
                                nombre_esc = (UnityEngine.Random.Range(0, 2) > 0) ? "pasando" : "pasando_inv";
                                break;
                            }
                    }
                }
                esc.escena = nombre_esc;
                _retosPlayer.LoadEscena(esc.categoria, esc.escena, _anclaPrejugada, false, !_ultimaAtaque, FactorAnimacionGlobal, false);
            }
            else
            {
                // Lost plays use a "mal" variant when that scene exists, and a random rival clip
                // otherwise.
                if (_retosPlayer.ExisteEscena("fallo", "mal" + esc.escena))
                {
                    _retosPlayer.LoadEscena("fallo", "mal" + esc.escena, _anclaPrejugada, false, !_ultimaAtaque, FactorAnimacionGlobal, false);
                }
                else
                {
                    string[] escenas = { "corte", "disparo", "entrada" };
                    esc.escena = RandomString(escenas);
                    _retosPlayer.LoadEscena(esc.categoria, esc.escena, _anclaPrejugada, true, _ultimaAtaque, FactorAnimacionGlobal, false);
                }
            }
        }

        FadeIn();
        yield return new WaitForSeconds(RetardoMensajeJugada);

        string mensaje = string.Empty;
        if (_ultimoGanado)
        {
            mensaje = Config.ConfigActual.config.GetJugadaPositiva();
            // A won shooting play (gol 1) that produced no goal shows the line's fallogol text.
            if (_ultimaJugada.gol == 1 && !_golPropio)
            {
                mensaje = _lineaPartidoActual.fallogol;
            }
        }
        else
        {
            mensaje = Config.ConfigActual.config.GetJugadaNegativa();
        }

        yield return new WaitForSeconds(LimpiarInterfazBotones());

        if (_ultimoGanado)
        {
            NGUITools.PlaySound(SonidoAplausos, 0.5f);
        }
        else
        {
            NGUITools.PlaySound(SonidoFallo, 0.5f);
        }
        // The success banner is skipped for a won shooting play, because its goal or save follows.
        if (!ultimaJugadaPropia || !_ultimoGanado)
        {
            UIExito.MostrarExito(mensaje.ToUpper(), _ultimoGanado ? ColorVictoria : ColorDerrota);
            yield return new WaitForSeconds(DuracionMensajeExito);
            yield return new WaitForSeconds(UIExito.OcultarExito(true));
            UIExito.OcultarExito(false);
        }

        // When the play was lost, the follow-up sequence comes from the rival's side, with the
        // attack flag and the anchor mirrored.
        bool es_rival = !_ultimoGanado;
        bool ataque_calculado = es_rival ? !_ultimaAtaque : _ultimaAtaque;
        RetosPlayer.AnclasJugada _anclaTrans = GetAnclaTrans(_anclaPrejugada, es_rival);

        // Buscar si hay alguna secuencia específica
        SceneSequencer.Sequence[] sequences = _sceneSequencer.GetSequences(_anclaTrans, esc.escena, ataque_calculado);
        if (sequences != null && sequences.Length > 0)
        {
            SceneSequencer.Sequence seq = sequences[UnityEngine.Random.Range(0, sequences.Length)];
            IEnumerator rutina_seq = RutinaSequencePlayer(seq.Escenas, es_rival);
            if (rutina_seq != null)
            {
                yield return rutina_seq.Current;
                while (rutina_seq.MoveNext())
                {
                    yield return rutina_seq.Current;
                }
            }
        }

        // With no goal, a keeper save closes the play.
        if (!_ultimoGol)
        {
            IEnumerator rutina_gol_fallado = RutinaGolFallido();
            if (rutina_gol_fallado != null)
            {
                yield return rutina_gol_fallado.Current;
                while (rutina_gol_fallado.MoveNext())
                {
                    yield return rutina_gol_fallado.Current;
                }
            }
        }
    }

    private IEnumerator RutinaGolFallido()
    {
        string tipoJugada = UnityEngine.Random.Range(0f, 1f) > 0.5f ? "punyos" : "palomita";
        _retosPlayer.LoadEscena("jugada", tipoJugada, RetosPlayer.AnclasJugada.CENTRO, false, false, 0.75f, false);

        string texto = "escena_parada_" + tipoJugada;

        yield return new WaitForSeconds(0.75f);
        UIMensajes.MostrarMensaje(I18N.GetString(texto).ToUpper(), true);
        NGUITools.PlaySound(SonidoFallo);
        yield return new WaitForSeconds(1.55f);
        UIMensajes.OcultarMensaje();
    }

    private IEnumerator RutinaEventoInicial(Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla)
    {
        yield return new WaitForSeconds(BlackFaderBack.Fade(true, 1f, 1.0f, 0.1f, false));

        _retosPlayer.LoadEscena("saque", "inical", RetosPlayer.AnclasJugada.CENTRO, false, false, FactorAnimacionGlobal, false);

        FadeIn();
        
        UIMensajes.MostrarMensaje(linea.textofijo.ToUpper(), true);

        yield return new WaitForSeconds(RetardoInicialInterfaz - 0.5f);
        UIMensajes.OcultarMensaje();

        NGUITools.PlaySound(SonidoPitoInicial, 0.5f);

        AnimarInterfazReloj(true, true);
        AnimarInterfazSuperior(true, true);
        ActualizarMarcadorGol(_golesAFavor, _golesEnContra);
        UIBotones.MostrarMarcadorTiempo(false);

        ActualizarDatosJugadores();
    }

    private float AnimarRelojPartido(bool direccion)
    {
        return UtilidadesNGUI.PlayAllTweens(ContenedorReloj, !direccion, false);
    }

    private int MinutoUltimaAccion(bool golpropio)
    {
        int evento = _numeroEvento;
        if (evento < _partido.partido.Length)
        {
            Retos.LineaPartido linea = _partido.partido[evento];
            // For an own goal, step back over playable lines to the minute of the last fixed line.
            // A fixed line must exist before the current one.
            if (golpropio)
            {
                while (linea.EsJugable)
                {
                    evento--;
                    linea = _partido.partido[evento];
                }
                return linea.minuto;
            }
            else
            {
                return linea.minuto;
            }
        }

        // Past the last line this returns 0.
        return 0;
    }

    private IEnumerator ContadorRelojPartido()
    {
        _cuentaMinutos = true;
        int inicio = _minutoAnterior;
        int fin = _minutoActual;
        int total = _minutoActual - _minutoAnterior;
        // Spreads the minute count over _tiempoReloj. Example: 10 to 20 in 0.1 s waits 0.01 s per
        // minute and shows 10 through 20.
        if (total > 0 && _tiempoReloj > 0f)
        {
            float interval = (_tiempoReloj / total);

            for (int i = inicio; i <= fin; i++)
            {
                TemporizadorPartido.text = string.Format("{0}'", i);
                yield return new WaitForSeconds(interval);
            }
        }
        else
        {
            // With no time or no progress, the clock jumps straight to the current minute.
            TemporizadorPartido.text = string.Format("{0}'", _minutoActual);
        }
        _cuentaMinutos = false;
    }

    private IEnumerator RutinaEventoFijo(Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla)
    {
        yield return new WaitForSeconds(FadeOut());

        _retosPlayer.LoadEscena("prejugada", "bucle", RetosPlayer.AnclasJugada.CENTRO, false, false, FactorAnimacionGlobal, true);

        AnimarRelojPartido(true);
        UIBotones.Animar(false);
        float t_fade = BlackFaderBack.Fade(true, 1f, 0.7f, 0.25f, false);

        yield return new WaitForSeconds(t_fade);
        yield return new WaitForSeconds(TiempoMensajeFijo);
        FadeIn();
        
        UIBotones.MostrarMarcadorTiempo(false);

        UIExito.OcultarExito(false);
    }

    private IEnumerator RutinaMarcadorGol(bool ganado)
    {
        float t_interfaz = AnimarInterfazSuperior(true, false);
        yield return new WaitForSeconds(t_interfaz);

        UIAlphaFader faderBrillo = null;
        if (ganado)
        {
            faderBrillo = BrilloGolJugador;
            NGUITools.SetActive(BrilloGolOponente.gameObject, false);
        }
        else
        {
            faderBrillo = BrilloGolOponente;
            NGUITools.SetActive(BrilloGolJugador.gameObject, false);
        }

        NGUITools.SetActive(faderBrillo.gameObject, true);
        float t_fadein = faderBrillo.Fade(true, 0f, 1f, TiempoFadeBrillo, false);

        yield return new WaitForSeconds(t_fadein);
        
        // The score label changes at the peak of the glow.
        ActualizarMarcadorGol(_golesAFavor, _golesEnContra);

        float t_fadeout = faderBrillo.Fade(true, 1f, 0f, TiempoFadeBrillo, true);
        yield return new WaitForSeconds(t_fadeout);
    }

    /// <summary>
    /// Rutina para cada gol que realiza el jugador
    /// </summary>
    /// <returns>The gol.</returns>
    /// <param name="linea">Linea.</param>
    /// <param name="ancla">Ancla.</param>
    /// <param name="escenagol">If set to <c>true</c> escenagol.</param>
    private IEnumerator RutinaGol(Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla, bool escenagol, int tipo_gol)
    {
        UIBotones.MostrarMarcadorTiempo(false);
        UIBotones.OcultarIconosAccion();
        UIBotones.Animar(false);

        float FactorVelocidad = 1f;
        float FactorVelocidadPrevia = 0.8f;

        // escenagol plays a ball flight scene and then a net hit. tipo_gol 1 or more plays net
        // clip gol_red{tipo_gol} directly. Otherwise only the flash plays.
        if (escenagol)
        {
            // Esperar a que la oscuridad caiga
            yield return new WaitForSeconds(FadeOut());

            string lado = UnityEngine.Random.Range(0, 2) > 0 ? "izq" : "der";
            // One of four finishes, with the side chosen at random.
            int tipo = UnityEngine.Random.Range(0, 4);
            string[] tipos = { "ar", "larguero", "palo", "pic" };
            string tipo_str = tipos[tipo];
            string escena = string.Format("gol_{0}_{1}", lado, tipo_str);
            
            // Cargar escena de la pelota
            _retosPlayer.LoadEscena("jugada", escena, RetosPlayer.AnclasJugada.CENTRO, false, false, FactorVelocidadPrevia, false);
            FadeIn();

            // Esperar a que finalice y sonido
            yield return new WaitForSeconds(0.8f / FactorVelocidadPrevia);

            if (SonidoGol != null && _ultimoGanado)
            {
                NGUITools.PlaySound(SonidoGol, 0.65f);
            }
            else
            {
                NGUITools.PlaySound(SonidoGolOponente, 0.4f);
            }

            // Ocultar las redes de la portería del estadio
            MostrarPorteriaEstadio(false);

            // Cargar escena del impacto en la porteria
            int numgol = UnityEngine.Random.Range(1, 4);

            // Net clips 1 to 3, since the Range upper bound is exclusive.
            _retosPlayer.LoadEscena("jugada", "gol_red" + numgol, 
                RetosPlayer.AnclasJugada.CENTRO, !_ultimoGanado, false, FactorVelocidad, false);

            // Esperar
            yield return new WaitForSeconds(1.25f / FactorVelocidad);
        }
        else if (tipo_gol >= 1)
        {
            if (SonidoGol != null && _ultimoGanado)
            {
                NGUITools.PlaySound(SonidoGol, 0.65f);
            }
            else
            {
                NGUITools.PlaySound(SonidoGolOponente, 0.4f);
            }

            // Ocultar las redes de la portería del estadio
            MostrarPorteriaEstadio(false);

            // Cargar escena del impacto en la porteria
            _retosPlayer.LoadEscena("jugada", "gol_red" + tipo_gol, 
                RetosPlayer.AnclasJugada.CENTRO, false, false, FactorVelocidad, false);

            FadeIn();
            // Esperar
            yield return new WaitForSeconds(1.25f / FactorVelocidad);
        }

        yield return new WaitForSeconds(WhiteFaderFront.Fade(true, 0f, 1f, FlashGolAtaque, false));
        bool show_ball = escenagol || (tipo_gol >= 1);
        // The background dims to 0.25 when a ball scene is visible and goes fully dark otherwise.
        BlackFaderBack.Fade(true, 0f, show_ball ? 0.25f : 1f, FlashGolAtaque, false);

        if (!show_ball)
        {
            if (SonidoGol != null && _ultimoGanado)
            {
                NGUITools.PlaySound(SonidoGol);
            }
            else
            {
                NGUITools.PlaySound(SonidoGolOponente, 0.5f);
            }
        }

        string mensaje_gol = "NO HAY GOLES, ELIMINAR ESCENA";
        string jugador = "GUMERSINDO";
        // Message choice: scripted GOL lines use the line text, other lines a generic text, and
        // own goals without a line the user's name. $1 in the text is replaced by jugador.
        if (_ultimoGol)
        {
            if (_ultimoGanado)
            {
                if (linea != null)
                {
                    if (linea.tipo == Retos.TipoLinea.GOL)
                    {
                        mensaje_gol = linea.afavor.ToUpper();
                    }
                    else
                    {
                        mensaje_gol = I18N.GetString("retos_gol_generico").ToUpper();
                    }
                    jugador = string.Empty;
                }
                else
                {
                    mensaje_gol = I18N.GetString("retos_gol_de").ToUpper();
                    jugador = "JUGADOR";
                    if (Config.ConfigActual != null)
                    {
                        jugador = Config.ConfigActual.cuenta.nombreusuario;
                    }
                }
            }
            else
            {
                mensaje_gol = I18N.GetString("retos_gol_rival").ToUpper();
                if (linea != null)
                {
                    mensaje_gol = linea.encontra.ToUpper();
                }
                jugador = string.Empty;
                // The rival's name is shown only for career or league matches.
                if (Retos.isDeCarrera || Retos.IdLiga > 0)
                {
                    jugador = Retos.RivalSeleccionado.nombre.ToUpper();
                }
            }
        }

        yield return new WaitForSeconds(FlashGolSostenido);
        WhiteFaderFront.Fade(true, 1f, 0f, FlashGolDecay, true);
        yield return new WaitForSeconds(FlashGolDecay);

        if (_ultimoGanado)
        {
            // Own goals use the minute of the action that produced them, while rival goals use the
            // current minute.
            int minutoFinal = MinutoUltimaAccion(_golPropio);
            MostrarGol(mensaje_gol.Replace("$1", jugador).ToUpper(), ColorVictoria, true, minutoFinal, jugador);
            Retos.HistorialGolesActual.AddGol(jugador, minutoFinal, true, _golPropio);
        }
        else
        {
            Retos.HistorialGolesActual.AddGol(jugador, _minutoActual, false, false);
            UIExito.MostrarExito(mensaje_gol.Replace("$1", jugador).ToUpper(), ColorDerrota);
        }


        UIBotones.MostrarMarcadorTiempo(false);

        // Esperar, animar logotipo partido
        StartCoroutine(RutinaMarcadorGol(_ultimoGanado));

        // The score routine runs in parallel, and the banner stays up for TiempoDuracionGol - 0.5
        // s.
        yield return new WaitForSeconds(TiempoDuracionGol - 0.5f);
        OcultarGol(true);
        UIExito.OcultarExito(true);

        if (show_ball)
        {
            yield return new WaitForSeconds(FadeOut());
        }

        OcultarGol(false);
        UIExito.OcultarExito(false);

        // Clears the pending goal so the next GOL line does not replay it.
        _ultimoGol = false;
        MostrarPorteriaEstadio(true);
    }

    /// <summary>
    /// Representa la rutina del gol cuando el jugador gana el balón a la olla
    /// </summary>
    private IEnumerator RutinaEventoGolOlla()
    {
        UIBotones.MostrarMarcadorTiempo(false);
        UIBotones.OcultarIconosAccion();
        UIBotones.Animar(false);

        yield return new WaitForSeconds(WhiteFaderFront.FadeFromCurrent(true, 1.0f, FlashGolAtaque, false));
        BlackFaderBack.FadeFromCurrent(true, 0.25f, FlashGolAtaque, false);

        NGUITools.PlaySound(SonidoGol);

        string mensaje_gol = "NO HAY GOLES, ELIMINAR ESCENA";
        string jugador = "GUMERSINDO";
        mensaje_gol = I18N.GetString("retos_gol_de").ToUpper();
        jugador = "JUGADOR";
        if (Config.ConfigActual != null)
        {
            jugador = Config.ConfigActual.cuenta.nombreusuario;
        }

        yield return new WaitForSeconds(FlashGolSostenido);

        // Ocultar las redes de la portería del estadio
        MostrarPorteriaEstadio(false);

        // Cargar escena del impacto en la porteria
        _retosPlayer.LoadEscena("jugada", "gol_red2", RetosPlayer.AnclasJugada.CENTRO, false, false, 1f, false);

        yield return new WaitForSeconds(WhiteFaderFront.FadeFromCurrent(true, 0f, FlashGolDecay, true));
        // Uses the minute of the last fixed line when _golPropio is set, and the current line's
        // minute otherwise.
        int minutoFinal = MinutoUltimaAccion(_golPropio);
        MostrarGol(mensaje_gol.Replace("$1", jugador).ToUpper(),
            ColorVictoria, true, minutoFinal, jugador);
        Retos.HistorialGolesActual.AddGol(jugador, minutoFinal, true, _golPropio);

        UIBotones.MostrarMarcadorTiempo(false);
        StartCoroutine(RutinaMarcadorGol(true));

        yield return new WaitForSeconds(TiempoDuracionGol);

        OcultarGol(true);
        yield return new WaitForSeconds(0.25f);
        OcultarGol(false);

        yield return new WaitForSeconds(FadeOut());
        MostrarPorteriaEstadio(true);
    }

    private IEnumerator RutinaEventoGolPenalty(int numero_penalti, bool muerte_subita, bool tanda_penaltis)
    {
        UIBotones.MostrarMarcadorTiempo(false);
        UIBotones.OcultarIconosAccion();
        UIBotones.Animar(false);

        NGUITools.PlaySound(SonidoGol);

        yield return new WaitForSeconds(WhiteFaderFront.FadeFromCurrent(true, 1.0f, FlashGolAtaque, false));
        BlackFaderBack.FadeFromCurrent(true, 0.25f, FlashGolAtaque, false);

        string mensaje_gol = "NO HAY GOLES, ELIMINAR ESCENA";
        string jugador = "GUMERSINDO";
        mensaje_gol = I18N.GetString("retos_gol_de").ToUpper();
        jugador = "JUGADOR";
        if (Config.ConfigActual != null)
        {
            jugador = Config.ConfigActual.cuenta.nombreusuario;
        }

        yield return new WaitForSeconds(FlashGolSostenido);

        // Ocultar las redes de la portería del estadio
        MostrarPorteriaEstadio(false);

        // Cargar escena del impacto en la porteria
        _retosPlayer.LoadEscena("jugada", "gol_red2", RetosPlayer.AnclasJugada.CENTRO, false, false, 1f, false);

        yield return new WaitForSeconds(WhiteFaderFront.FadeFromCurrent(true, 0f, FlashGolDecay, true));

        // Animar gol
        MostrarGol(mensaje_gol.Replace("$1", jugador).ToUpper(), ColorVictoria, true, 99, jugador);

        // Esperar, animar logotipo partido
        yield return new WaitForSeconds(RetardoGolMarcador);

        UIBotones.MostrarMarcadorTiempo(false);
        // Shootout goals light the kicker's slot, while in-play penalty goals animate the score.
        if (tanda_penaltis)
        {
            if (!muerte_subita)
            {
                PenaltisJugador.Penaltis[numero_penalti].Ganar();
            }
            else
            {
                PenaltisJugador.MuerteSubita.Ganar();
            }
        }
        else
        {
            StartCoroutine(RutinaMarcadorGol(true));
        }

        yield return new WaitForSeconds(TiempoDuracionGol - 0.25f);
        OcultarGol(true);

        yield return new WaitForSeconds(FadeOut());
        MostrarPorteriaEstadio(true);
        OcultarGol(false);
    }

    private IEnumerator RutinaEventoFinal(Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla, bool balonalaolla)
    {
        yield return new WaitForSeconds(FadeOut());
        if (balonalaolla)
        {
            _retosPlayer.LoadEscena("prejugada", "olla", RetosPlayer.AnclasJugada.CENTRO, false, false, FactorAnimacionGlobal, false);
        }
        else
        {
            _retosPlayer.LoadEscenaRandom("final", RetosPlayer.AnclasJugada.CENTRO);
        }
        FadeIn();

        UIBotones.MostrarOpcion1(string.Empty);
        UIBotones.MostrarOpcion2(string.Empty);
        UIBotones.LimpiarRadiales(true);
        UIBotones.Animar(false);
        yield return new WaitForSeconds(0.5f);

        if (balonalaolla)
        {
            IEnumerator rutina_olla = RutinaBalonALaOlla();
            if (rutina_olla != null)
            {
                yield return rutina_olla.Current;
                while (rutina_olla.MoveNext())
                {
                    yield return rutina_olla.Current;
                }
            }
        }
        // A draw, including after an olla goal, goes to penalties only when the league sets
        // tocacopa.
        bool copa = DatosJugador.Jugador.liga != null && DatosJugador.Jugador.liga.tocacopa;
        bool penaltis = (_golesAFavor == _golesEnContra) && copa;
        if (penaltis)
        {
            IEnumerator rutina_penaltis = RutinaPenaltis();
            if (rutina_penaltis != null)
            {
                yield return rutina_penaltis.Current;
                while (rutina_penaltis.MoveNext())
                {
                    yield return rutina_penaltis.Current;
                }
            }
        }

        // The result is sent before the final whistle message, so the reply may arrive while the
        // message shows.
        EnviarDatosPartido();

        NGUITools.PlaySound(SonidoPitoFinal, 0.5f);
        string texto = string.Empty;
        if (!string.IsNullOrEmpty(linea.textofijo))
        {
            texto = linea.textofijo;
        }

        yield return new WaitForSeconds(UIMensajes.MostrarMensaje(texto.ToUpper(), true));

        yield return new WaitForSeconds(RetardoFinalInterfaz);

        // Waits for the clock count to finish before hiding the clock.
        while (_cuentaMinutos)
            yield return new WaitForEndOfFrame();

        AnimarInterfazSuperior(false, false);
        AnimarInterfazReloj(false, false);
        UIMensajes.OcultarMensaje();

        yield return new WaitForSeconds(0.5f);

        // Marks the match as done. SiguienteEvento then moves past the last index and FinalPartido
        // starts.
        _numeroEvento = _totalEventos;
    }

    private IEnumerator RutinaSiguienteEvento()
    {
        float tiempo_min_escena = 0f;
        float tiempo_reloj = 0f;
        _segundosEvento = 0f;
        _autoFail = false;
        // The first and last events get the longer minimum scene time, and all are shortened by
        // FactorAnimacionGlobal. Example: 5 / 1.33 ≈ 3.76 s.
        if (_numeroEvento == 0 || _numeroEvento == _totalEventos - 1)
        {
            tiempo_min_escena = SegundosEscenaInicial / FactorAnimacionGlobal;
        }
        else
        {
            tiempo_min_escena = SegundosEscena / FactorAnimacionGlobal;
        }

        tiempo_reloj = tiempo_min_escena;
        Retos.LineaPartido linea = _partido.partido[_numeroEvento];
        _lineaPartidoActual = linea;

        RetosPlayer.AnclasJugada ancla = _retosPlayer.GetAnclaRandom();
        // zona 0 means a random anchor. Otherwise the value is 1-based.
        if (linea.zona != 0)
        {
            ancla = (RetosPlayer.AnclasJugada)(linea.zona - 1);
        }

        _characterJugador.StopAllAnims();
        _characterOponente.StopAllAnims();
        UIBotones.MostrarMarcadorTiempo(false);
        float tiempo_inicial = Time.time;

        // Minuto actual para cada jugada menos la consejo que no la tiene
        if (linea.tipo != Retos.TipoLinea.CONSEJO)
        {
            // Consejo lines have no minute and leave the clock alone.
            _minutoAnterior = _minutoActual;
            _minutoActual = linea.minuto;
        }

        IEnumerator rutina = null;
        switch (linea.tipo)
        {
            case Retos.TipoLinea.FIJA:
                bool es_final = (_numeroEvento == _totalEventos - 1);
                if (_numeroEvento == 0)
                {
                    rutina = RutinaEventoInicial(linea, ancla);
                }
                else if (es_final)
                {
                    int diff_goles = _golesAFavor - _golesEnContra;
                    // The olla is offered on the final line when it is allowed and the player is
                    // level or one goal down.
                    bool globo = (_partido.probabilidadolla > 0) && ((diff_goles == 0) || (diff_goles == -1));
                    rutina = RutinaEventoFinal(linea, ancla, globo);
                    // On the final line the clock count finishes almost at once.
                    tiempo_reloj = 0.2f;
                }
                else
                {
                    rutina = RutinaEventoFijo(linea, ancla);
                }
                
                break;
            case Retos.TipoLinea.ACCION:
                tiempo_min_escena = 0f;
                tiempo_reloj = 0.1f;
                rutina = RutinaEventoAccion(linea, ancla);

                break;
            case Retos.TipoLinea.PENALTY:
                tiempo_min_escena = 0f;
                tiempo_reloj = 0.1f;
                rutina = RutinaLanzamientoPenaltis(0, null, false, false);

                break;
            case Retos.TipoLinea.FALTA:
                tiempo_min_escena = 0f;
                tiempo_reloj = 0.1f;
                rutina = RutinaLanzamientoFalta();

                break;
            case Retos.TipoLinea.CORNER:
                tiempo_min_escena = 0f;
                tiempo_reloj = 0.1f;
                rutina = RutinaLanzamientoCorner();

                break;
            case Retos.TipoLinea.GOL:
                // A GOL line only plays when the previous action produced a goal. Otherwise it
                // passes straight through.
                if (_ultimoGol)
                {
                    rutina = RutinaGol(linea, ancla, true, 0);
                    tiempo_reloj = 0.1f;
                }
                else
                {
                    tiempo_min_escena = 0f;
                    tiempo_reloj = 0.1f;
                }
                break;
            case Retos.TipoLinea.CONSEJO:
                rutina = RutinaEventoTutorial(linea);
                tiempo_min_escena = 0f;
                tiempo_reloj = 0.1f;

                break;
        }

        if (rutina != null)
        {
            // The clock is restarted by name so only one count runs at a time.
            _tiempoReloj = tiempo_reloj;
            StopCoroutine("ContadorRelojPartido");
            StartCoroutine("ContadorRelojPartido");
            yield return rutina.Current;
            while (rutina.MoveNext())
            {
                yield return rutina.Current;
            }
        }

        // Pads up to the minimum scene time. Interactive events set that time to 0.
        float tiempo_trans = Time.time - tiempo_inicial;
        float wait = tiempo_min_escena - tiempo_trans;
        if (wait >= 0f)
        {
            yield return new WaitForSeconds(wait);
        }

        SiguienteEvento();
    }

    private IEnumerator RutinaResultadoAccion()
    {
        _characterJugador.SetSkinOptions(_playerSkin);
        _characterOponente.SetSkinOptions(_opponentSkin);
        ActivarPulsosReloj(false);
        IEnumerator rutina = RutinaEventoFijoResultado(_lineaPartidoActual, RetosPlayer.AnclasJugada.CENTRO);
        if (rutina != null)
        {
            yield return rutina.Current;
            while (rutina.MoveNext())
            {
                yield return rutina.Current;
            }
        }

        // An own-play goal is animated after the result. SiguienteEvento then skips the GOL line
        // that follows.
        if (_golPropio)
        {
            rutina = RutinaGol(null, RetosPlayer.AnclasJugada.CENTRO, true, 0);
            yield return rutina.Current;
            while (rutina.MoveNext())
            {
                yield return rutina.Current;
            }
        }
        SiguienteEvento();
    }

    private IEnumerator FinalPartido()
    {
        // Waits for the server callback, whatever its result.
        while (!_partidoFinalizado)
        {
            yield return new WaitForEndOfFrame();
        }

        StateManager.Instance.LoadLevel("FinalReto");
    }
    #endregion

    #region EVENTOS
    private void ReproducirEventoActual()
    {
        _opcionEscogida = false;

        // Past the last event the match ends. Otherwise the running event routines are replaced.
        if (_numeroEvento >= _totalEventos)
        {
            StartCoroutine("FinalPartido");
        }
        else
        {
            // Stopping by name works only because these routines were started by name.
            StopCoroutine("RutinaResultadoAccion");
            StopCoroutine("RutinaSiguienteEvento");
            StartCoroutine("RutinaSiguienteEvento");
        }
    }

    private void ReproducirEventoAccion()
    {
        StopCoroutine("RutinaSiguienteEvento");
        StopCoroutine("RutinaResultadoAccion");
        StartCoroutine("RutinaResultadoAccion");
    }

    private void SiguienteEvento()
    {
        _numeroEvento++;
        if (_golPropio)
        {
            // The GOL line after an own-play goal was already shown, so it is skipped. A line must
            // exist after the current one.
            _lineaPartidoActual = _partido.partido[_numeroEvento];
            if (_golPropio && _lineaPartidoActual.tipo == Retos.TipoLinea.GOL)
            {
                _golPropio = false;
                _numeroEvento++;
            }
        }

        ReproducirEventoActual();
    }
    #endregion


    private void ActualizarDatosJugadores()
    {
        UIEscudoConfigurable imagenOponente = EscudoOponente.GetComponentInChildren<UIEscudoConfigurable>();
        UIEscudoConfigurable imagenJugador = EscudoJugador.GetComponentInChildren<UIEscudoConfigurable>();

        if (imagenJugador != null)
        {
            imagenJugador.ConfigurarMiEscudo();
        }

        if (imagenOponente != null)
        {
            if (Retos.DetallesRival != null)
            {
                // An image crest is preferred over a JSON crest.
                if (Retos.RivalSeleccionado.datosbaseequipo.imagenescudo != null)
                {
                    imagenOponente.Configurar(Retos.RivalSeleccionado.datosbaseequipo.imagenescudo);
                }
                else if (Retos.RivalSeleccionado.datosbaseequipo.jsonescudo != null)
                {
                    imagenOponente.Configurar(Retos.RivalSeleccionado.datosbaseequipo.jsonescudo);
                }
                else
                {
                    Debug.LogError("GUIJugarReto: Me falta un escudo de un rival");
                }
            }
            else
            {
                Debug.LogError("GUIJugarReto: Me falta un escudo de un rival");
            }
        }
    }

    private void ActualizarMarcadorGol(int favor, int contra)
    {
        string label_text = favor.ToString();
        // Tweens only on change, so repeated updates do not pulse the label.
        if (label_text.CompareTo(LabelGolesJugador.text) != 0)
        {
            UtilidadesNGUI.PlayAllTweens(LabelGolesJugador.gameObject, true, true);
            LabelGolesJugador.text = favor.ToString();
        }

        label_text = contra.ToString();
        if (label_text.CompareTo(LabelGolesOponente.text) != 0)
        {
            UtilidadesNGUI.PlayAllTweens(LabelGolesOponente.gameObject, true, true);
            LabelGolesOponente.text = contra.ToString();
        }
    }

    #region PENALTI_Y_FALTA
    private void MostrarOpcionPenaltiIzquierdo()
    {
        Config.Jugada jug = null;
        UIBotones.MostrarJugadaBoton1(I18N.GetString("retos_penalti_izquierdo").ToUpper(), jug, UIBotones.IconoPenaltyIzquierda);
    }

    private void MostrarOpcionesJugada2(Retos.LineaPartido linea, Dictionary<int, Config.Jugada> jugadas)
    {
        // Option ids must exist in the jugada dictionary, otherwise the lookup throws.
        int opcion = linea.acciones.idjugada2.idjugada;
        Config.Jugada jugada = (jugadas[opcion]);
        UIBotones.MostrarJugadaBoton2(linea.acciones.idjugada2.nombre, jugada, jugada.imagen);
    }

    private void MostrarOpcionesJugada1(Retos.LineaPartido linea, Dictionary<int, Config.Jugada> jugadas)
    {
        int opcion = linea.acciones.idjugada1.idjugada;
        Config.Jugada jugada = (jugadas[opcion]);
        UIBotones.MostrarJugadaBoton1(linea.acciones.idjugada1.nombre, jugada, jugada.imagen);
    }

    private void MostrarOpcionPenaltiDerecho()
    {
        Config.Jugada jug = null;
        UIBotones.MostrarJugadaBoton2(I18N.GetString("retos_penalti_derecho").ToUpper(), jug, UIBotones.IconoPenaltyDerecha);
    }

    private void MostrarOpcionFaltaDerecha()
    {
        Config.Jugada jug = null;
        UIBotones.MostrarJugadaBoton2(I18N.GetString("retos_falta_potencia").ToUpper(), jug, UIBotones.IconoFaltaPotencia);
    }

    private void MostrarOpcionFaltaIzquierda()
    {
        Config.Jugada jug = null;
        UIBotones.MostrarJugadaBoton1(I18N.GetString("retos_falta_precision").ToUpper(), jug, UIBotones.IconoFaltaPrecision);
        UIBotones.MostrarPrecisionFalta(true);
        UIBotones.AnimarPrecisionFalta(true);
    }
    #endregion


    void MostrarTienda()
    {
        // Opening the shop guarantees the olla hits (see RutinaBalonALaOlla) and pauses its
        // countdown.
        _seMostroTienda = true;
        _compraActiva = true;
        NGUITools.SetActive(VentanaCompra, true);
        VentanaCompra.BroadcastMessage("OnConfigurar", SendMessageOptions.DontRequireReceiver);
    }

    void OcultarTienda() 
    {
        NGUITools.SetActive(VentanaCompra, false);
        _compraActiva = false;
        ActualizarBotonOlla();
    }

    void OnBalonALaOlla() 
    {
        // With enough shields the throw is made, otherwise the shop opens.
        if (DatosJugador.Jugador.recursos.escudos >= _partido.escudosolla)
        {
            _balonALaOllaSeleccionado = true;
        }
        else 
        {
            MostrarTienda();
        }
    }

    void OnBalonALaOllaVideo()
    {
        // Only one video per match.
        if (!_videoshown)
        {
            DateTime currentTimestamp = DateTime.UtcNow;

            // Seconds since the Unix epoch, in UTC.
            TimeSpan span = (currentTimestamp - new DateTime(1970, 1, 1, 0, 0, 0, 0));

            long span_int = (long)span.TotalSeconds;
            _videoTimestamp = span_int;
            // Pauses the olla countdown until the ad callback arrives.
            _compraActiva = true;

            var options = new ShowOptions
            {
                resultCallback = OnFinalizarVideoAd
            };

            PRINOTRAUnityAds.instance.ShowVideoRewardedAd(options);
        }
    }

    private void ActualizarBotonOlla() 
    {
        string texto_boton = "balonalaolla_comprar";
        if (DatosJugador.Jugador.recursos.escudos >= _partido.escudosolla)
        {
            texto_boton = "balonalaolla_lanzar";
        }

        UIBalonOlla.LabelBoton.text = I18N.GetString(texto_boton).ToUpper();
        UIBalonOlla.LabelBotonVideo.text = I18N.GetString("gratis").ToUpper();
    }

    void OnFinalizarVideoAd(ShowResult result)
    {
        // Any ad result resumes the countdown.
        _compraActiva = false;

        switch (result)
        {
            case ShowResult.Failed:
                GA.API.Design.NewEvent("Video:Fallido:Escudos");
                PRINOTRADebug.LogWarning("OnFinalizarVideoAd: Ad failed !");
                break;
            case ShowResult.Finished:
                GA.API.Design.NewEvent("Video:Mostrado:Escudos");
                GA.API.Design.NewEvent("Video:Terminado:Escudos");
                // Sólo un vídeo visto entero paga el lanzamiento (EnviarDatosPartido no cobra entonces los escudos)
                _videoshown = true;
                _balonALaOllaSeleccionado = true;
                break;
            case ShowResult.Skipped:
                GA.API.Design.NewEvent("Video:Mostrado:Escudos");
                GA.API.Design.NewEvent("Video:Saltado:Escudos");
                break;
        }
    }

    void IronSourceVideoRewardedCallback(IronSourcePlacement placement)
    {
        // The IronSource callbacks map onto the same results as the ad callback.
        OnFinalizarVideoAd(ShowResult.Finished);
    }

    void IronSourceVideoClosedCallback()
    {
        OnFinalizarVideoAd(ShowResult.Skipped);
    }

    #region CONTROL_RESULTADOS
    private string ObtenerHashSolucion(int id_rival, int id_personaje, int id_jugada, int id_opcion, int ganador)
    {
        // The key "rival_personaje_jugada_opcion_ganador" is hashed with ComunRed.Md5Sum.
        string key = string.Format("{0}_{1}_{2}_{3}_{4}", id_rival, id_personaje, id_jugada, id_opcion, ganador);
        return ComunRed.Md5Sum(key);
    }

    private bool ComprobarGanadorAccion(Retos.LineaPartido linea, int id_opcion, float tiempo_respuesta, float bonus_precision, out int diferencia, bool autofail)
    {
        diferencia = 0;

        if (linea.tipo == Retos.TipoLinea.ACCION)
        {
            // bonus_precision arrives as a percent and becomes a factor, so 80 becomes 0.8.
            // Matches with precision 0 ignore it.
            if (_partido.precision == 0)
            {
                bonus_precision = 1f;
            }
            else
            {
                bonus_precision = bonus_precision / 100f;
            }

            int j1o1, j2o1, j1o2, j2o2;
            int valor_opcion = 0;
            int valor_rival = 0;

            j1o1 = Mathf.RoundToInt(linea.acciones.jugador11);
            j2o1 = Mathf.RoundToInt(linea.acciones.jugador21);
            j1o2 = Mathf.RoundToInt(linea.acciones.jugador12);
            j2o2 = Mathf.RoundToInt(linea.acciones.jugador22);
            {
                if (id_opcion == 0)
                {
                    valor_opcion = j1o1;
                    valor_rival = j2o1;
                }
                else
                {
                    valor_opcion = j1o2;
                    valor_rival = j2o2;
                }

                // Worked example: own value 40 at factor 0.8 gives 32. A 10% time bonus adds 3 for
                // 35, and button precision 60 adds 3 for 38. Against a rival value of 35,
                // diferencia is 3, a win.
                valor_opcion = Mathf.RoundToInt(valor_opcion * bonus_precision);
                _puntuacionPrecision = valor_opcion;

                if (Config.ConfigActual == null)
                {
                    PRINOTRADebug.LogError("No pude obtener la configuracion actual !");
                    return false;
                }
                float bonus_tiempo = Config.ConfigActual.config.GetBonusTiempo(tiempo_respuesta);

                valor_opcion += Mathf.RoundToInt((bonus_tiempo / 100f) * valor_opcion);
                // Holds the value after the time bonus, not the bonus alone.
                _puntuacionBonusTiempo = valor_opcion;

                // Flat extra points by button precision: above 90 adds 5, above 50 adds 3, above
                // 20 adds 1.
                if (UIBotones.GetPrecision() > 90.0f)
                {
                    valor_opcion += 5;
                }
                else if (UIBotones.GetPrecision() > 50.0f)
                {
                    valor_opcion += 3;
                }
                else if (UIBotones.GetPrecision() > 20.0f)
                {
                    valor_opcion += 1;
                }

                diferencia = valor_opcion - valor_rival;
                _puntuacionRival = valor_rival;

                // Autofail still returns diferencia, which feeds the goal chance, but the action
                // is lost.
                if (autofail)
                {
                    Debug.Log("Autofail is true !");
                    _puntuacionBonusTiempo = 0;
                    _puntuacionPrecision = 0;
                    return false;
                }

                // A tie goes to the player.
                return (diferencia >= 0);
            }
        }
        else
        {
            PRINOTRADebug.LogError("ComprobarGanadorAccion: La linea no es de tipo accion " + linea.tipo);
            return false;
        }
    }

    private bool ComprobarTandaPenaltis(int penaltis_por_jugador, int favor, int lanzados_favor, int contra, int lanzados_contra)
    {
        // Comprobar ganador anticipado a favor
        if ((penaltis_por_jugador - lanzados_favor) + favor < contra)
        {
            // The player cannot catch up even by scoring every remaining kick. Example: 5 each,
            // player 1 goal from 4 kicks, rival 3 goals: (5 - 4) + 1 = 2 < 3.
            return true;
        }

        // Comprobar ganador anticipado en contra
        if ((penaltis_por_jugador - lanzados_contra) + contra < favor)
        {
            // The same check with the roles swapped.
            return true;
        }

        return false;
    }

    private bool ComprobarMarcaPenalti(bool propio, int penalti, Jugador_Habilidades hab_jugador, Jugador_Habilidades hab_rival, bool muerte_subita)
    {
        // One coin flip serves sudden death, slot 4, and the choice of skill in slot 1.
        bool tope_random = (UnityEngine.Random.Range(0, 2) > 0);
        Debug.Log("Comprueba penalti " + penalti + " propio " + propio);

        if (muerte_subita)
        {
            return tope_random;
        }

        // Regular kicks 0..4 each compare a different skill, and ties favour the kicker. Any other
        // slot misses.
        switch (penalti)
        {
            case 0:
                // ataque
                return propio ? ((hab_jugador.ataque >= hab_rival.defensa)) : ((hab_rival.ataque >= hab_jugador.defensa));
            case 1:
                // técnica
                if (propio)
                {
                    return tope_random ? (hab_jugador.tecnica >= hab_rival.tecnica) : (hab_jugador.tecnica >= hab_rival.velocidad);
                }

                return tope_random ? (hab_rival.tecnica >= hab_jugador.tecnica) : (hab_rival.tecnica >= hab_jugador.velocidad);
            case 2:
                // velocidad
                return propio ? hab_jugador.velocidad >= hab_rival.velocidad : hab_rival.velocidad >= hab_jugador.velocidad;
            case 3:
                // mancha
                return propio ? hab_jugador.CalcularTotalPuntosRepartidos() >= hab_rival.CalcularTotalPuntosRepartidos(): hab_rival.CalcularTotalPuntosRepartidos() >= hab_jugador.CalcularTotalPuntosRepartidos();
            case 4:
                // suerte
                return tope_random;
        }

        return false;
    }

    /// <summary>
    /// Comprueba si le toca lanzar al jugador
    /// </summary>
    /// <returns><c>true</c>, if lanzamiento propio was comprobared, <c>false</c> otherwise.</returns>
    /// <param name="propio">If set to <c>true</c> propio.</param>
    /// <param name="penalti">Penalti.</param>
    private bool ComprobarLanzamientoPropio(bool propio, int penalti, bool muerte_subita)
    {
        bool lanza = false;

        if (muerte_subita)
        {
            // In sudden death the player takes every one of their own kicks.
            return propio;
        }

        // Comprobar si en la próxima ronda lanza el jugador
        if (propio && !_jugadorLanzoPenalti)
        {
            // The player kicks if scoring now, with the rival's next kick counted as taken, would
            // end the shootout early.
            if (ComprobarTandaPenaltis(5, _penaltisAFavor + 1, _penaltisLanzadosFavor + 1, _penaltisEnContra, _penaltisLanzadosContra + 1))
            {
                lanza = true;
            }

            // The player also kicks if missing now while the rival scores next would end it.
            if (ComprobarTandaPenaltis(5, _penaltisAFavor, _penaltisLanzadosFavor + 1, _penaltisEnContra + 1, _penaltisLanzadosContra + 1))
            {
                lanza = true;
            }
        }

        return lanza;
    }

    private void SetResultadoPartido(ErrorRedBase error, Retos.RecompensaPartidoBase status)
    {
        // Set first so that FinalPartido moves on even on error.
        _partidoFinalizado = true;
        if (error.isOK)
        {
            if (status != null)
            {
                Retos.ResultadoPartido = status;
                DatosJugador.ObtenerDatosJugador().SetResultadoPartido(status);

                // Limpiar el PlayerPref que impide relanzar la minicarrera (por caerse el juego) una vez completada
                PlayerPrefs.DeleteKey("PartidoRetoActual");
                // Limpiar el PlayerPref que impide relanzar el boss (por caerse el juego) una vez completado
                PlayerPrefs.DeleteKey("PartidoBossActual");

                // Ha habido goles en el partido
                SocialManager soc = SocialManager.Instance;
                if (Retos.HistorialPartido.golescontra < Retos.HistorialPartido.golesfavor)
                {
                    // Ganamos a traves de la carrera
                    if (Retos.isDeCarrera)
                    {
                        soc.ReportProgressFromApis("achievement_fama_mundial_i", 1, null);
                        soc.ReportProgressFromApis("achievement_fama_mundial_ii", 1, null);
                        soc.ReportProgressFromApis("achievement_fama_mundial_iii", 1, null);
                        soc.UnlockAchievementFromApis("achievement_famous", null);
                    }
                    else
                    {
                        //Jugamos un partido directo
                        soc.ReportProgressFromApis("achievement_maestro_del_1_contra_1_i", 1, null);
                        soc.ReportProgressFromApis("achievement_maestro_del_1_contra_1_ii", 1, null);
                        soc.ReportProgressFromApis("achievement_maestro_del_1_contra_1_iii", 1, null);
                    }

                    //Incrementamos los reportes de victorias consecutivos (se resetean en derrota o empate)
                    int vc = MonoSingleton<SessionVariables>.Instance.Get<int>("retos_victoriasconsecutivas_logro");
                    vc++;
                    // The third consecutive win in the session unlocks the achievement. Draws and
                    // losses reset the count.
                    if (vc == 3)
                    {
                        soc.UnlockAchievementFromApis("achievement_without_opponent", null);
                    }
                    MonoSingleton<SessionVariables>.Instance.Set("retos_victoriasconsecutivas_logro", vc);
                }
                else
                {
                    //Reseteo la variable en derrota o empate
                    MonoSingleton<SessionVariables>.Instance.Set("retos_victoriasconsecutivas_logro", 0);
                }
            }
            else
            {
                PRINOTRADebug.LogError("SetResultadoPartido: null data !");
            }
        }
        else
        {
            PRINOTRADebug.LogError(string.Format("Error resolviendo partido ({1}): {0}", error.codigo, error.mensaje));
        }
    }

    private void SetResultadoPartidoLiga(ErrorRedBase error, Liga.DatosAvanceJornada datosJornada)
    {
        _partidoFinalizado = true;
        if (error.isOK)
        {
            Retos.ResultadoPartido = (datosJornada.recompensas != null) ? datosJornada.recompensas : new Retos.RecompensaPartidoBase();
            // League standings count shootout goals together with match goals.
            DatosJugador.Jugador.liga.AvanzarJornada(Retos.HistorialPartido.golesfavor + Retos.HistorialPartido.penaltisfavor,
                Retos.HistorialPartido.golescontra + Retos.HistorialPartido.penaltiscontra,
                datosJornada);
            DatosJugador.ObtenerDatosJugador().SetResultadoPartido(datosJornada.recompensas);

            // Trofeo+medallas
            SocialManager soc = SocialManager.Instance;
            if (Retos.HistorialPartido.golescontra < Retos.HistorialPartido.golesfavor)
            {
                //Champion spirit
                soc.ReportProgressFromApis("achievement_espritu_de_campen_i", 1, null);
                soc.ReportProgressFromApis("achievement_espritu_de_campen_ii", 1, null);
                soc.ReportProgressFromApis("achievement_espritu_de_campen_iii", 1, null);

                //Incrementamos los reportes de victorias consecutivos (se resetean en derrota o empate)
                int vc = MonoSingleton<SessionVariables>.Instance.Get<int>("retos_victoriasconsecutivas_logro");
                vc++;
                if (vc == 3)
                {
                    soc.UnlockAchievementFromApis("achievement_without_opponent", null);
                }

                MonoSingleton<SessionVariables>.Instance.Set("retos_victoriasconsecutivas_logro", vc);
            }
            else
            {
                //Reseteo la variable en derrota o empate
                MonoSingleton<SessionVariables>.Instance.Set("retos_victoriasconsecutivas_logro", 0);

                if (Retos.HistorialPartido.golescontra > Retos.HistorialPartido.golesfavor)
                {
                    soc.UnlockAchievementFromApis("achievement_learn_to_fall", null);
                }
            }

            // The saved copy is removed only on success and stays after an error.
            PlayerPrefs.DeleteKey("PartidoLigaActual");
        }
        else
        {
            PRINOTRADebug.LogError(string.Format("Error resolviendo partido de liga ({1}): {0}", error.codigo, error.mensaje));
        }
    }

    private string CalcularResultadoCifrado()
    {
        string cad_resultado = "{0}_{1}:{2}_{3}:{4}";
        int idpartido = Retos.PartidoJugado.idpartido;
        // The format is idpartido_favor:contra_penfavor:pencontra, for example 123_2:1_0:0, and
        // the string is then encrypted.
        string resultado = string.Format(cad_resultado, idpartido, _golesAFavor, _golesEnContra, _penaltisAFavor, _penaltisEnContra);

        return PRINOTRA.CryptoManager.Encrypt(resultado, PRINOTRA.CryptoManager.GlobalKey); 

    }

    private string CalcularFirmaCifrada()
    {
        int idpartido = Retos.PartidoJugado.idpartido;
        string cad_firma = "{0}_{1}_{2}_{7}_{3}:{4}_{5}_{6}_{8}:{9}";
        // The placeholders fix the field order ({7} is idpartido). Changing the order changes the
        // hash.
        string firma = string.Format(cad_firma,
            PRINOTRA.CryptoManager.GlobalKey, Retos.RivalSeleccionado.idusuario, Config.Cuenta.idusuario,
            _golesAFavor, _golesEnContra, _eventosGanados, _eventosPerdidos, idpartido, _penaltisAFavor, _penaltisEnContra);
        return ComunRed.Md5Sum(firma);
    }

    void GuardarCifrado(string key, object obj)
    {
        string objJson = JsonWriter.Serialize(obj);
        string objCifrado = PRINOTRA.CryptoManager.Encrypt(objJson, PRINOTRA.CryptoManager.GlobalKey);
        PlayerPrefs.SetString(key, objCifrado);
        // Written to disk now rather than at quit.
        PlayerPrefs.Save();
    }

    private void EnviarDatosPartido()
    {
        // Clearing the flag here changes the balonalaolla value in the saved copy and in the
        // request.
        if (_videoshown && _balonALaOllaSeleccionado)
        {
            _balonALaOllaSeleccionado = false;
        }

        // Preparar datos
        Retos.DataSetPartido data = new Retos.DataSetPartido();
        data.ganadas = _eventosGanados;
        data.perdidas = _eventosPerdidos;
        data.golesfavor = _golesAFavor;
        data.golescontra = _golesEnContra;
        data.penaltisfavor = _penaltisAFavor;
        data.penaltiscontra = _penaltisEnContra;
        data.puntos_acumulados = _puntosAcumulados;
        // Average answer time per action as a fraction of the time limit. Example: 6 s over 4
        // actions at 5 s each gives 0.3.
        data.respuesta_acumulado = _respuestaAcumulada / (_accionesTotales * TiempoRespuestaEvento);
        Retos.HistorialPartido = data;

        // Resolver partido
        string resultado = CalcularResultadoCifrado();
        string firma = CalcularFirmaCifrada();

        Retos.DatosFinPartido trabajoCarrera = new Retos.DatosFinPartido();
        trabajoCarrera.resultado = resultado;
        trabajoCarrera.firma = firma;
        trabajoCarrera.balonalaolla = _balonALaOllaSeleccionado;
        trabajoCarrera.partido = data;
        trabajoCarrera.idpartido = _partido.idpartido;

        if (Retos.isDeCarrera)
        {
            trabajoCarrera.tocacopa = false;
            trabajoCarrera.idtorneo = -1; // Evitar errores de envío en el caso de resolver partidos sin torneo activo
            // Each mode saves its own encrypted copy before sending, and the success callback
            // deletes it.
            GuardarCifrado("PartidoBossActual", trabajoCarrera);
            StartCoroutine(UtilidadesRedCarrera.SetTrabajoFinal(resultado, firma, data, _balonALaOllaSeleccionado, SetResultadoPartido));
        }
        else if (Retos.IdLiga > 0)
        {
            trabajoCarrera.idtorneo = Retos.IdLiga;
            trabajoCarrera.tocacopa = DatosJugador.Jugador.liga.tocacopa;
            GuardarCifrado("PartidoLigaActual", trabajoCarrera);
            StartCoroutine(UtilidadesRedLigas.SetPartido(_partido.idpartido, Retos.IdLiga, DatosJugador.Jugador.liga.tocacopa, resultado, firma, data, _balonALaOllaSeleccionado, SetResultadoPartidoLiga));
        }
        else
        {
            trabajoCarrera.idtorneo = Torneos.TorneoSeleccionado != null ? Torneos.TorneoSeleccionado.idtorneo : -1;
            trabajoCarrera.tocacopa = false;
            GuardarCifrado("PartidoRetoActual", trabajoCarrera);
            StartCoroutine(UtilidadesRedRetos.SetPartido(_partido.idpartido, resultado, firma, data, _balonALaOllaSeleccionado, SetResultadoPartido));
        }
    }
    #endregion CONTROL_RESULTADOS

    #region ACCIONES
    private bool ComprobarProbabilidadGol(float prob_base, int diferencia, float base_config, out float incremento_total)
    {
        // Only the size of the margin counts, so winning or losing by 5 adds the same increment.
        diferencia = Mathf.Abs(diferencia);
        float incremento_dif = Config.ConfigActual.config.GetIncrementoDiferencial(diferencia);
        incremento_total = base_config + incremento_dif;
        float tiracon = UnityEngine.Random.Range(0.0f, 100.0f);

        // The chance is the accumulated percent plus the base plus the margin increment. Example:
        // base 25, increment 5 and nothing accumulated gives 30%. The caller then adds 30, so the
        // next win needs a roll of 60 or less.
        return (tiracon <= prob_base + incremento_total);
    }

    private void SeleccionaOpcion(Retos.LineaPartido linea, int opcion, float tiempoRespuesta, float bonus = 0f)
    {
        _opcionEscogida = true;
        _segundosEvento = 0f;
        _golPropio = false;
        _ultimoGanado = false;
        _respuestaAcumulada += tiempoRespuesta;

        int totalPuntos;

        float precision_boton = UIBotones.GetPrecision();
        // Precision is floored before the config lookup.
        float bonus_precision = Config.ConfigActual.config.GetBonusPrecision(Mathf.FloorToInt(precision_boton));

        if (opcion == 0)
        {
            _ultimaJugada = _jugadas[linea.acciones.idjugada1.idjugada];
        }
        else
        {
            _ultimaJugada = _jugadas[linea.acciones.idjugada2.idjugada];
        }

        bool ganar = ComprobarGanadorAccion(linea, opcion, tiempoRespuesta, bonus_precision, out totalPuntos, _autoFail);
        float inc_prob = 0f;
        // Points accumulate even on lost actions, so they can go down.
        _puntosAcumulados += totalPuntos;
        if (ganar)
        {
            _eventosGanados++;
            _ultimoGanado = true;

            if (ComprobarProbabilidadGol(_porcentajeGolJugador, totalPuntos, ProbabilidadGolBase, out inc_prob))
            {
                _ultimoGol = true;
                _golesAFavor++;

                // A goal from a shooting play is marked so its animation plays right after the
                // result.
                if (_ultimaJugada.gol == 1)
                {
                    _golPropio = true;
                }
            }
            else
            {
                _ultimoGol = false;
            }

            _porcentajeGolJugador += inc_prob;
        }
        else
        {
            _eventosPerdidos++;
            _ultimoGanado = false;

            if (ComprobarProbabilidadGol(_porcentajeGolOponente, totalPuntos, ProbabilidadGolRivalBase, out inc_prob))
            {
                _ultimoGol = true;
                _golesEnContra++;
            }
            else
            {
                _ultimoGol = false;
            }

            _porcentajeGolOponente += inc_prob;
        }

        _accionesRestantes--;
    }
    #endregion

    #region CALLBACKS_BOTONES
    void FaltaGen()
    {
        // Either button works: the first press sets power and the second sets precision.
        switch (_estadoFalta)
        {
            case EstadoFalta.LISTO:
                FaltaDerecha();
                break;
            case EstadoFalta.FUERZA_SELECCIONADA:
                FaltaIzquierda();
                break;
        }
    }

    public void SeleccionarOpcion1()
    {
        // Routing order: a ready penalty first, then a free kick, then a normal action.
        if (_estadoPenalti == EstadoPenalti.LISTO)
        {
            PenaltiIzquierda();
        }
        else if (_estadoFalta == EstadoFalta.FUERZA_SELECCIONADA || _estadoFalta == EstadoFalta.LISTO)
        {
            FaltaGen();
        }
        else
        {
            Opcion1();
        }
    }

    private void PenaltiIzquierda()
    {
        // Locks out a second press.
        if (_desbloquearBotones)
        {
            _respuestaAcumulada += _segundosEvento - TiempoRespuestaEvento;
            _desbloquearBotones = false;
            _estadoPenalti = EstadoPenalti.IZQUIERDA;
            _precisionPenalti = UIBotones.GetPrecision();
            _opcionEscogida = true;
            UIBotones.MarcadorPrecision.enabled = false;
            UIBotones.MostrarOpcion2(string.Empty);
            UIBotones.ActualizarRadialDerecho(null, true);
            UIBotones.OcultarIconoAccion2();
            UIBotones.ActivarDestelloIzq(null);
            UIBotones.PulsarTemporizadorEvento();
            NGUITools.PlaySound(SonidoBotonJugar);
            iTween.PunchScale(UIBotones.BotonOpcion1.gameObject, new Vector3(0.5f, 0.5f, 0f), 1f);
        }
    }

    private void FaltaIzquierda()
    {
        if (_desbloquearBotones)
        {
            _respuestaAcumulada += _segundosEvento - TiempoRespuestaEvento;
            _desbloquearBotones = false;
            _estadoFalta = EstadoFalta.PRECISION_SELECCIONADA;
            UIBotones.MostrarOpcion1(string.Empty);
            UIBotones.OcultarIconoAccion1();
            NGUITools.PlaySound(SonidoBotonJugar);
            iTween.PunchScale(UIBotones.BotonOpcion1.gameObject, new Vector3(0.5f, 0.5f, 0f), 1f);

            foreach (UITweener tween in UIBotones.TweensPrecisionFalta)
            {
                tween.enabled = false;
            }
        }
    }

    private void Opcion1()
    {
        Retos.LineaPartido actual = GetLineaActual();
        if (actual != null && actual.tipo == Retos.TipoLinea.ACCION && _desbloquearBotones)
        {
            _desbloquearBotones = false;
            UIBotones.MarcadorPrecision.enabled = false;
            UIBotones.MostrarOpcion2(string.Empty);
            UIBotones.ActualizarRadialDerecho(null, true);
            UIBotones.OcultarIconoAccion2();
            // The answer time is the seconds elapsed. SeleccionaOpcion must run before
            // MostrarResultadoJugada1, which shows the scores it sets.
            SeleccionaOpcion(actual, 0, TiempoRespuestaEvento - _segundosEvento, UIBotones.GetPrecision());
            UIBotones.ActivarDestelloIzq(null);
            UIBotones.MostrarResultadoJugada1(_ultimaJugada, _puntuacionPrecision, _puntuacionBonusTiempo, _puntuacionRival, Mathf.RoundToInt(UIBotones.GetPrecision()));
            UIBotones.PulsarTemporizadorEvento();
            // Replaces the event routine that is still waiting on its timer.
            ReproducirEventoAccion();
            NGUITools.PlaySound(SonidoBotonJugar);
            iTween.PunchScale(UIBotones.BotonOpcion1.gameObject, new Vector3(0.5f, 0.5f, 0f), 1f);
            UIBotones.ModificarAlturaTweensPrecision();
        }
    }

    public void SeleccionarOpcion2()
    {
        if (_estadoPenalti == EstadoPenalti.LISTO)
        {
            PenaltiDerecha();
        }
        else if (_estadoFalta == EstadoFalta.LISTO || _estadoFalta == EstadoFalta.FUERZA_SELECCIONADA)
        {
            FaltaGen();
        }
        else
        {
            Opcion2();
        }
    }

    private void FaltaDerecha()
    {
        if (_desbloquearBotones)
        {
            _estadoFalta = EstadoFalta.FUERZA_SELECCIONADA;
            UIBotones.MostrarOpcion2(string.Empty);
            UIBotones.OcultarIconoAccion2();
            NGUITools.PlaySound(SonidoBotonJugar);
            iTween.PunchScale(UIBotones.BotonOpcion2.gameObject, new Vector3(0.5f, 0.5f, 0f), 1f);

            MostrarOpcionFaltaIzquierda();
            UIBotones.TweenFuerzaFalta.enabled = false;
        }
    }

    private void PenaltiDerecha()
    {
        if (_desbloquearBotones)
        {
            _respuestaAcumulada += _segundosEvento - TiempoRespuestaEvento;
            _desbloquearBotones = false;
            _estadoPenalti = EstadoPenalti.DERECHA;
            _precisionPenalti = UIBotones.GetPrecision();
            _opcionEscogida = true;
            UIBotones.MarcadorPrecision.enabled = false;
            UIBotones.MostrarOpcion1(string.Empty);
            UIBotones.ActualizarRadialIzquierdo(null, true);
            UIBotones.OcultarIconoAccion1();
            UIBotones.ActivarDestelloDer(null);
            UIBotones.PulsarTemporizadorEvento();
            NGUITools.PlaySound(SonidoBotonJugar);
            iTween.PunchScale(UIBotones.BotonOpcion2.gameObject, new Vector3(0.5f, 0.5f, 0f), 1f);
        }
    }

    private void Opcion2()
    {
        Retos.LineaPartido actual = GetLineaActual();
        if (actual != null && actual.tipo == Retos.TipoLinea.ACCION && _desbloquearBotones)
        {
            _desbloquearBotones = false;
            UIBotones.MarcadorPrecision.enabled = false;
            UIBotones.MostrarOpcion1(string.Empty);
            UIBotones.ActualizarRadialIzquierdo(null, true);
            UIBotones.OcultarIconoAccion1();
            SeleccionaOpcion(actual, 1, TiempoRespuestaEvento - _segundosEvento, UIBotones.GetPrecision());
            UIBotones.ActivarDestelloDer(_ultimaJugada);
            UIBotones.MostrarResultadoJugada2(_ultimaJugada, _puntuacionPrecision, _puntuacionBonusTiempo, _puntuacionRival, Mathf.RoundToInt(UIBotones.GetPrecision()));
            UIBotones.PulsarTemporizadorEvento();
            ReproducirEventoAccion();
            NGUITools.PlaySound(SonidoBotonJugar);
            iTween.PunchScale(UIBotones.BotonOpcion2.gameObject, new Vector3(0.5f, 0.5f, 0f), 1f);
            UIBotones.ModificarAlturaTweensPrecision();
        }
    }

    /// <summary>
    /// Salta el tutorial
    /// </summary>
    public void OnBotonContinuarTutorial()
    {
        _tutorialSkip = true;
        NGUITools.SetActive(BotonTutorial, false);
    }
    #endregion

    #region Metodos tutorial
    public void OcultarTutorial()
    {
        NGUITools.SetActive(PanelTutorial.gameObject, false);
    }
    #endregion

    #region otros metodos
    private float LimpiarInterfazBotones()
    {
        UIBotones.MostrarOpcion1(string.Empty);
        UIBotones.MostrarOpcion2(string.Empty);
        UIBotones.MostrarMarcadorTiempo(false);
        UIBotones.LimpiarRadiales(true);
        // Returns the hide animation's length so callers can wait for it.
        return UIBotones.Animar(false);
    }

    private void DebugJugadaEspecial(Retos.LineaEspecial especial)
    {
        if (especial != null)
        {
            string result = "Especial: " + especial.tipo;

            result += " Precisiones: ";
            foreach (float art in especial.precisiones)
            {
                result += art + " ";
            }

            result += "Tiempos: ";
            foreach (float linea in especial.tiempos)
            {
                result += linea + " ";
            }

            result += "ProbGol: " + especial.probabilidadgol;

            Debug.Log(result);
        }
    }
    #endregion
}
