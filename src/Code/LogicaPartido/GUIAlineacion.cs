/*
 * Drives the line-up screen before a challenge match: it loads the stadium scene additively, then,
 * once the global config is available, indexes the configured plays by id and requests the match
 * from the server. The request goes through a career, league or regular challenge call, and all
 * three report to GetStatusPartido. On success, that callback stores the match, queues icon
 * downloads for action lines, starts the team texture downloads and launches RealizarCapturas.
 * RealizarCapturas dresses both characters, waits for them and for every pending image request,
 * then calls Continuar, which frees unused assets and switches the state manager to "JugarReto".
 * On any failure the previous scene is reloaded and an error message is queued.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GUIAlineacion : GUIEstadoBase 
{
    /// <summary>
    /// Character dressed with the account's own official kit in RealizarCapturas.
    /// </summary>
    public Character Jugador;
    /// <summary>
    /// Character dressed with the rival's kit, or with the dictionary kit "equipo_oficial2" when
    /// there are no rival details; left as is in career challenges.
    /// </summary>
    public Character Oponente;
    /// <summary>
    /// Optional ambient audio; its volume is scaled once in Awake by the global NGUI sound volume.
    /// </summary>
    public AudioSource sonidoFondo;

    /// <summary>
    /// Set to true by Update once the match has arrived and the captures are done; it is never set
    /// back to false here.
    /// </summary>
    private bool _showContinuar = false;
    /// <summary>
    /// Guards Continuar so the transition coroutine is started only once per entry into this state;
    /// BeginState clears it.
    /// </summary>
    private bool _entrandoPartido = false;
    /// <summary>
    /// False while RealizarCapturas is running; it becomes true only after both characters are
    /// dressed and the image manager has no pending requests.
    /// </summary>
    private bool _capturasRealizadas = false;

    /// <summary>
    /// Plays from the current config, keyed by idjugada, so a repeated id keeps the last entry. It
    /// stays null until Config.ConfigActual exists, and Update uses that null as the one-time
    /// trigger to build it and fetch the match.
    /// </summary>
    private Dictionary<int, Config.Jugada> _jugadas;

    public float WaitTimeOut = 30;

    private float FadeIn()
    {
        return 0;
    }

    private float FadeOut()
    {
        return 0;
    }

    /// <summary>
    /// Starts the stadium load by name, so it runs alongside this scene. Background volume
    /// multiplies the existing value, e.g. 0.8 with a sound volume of 0.5 becomes 0.4.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        StartCoroutine("LoadEstadio");

        if (sonidoFondo != null)
            sonidoFondo.volume =sonidoFondo.volume * NGUITools.soundVolume;
    }

   private IEnumerator LoadEstadio()
    {
        string estadio = Config.GetNombreEstadio();
        // The additive load keeps the line-up scene loaded and adds the stadium scene named by the
        // config on top of it.
        yield return Application.LoadLevelAdditiveAsync(estadio);

    }
    
    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Polls the asset unload once per frame until it finishes, then waits FadeOut() plus 0.1
    /// seconds. It then records an analytics design event named after the current challenge type
    /// and hands control to the "JugarReto" state.
    /// </summary>
    private IEnumerator RutinaContinuar()
    {
        AsyncOperation op = Resources.UnloadUnusedAssets();

        while (!op.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        float waitTime = FadeOut();
        yield return new WaitForSeconds(waitTime + 0.1f);

        // Event id is "RetoJugado:" followed by the challenge type, e.g. "RetoJugado:" + a type
        // value.
        GA.API.Design.NewEvent("RetoJugado:"+Retos.TipoRetoActual);
        StateManager.Instance.currentState="JugarReto";
    }

    // empieza a jugar
    private void Continuar()
    {
        // All three must hold: the match data has arrived, the transition is not already under
        // way, and RealizarCapturas has finished.
        if(Retos.PartidoJugado != null && !_entrandoPartido && _capturasRealizadas)
        {
            _entrandoPartido = true;

            // The stop-then-start by name ensures at most one RutinaContinuar runs; the string
            // form is needed because StopCoroutine(string) only stops coroutines started by name.
            StopCoroutine("RutinaContinuar");
            StartCoroutine("RutinaContinuar");
        }
    }

    public override void Update()
    {
        base.Update();

        // si no tengo info de jugadas o no me la dan es que estoy cacheando contenido
        if(_jugadas == null && Config.ConfigActual != null)
        {
            // The dictionary must be filled before ObtenerPartido, because GetStatusPartido calls
            // CachearIcono, which indexes it.
            _jugadas = new Dictionary<int, Config.Jugada>();
            foreach(Config.Jugada jugada in Config.ConfigActual.config.jugadas)
            {
                _jugadas[jugada.idjugada] = jugada;
            }

            // Runs only on the first frame with a config, since _jugadas is no longer null
            // afterwards; a failed or skipped request is not retried from here.
            ObtenerPartido();
        }
        else if (Retos.PartidoJugado != null && !_showContinuar && _capturasRealizadas)
        {
            _showContinuar = true;
        }
    }

    /// <summary>
    /// Waits until config and both characters are ready, stops their idle animations and waits
    /// again. It then applies remote kit textures to each character part by part, hides part groups
    /// and the ball, and waits until no image request is pending. Only then does it mark captures
    /// done and try to continue.
    /// </summary>
    private IEnumerator RealizarCapturas()
    {
        _capturasRealizadas = false;

        while(Config.ConfigActual == null || !Jugador.IsCharacterReady || !Oponente.IsCharacterReady)
             yield return new WaitForEndOfFrame();

        Jugador.StopIdle();
        Oponente.StopIdle();

        // The same readiness check is repeated after StopIdle, before any parts are swapped.
        while (!Jugador.IsCharacterReady || !Oponente.IsCharacterReady || Config.ConfigActual == null)
            yield return new WaitForEndOfFrame();

        // The own kit is applied only when an account with an official kit exists; each of shirt,
        // shorts and socks is handled separately, and a missing texture only logs a warning.
        if (Config.Cuenta != null && Config.Cuenta.equipoactual.equipacionoficial != null)
        {
            ImagenCacheable imgCamiseta = Config.Cuenta.equipoactual.equipacionoficial.camiseta.textura;
            ImagenCacheable imgPantalon = Config.Cuenta.equipoactual.equipacionoficial.pantalon.textura;
            ImagenCacheable imgMedias = Config.Cuenta.equipoactual.equipacionoficial.medias.textura;

            if (imgCamiseta != null)
            {
                Jugador.ShowRemotePart("camisa-1", Config.CDN, imgCamiseta.ruta, imgCamiseta.version);
            }
            else
            {
                Debug.LogWarning("No pude encontrar camisa para el jugador");
            }

            if (imgPantalon != null)
            {
                    Jugador.ShowRemotePart("pantalon-1", Config.CDN, imgPantalon.ruta, imgPantalon.version);
            }
            else
            {
                Debug.LogWarning("No pude equipar pantalon para el jugador");
            }

            if (imgMedias != null)
            {
                    Jugador.ShowRemotePart("medias-1", Config.CDN, imgMedias.ruta, imgMedias.version);
            }
            else
            {
                Debug.LogWarning("No pude equipar medias para el jugador");
            }
        }

        // si no es carrera, cambio el equipo oficial del otro jugador
        if (!Retos.isDeCarrera)
        {
            if (Retos.DetallesRival != null)
            {
                // Rival textures come from the rival's own CDN when it is set; a null or empty
                // value falls back to Config.CDN.
                string cdn = string.IsNullOrEmpty(Retos.DetallesRival.cdn) ? Config.CDN : Retos.DetallesRival.cdn;

                ImagenCacheable imgCamiseta = Retos.DetallesRival.equipacionoficial.camiseta.textura;
                ImagenCacheable imgMedias = Retos.DetallesRival.equipacionoficial.medias.textura;
                ImagenCacheable imgPantalon = Retos.DetallesRival.equipacionoficial.pantalon.textura;
                if (imgCamiseta != null)
                {
                    Oponente.ShowRemotePart("camisa-1", cdn, imgCamiseta.ruta, imgCamiseta.version);
                }
                else
                {
                    Debug.LogWarning("No pude encontrar camisa para el rival");
                }

                if (imgPantalon != null)
                {
                    Oponente.ShowRemotePart("pantalon-1", cdn, imgPantalon.ruta, imgPantalon.version);
                }
                else
                {
                    Debug.LogWarning("No pude equipar pantalon para el rival");
                }

                if (imgMedias != null)
                {
                    Oponente.ShowRemotePart("medias-1", cdn, imgMedias.ruta, imgMedias.version);
                }
                else
                {
                    Debug.LogWarning("No pude equipar medias para el rival");
                }
            }
            else
            {
                // Without rival details, the opponent gets the kit stored under the
                // "equipo_oficial2_*" image dictionary keys.
                ShowPartFromDictionary(Oponente, "camisa-1", "equipo_oficial2_camisa", Config.CDN);
                ShowPartFromDictionary(Oponente, "pantalon-1", "equipo_oficial2_pantalon", Config.CDN);
                ShowPartFromDictionary(Oponente, "medias-1", "equipo_oficial2_medias", Config.CDN);
            }
        }

        // Waits again after the remote parts were requested, before groups are hidden.
        while (!Jugador.IsCharacterReady || !Oponente.IsCharacterReady)
            yield return new WaitForEndOfFrame();

        Oponente.HideShowPartGroups();
        Jugador.HideShowPartGroups();

        // The ball part is hidden on both characters.
        Oponente.HidePartType("balon", true);
        Jugador.HidePartType("balon", true);

        // Polls once per second. The count also covers the icon and team texture requests queued
        // in GetStatusPartido, which all start before this coroutine.
        while (ImageManager.Instance.PendingRequests > 0)
        {
            yield return new WaitForSeconds(1);
        }

        yield return new WaitForSeconds(FadeIn());
        // Flag is set before Continuar, which requires it to be true.
        _capturasRealizadas = true;
        Continuar();
    }

    /// <summary>
    /// Looks up img_name in the image dictionary and shows it on the given part. A null config or a
    /// missing key only logs a warning, so the part keeps its current look.
    /// </summary>
    private void ShowPartFromDictionary(Character char_perso, string part, string img_name, string cdn)
    {
        if (Config.ConfigActual != null)
        {
            ImagenCacheable img = null;
            if (Config.DiccionarioImagenes.TryGetValue(img_name, out img))
            {
                char_perso.ShowRemotePart(part, cdn, img.ruta, img.version);
            }
            else
            {
                Debug.LogWarning("ShowPartFromDictionary: Entry " + img_name + " does no exists");
            }

        }
        else
        {
            Debug.LogWarning("ShowPartFromDictionary: null config !");
        }
    }

    /// <summary>
    /// Clearing _entrandoPartido lets Continuar run again when the state is re-entered; background
    /// music is stopped for the line-up.
    /// </summary>
    public override void BeginState()
    {
        base.BeginState();

        _entrandoPartido = false;
        MusicManager.Instance.StopBackgroundMusic();

    }

    /// <summary>
    /// Callback for icon downloads: only a DONE status triggers an unload of unused assets; other
    /// statuses are ignored.
    /// </summary>
    private void RecibirIcono(ImageManager.RequestStatus status, Texture2D tex)
    {
        switch (status)
        {
            case ImageManager.RequestStatus.DONE:
                Resources.UnloadUnusedAssets();
                break;
        }
    }

    /// <summary>
    /// Requests the icon image of both plays of an action line from Config.CDN. Both play ids must
    /// be keys of _jugadas, since the dictionary is indexed directly; a play without an image only
    /// logs a warning.
    /// </summary>
    private void CachearIcono(Retos.LineaPartido linea)
    {
        int jugada1 = linea.acciones.idjugada1.idjugada;
        int jugada2 = linea.acciones.idjugada2.idjugada;

        if (_jugadas[jugada1].imagen != null)
        {
            ImageManager.Instance.RequestImage(Config.CDN, _jugadas[jugada1].imagen.ruta, _jugadas[jugada1].imagen.version, true, true, true, RecibirIcono);
        }
        else
        {
            Debug.LogWarning("No pude pillar el icono de imagen para la jugada " + jugada1);
        }

        if(_jugadas[jugada2].imagen != null)
        {
            ImageManager.Instance.RequestImage(Config.CDN, _jugadas[jugada2].imagen.ruta, _jugadas[jugada2].imagen.version, true, true, true, RecibirIcono);
        }
        else
        {
            Debug.LogWarning("No pude pillar el icono de imagen para la jugada " + jugada2);
        }
    }

    #region Descarga textura estadio

   

    /// <summary>
    /// Result callback shared by the three match requests. A null status, an error, or a match with
    /// no lines each set returnToPrev, e.g. an OK response whose partido is null logs the match id
    /// and sends the player back. Only the fully successful path starts the texture loads and
    /// RealizarCapturas.
    /// </summary>
    private void GetStatusPartido(ErrorRedBase error, Retos.StatusGetPartido status)
    {
        bool returnToPrev = false;
        if (status != null)
        {
            if (error.isOK)
            {
                // Stored first, because the checks in Update and Continuar rely on it.
                Retos.PartidoJugado = status;

                // en el caso de multitud, tengo que guardar las estadisticas y cosas para que aparezcan en las pantallas de puntuaciones
                if (status.detallesactualizados != null)
                {
                    // Updated rival details replace the previous ones so the score screens show
                    // the refreshed statistics.
                    Retos.DetallesRival = status.detallesactualizados;
                }
                // The pending missions returned with the match are passed to the player's data.
                DatosJugador.ObtenerDatosJugador().ActualizarMisionesPendientes(status.misionesactualizadas);
                // cacheo las texturas de iconos de jugadass
                if (Retos.PartidoJugado.partido != null)
                {
                    foreach (Retos.LineaPartido linea in Retos.PartidoJugado.partido)
                    {
                        // calcularTipo must run before tipo is read; only ACTION lines have play
                        // icons to cache.
                        linea.calcularTipo();
                        Retos.TipoLinea tipo = linea.tipo;

                        switch (tipo)
                        {
                            case Retos.TipoLinea.ACCION:
                                CachearIcono(linea);
                                break;
                        }
                    }
                }
                else
                {
                    returnToPrev = true;
                    PRINOTRADebug.LogError("No lines on match " + status.idpartido);
                }
            }
            else
            {
                returnToPrev = true;
                PRINOTRADebug.LogError("Could not get match: " + error.codigo);
            }
        }
        else
        {
            returnToPrev = true;
            PRINOTRADebug.LogError("Could not get match: null status");
        }

        if (returnToPrev)
        {
            // Returns to the scene name stored under the "LoadScene_Prev" preference and queues a
            // localized error message.
            StateManager.Instance.LoadLevel(PlayerPrefs.GetString("LoadScene_Prev"));
            ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("retos_error_partido"));
        }
        else
        {
            // la carga de texturas de equipo propio y rival debe empezar antes de que se carge el SS
            ObtenerTexturasEquipoPropio();
            // Both team texture loads are queued before RealizarCapturas, so its wait on pending
            // requests also covers them.
            ObtenerTexturasEquipoRival();
            StartCoroutine(RealizarCapturas());
        }
    }
    #endregion

    /// <summary>
    /// Applies a downloaded rival low texture as the "low2" override on the RetosPlayer found under
    /// the state manager; a null texture logs the request status instead.
    /// </summary>
    private void ObtenerTexturaLow(ImageManager.RequestStatus status, Texture2D texture)
    {
        if (texture != null)
        {
            RetosPlayer player = StateManager.Instance.GetComponentInChildren<RetosPlayer>();
            if (player != null)
            {
                player.SetTextureOverride("low2", texture);
            }
        }
        else
        {
            Debug.LogWarning("ObtenerTexturaLow null! status " + status);
        }
    }

    /// <summary>
    /// Same as ObtenerTexturaLow, but it applies the rival ultralow texture under the "ultralow2"
    /// override.
    /// </summary>
    private void ObtenerTexturaUltralow(ImageManager.RequestStatus status, Texture2D texture)
    {
        if (texture != null)
        {
            RetosPlayer player = StateManager.Instance.GetComponentInChildren<RetosPlayer>();
            if (player != null)
            {
                player.SetTextureOverride("ultralow2", texture);
            }
        }
        else
        {
            Debug.LogWarning("ObtenerTexturaUltralow null! status " + status);
        }
    }

    /// <summary>
    /// Resolves key in the image dictionary, downloads that image from the given CDN and applies it
    /// as override overr on the RetosPlayer. A missing dictionary, a missing key or a null texture
    /// each log a warning and change nothing.
    /// </summary>
    private void CargarOverrideDiccionario(string key, string overr, string cdn)
    {
        if (Config.ConfigActual != null && Config.DiccionarioImagenes != null)
        {
            ImagenCacheable imagen = null;
            if (Config.DiccionarioImagenes.TryGetValue(key, out imagen))
            {
                ImageManager.Instance.RequestImage(cdn, imagen.ruta, imagen.version, true, true, false, (ImageManager.RequestStatus st, Texture2D tx) =>
                    {
                        if (tx != null)
                        {
                            RetosPlayer player = StateManager.Instance.GetComponentInChildren<RetosPlayer>();
                            if (player != null)
                            {
                                player.SetTextureOverride(overr, tx);
                            }
                        }
                        else
                        {
                            PRINOTRADebug.LogWarning("CargaOverrideDiccionario: Null texture for key " + key + " override " + overr);
                        }
                    });
            }
            else
            {
                PRINOTRADebug.LogWarning("CargaOverrideDiccionario: No pude encontrar entrada para " + key + " override " + overr);
            }
        }
        else
        {
            PRINOTRADebug.LogWarning("CargaOverrideDiccionario: Diccionario es NULL");
        }
    }

    /// <summary>
    /// Downloads the account team's low and ultralow images from Config.CDN. Low is applied to both
    /// "low" and "persolow_prepenalty", and ultralow to "ultralow". A missing image entry is
    /// skipped, and a null account logs an error.
    /// </summary>
    private void ObtenerTexturasEquipoPropio()
    {
        if (Config.Cuenta != null)
        {
            if (Config.Cuenta.equipoactual.imagenlow != null)
            {
                ImageManager.Instance.RequestImage(Config.CDN, Config.Cuenta.equipoactual.imagenlow.ruta, Config.Cuenta.equipoactual.imagenlow.version, true, true, false, (ImageManager.RequestStatus st, Texture2D tx) =>
                {
                    if (tx != null)
                    {
                        RetosPlayer player = StateManager.Instance.GetComponentInChildren<RetosPlayer>();
                        if (player != null)
                        {
                            player.SetTextureOverride("low", tx);
                            player.SetTextureOverride("persolow_prepenalty", tx);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("ObtenerTexturasEquipoPropio : No encuentro la textura para low propio");
                    }
                });
            }

            if (Config.Cuenta.equipoactual.imagenultralow != null)
            {
                ImageManager.Instance.RequestImage(Config.CDN, Config.Cuenta.equipoactual.imagenultralow.ruta, Config.Cuenta.equipoactual.imagenultralow.version, true, true, false, (ImageManager.RequestStatus st, Texture2D tx) =>
                {
                    if (tx != null)
                    {
                        RetosPlayer player = StateManager.Instance.GetComponentInChildren<RetosPlayer>();
                        if (player != null)
                        {
                            player.SetTextureOverride("ultralow", tx);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("ObtenerTexturasEquipoPropio : No encuentro la textura para ultralow propio");
                    }
                });
            }
        }
        else
        {
            PRINOTRADebug.LogError("LogicaPartido: No se que textura ponerle al equipo propio");
        }
    }

    /// <summary>
    /// Downloads imagen from cdn and applies it as override overr. A null texture is silently
    /// ignored; a null imagen only logs a warning.
    /// </summary>
    private void CargarOverride(string cdn, ImagenCacheable imagen, string overr)
    {
        if (imagen != null)
        {
            ImageManager.Instance.RequestImage(cdn, imagen.ruta, imagen.version, true, true, false, (ImageManager.RequestStatus st, Texture2D tx) =>
            {
                if (tx != null)
                {
                    RetosPlayer player = StateManager.Instance.GetComponentInChildren<RetosPlayer>();
                    if (player != null)
                    {
                        player.SetTextureOverride(overr, tx);
                    }
                }
            });
        }
        else
        {
            Debug.LogWarning("CargarOverride: No pude cargar override para key " + overr);
        }
    }

    /// <summary>
    /// Downloads the rival's low and ultralow images, using the rival's CDN when it is set. They
    /// are delivered to ObtenerTexturaLow and ObtenerTexturaUltralow, which apply the "low2" and
    /// "ultralow2" overrides.
    /// </summary>
    private void ObtenerTexturasEquipoRival()
    {

        if (Retos.DetallesRival != null)
        {
            string cdn = string.IsNullOrEmpty(Retos.DetallesRival.cdn) ? Config.CDN : Retos.DetallesRival.cdn;

            if (Retos.DetallesRival.imagenlow != null)
            {
                ImageManager.Instance.RequestImage(cdn, Retos.DetallesRival.imagenlow.ruta, Retos.DetallesRival.imagenlow.version,
                    true, true, false, ObtenerTexturaLow);
            }
            else
            {
                // The error text takes the team name from RivalSeleccionado, not from
                // DetallesRival.
                Debug.LogError("GUIAlineacion: No pude obtener textura low para el equipo " + Retos.RivalSeleccionado.datosbaseequipo.nombreequipo);
            }

            if (Retos.DetallesRival.imagenultralow != null)
            {
                ImageManager.Instance.RequestImage(cdn, Retos.DetallesRival.imagenultralow.ruta, Retos.DetallesRival.imagenultralow.version, 
                    true, true, false, ObtenerTexturaUltralow);
            }
            else
            {
                Debug.LogError("GUIAlineacion: No pude obtener textura ultralow para el equipo " + Retos.RivalSeleccionado.datosbaseequipo.nombreequipo);
            }
        }
        else
        {
            PRINOTRADebug.LogError("LogicaPartido: No se que textura ponerle al equipo rival");
        }
    }

    #region Descarga partido
    /// <summary>
    /// Chooses the match request: a career challenge fetches the final job, a positive league id
    /// fetches the league match with the cup flag, and any other case fetches the challenge by user
    /// and game id sent as strings. All three report to GetStatusPartido.
    /// </summary>
    void ObtenerPartido()
    {
        int jugador = Retos.RivalSeleccionado.idusuario;
        int juego = Retos.RivalSeleccionado.idjuego;

        // A negative user id sends no request and only logs an error, so the screen waits without
        // a match.
        if (jugador >= 0)
        {
            if (Retos.isDeCarrera)
            {
                StartCoroutine(UtilidadesRedCarrera.GetTrabajoFinal(GetStatusPartido));
            }
            // si tengo id de liga es que estoy jugando un reto de media temporada
            else if (Retos.IdLiga > 0)
            {
                StartCoroutine(UtilidadesRedLigas.GetPartidoLiga(Retos.IdLiga, DatosJugador.Jugador.liga.tocacopa, GetStatusPartido));
            }
            else
            {
                StartCoroutine(UtilidadesRedRetos.GetPartido(jugador.ToString(), juego.ToString(), GetStatusPartido));
            }
        }
        else
        {
            PRINOTRADebug.LogError("LogicaPartido: Jugador inválido seleccionado ! Están bien las pantallas ? ");
        }

    }
    #endregion

    private void AnimacionTerminada()
    {
    }
}
