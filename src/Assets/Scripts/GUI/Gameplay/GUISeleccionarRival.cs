/*
 * Screen state where the player picks a rival and starts a match. BeginState turns on both
 * character cameras and fills the player side through the ActualizarDatosJugador coroutine. It
 * fills the rival side through ActualizarDetallesRival, which starts ActualizarImagenRival to
 * dress the rival's character. Update watches the shared Retos statics and asks once for the
 * details of a rival chosen without them; the callback ObtenerDetallesPersonaje stores them and
 * redraws the rival side, after which the play button can appear. GoPlayChallenge checks tickets
 * or energy before loading the match scene, and EndState restores the player's own look and turns
 * the cameras off.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUISeleccionarRival : GUIEstadoBase
{
    /// <summary>
    /// Player (1) and rival (2) preview cameras: switched off in Awake and only enabled while this
    /// state is active.
    /// </summary>
    public Camera CamaraJugador1;
    public Camera CamaraJugador2;
    public Transform Jugador1;
    public Transform Jugador2;

    public UILabel LabelTitulo;
    public UILabel LabelEquipoJugador;
    public UILabel LabelEquipoOponente;

    public GameObject LabelJugador;
    public GameObject LabelOponente;
    public GameObject LabelNivelJugador;
    public GameObject LabelNivelOponente;

    public GameObject CartelAtaque;
    public GameObject CartelDefensa;
    public GameObject CartelMoral;
    public GameObject CartelTecnica;
    public GameObject CartelVelocidad;

    public GameObject BotonJugar;
    public GameObject BotonSeleccionar;
    public GameObject LabelSeleccionarOponente;
    public GameObject ContenedorInferior;

    public GameObject EscudoOponente;
    public GameObject EscudoJugador;

    public GameObject SpinnerCargandoRival;

    public Color ColorFacil;
    public Color ColorNormal;
    public Color ColorDesafiante;
    public Color ColorImbatible;
    public Color ColorDificil;

    CamaraOrbit CamaraPrincipal;
    /// <summary>
    /// Fetched in BeginState from Jugador1 and Jugador2 and used there to zoom both previews on the
    /// shirt.
    /// </summary>
    ControlesJugador _rotarJugador1;
    ControlesJugador _rotarJugador2;

    /// <summary>
    /// Makes Update send the rival details request only once; it is reset to false in BeginState.
    /// </summary>
    private bool _detallesPedidos = false;
    /// <summary>
    /// Player's own look, saved by VestirJugadorEquipo before the team kit goes on, so
    /// DesvestirJugadorEquipo can put it back; empty means there is nothing to restore.
    /// </summary>
    private string _configJugador = string.Empty;

    public override void Start()
    {
        base.Start();
    }
    public override void Awake()
    {
        base.Awake();
        // The preview cameras stay off until BeginState, so they don't render while this screen is
        // inactive.
        CamaraJugador1.enabled = false;
        CamaraJugador2.enabled = false;
    }

    public override void BeginState()
    {
        base.BeginState();
        CamaraJugador1.enabled = true;
        CamaraJugador2.enabled = true;
        ActualizarDetallesRival();
        ActualizarBotones(true);

        // Cleared on each entry so Update can request details for a rival chosen before or after
        // entering.
        _detallesPedidos = false;

        // Taken in BeginState, so both Jugador objects must carry ControlesJugador or the zoom
        // calls below throw a NullReferenceException.
        _rotarJugador1 = Jugador1.GetComponent<ControlesJugador>();
        _rotarJugador2 = Jugador2.GetComponent<ControlesJugador>();

        //Hacemos zoom en la camiseta
        _rotarJugador1.CambiarZoom(EPosicionesCamaraJugadorExtensions.ToPosicionCamara(EInventarioSlot.Camiseta), true);
        _rotarJugador2.CambiarZoom(EPosicionesCamaraJugadorExtensions.ToPosicionCamara(EInventarioSlot.Camiseta), true);

        pnFullScreen.OcultarFondo();

        // Run as a coroutine because player data may still be loading; it waits for the pending
        // requests first.
        StartCoroutine(ActualizarDatosJugador());

        // Default title for plain challenges and for any type not listed in the switch.
        string titulo = "retos_reto";
        switch (Retos.TipoRetoActual)
        {
            case Retos.TipoReto.BOSS: titulo = "retos_boss"; break;
            case Retos.TipoReto.LIGA: titulo = "retos_liga"; break;
            case Retos.TipoReto.COPA: titulo = "retos_copa"; break;
			case Retos.TipoReto.TORNEO: titulo = "retos_torneo"; break;
		}

        LabelTitulo.text = I18N.GetString(titulo).ToUpper();

        // Update shows the spinner again when it requests the rival's details.
        NGUITools.SetActive(SpinnerCargandoRival, false);

        // Undone by DesvestirJugadorEquipo in EndState.
        VestirJugadorEquipo();
    }

    public override void EndState()
    {
        base.EndState();
        CamaraJugador1.enabled = false;
        CamaraJugador2.enabled = false;

        DesvestirJugadorEquipo();
    }

    /// <summary>
    /// Only outside the "balf" franchise setting and only in league matches: saves the player
    /// character's config string and shows the account's official team kit instead.
    /// </summary>
    void VestirJugadorEquipo()
    {
        // Cleared first so that an entry which doesn't change the outfit never restores a look
        // saved on an earlier entry.
        _configJugador = string.Empty;
        if (BALF_Settings.Instance.Franquicia != "balf" && Retos.TipoRetoActual == Retos.TipoReto.LIGA)
        {
            Character personaje1 = Jugador1.GetComponentInChildren<Character>();
            if (personaje1 != null)
            {
                _configJugador = personaje1.GetConfigString();
                personaje1.ShowFromEquipo(Config.Cuenta.equipoactual.equipacionoficial);
            }
        }
    }

    void DesvestirJugadorEquipo()
    {
        // Restores only when VestirJugadorEquipo saved a look, and clears the copy once it has
        // been applied.
        if (!string.IsNullOrEmpty(_configJugador))
        {
            Character personaje1 = Jugador1.GetComponentInChildren<Character>();
            if (personaje1 != null)
            {
                personaje1.ShowFromConfig(_configJugador);
                _configJugador = string.Empty;
            }
        }
    }


    /// <summary>
    /// Schedules a local notification for when tickets should be full again, counting from the
    /// amount left after spending cantidad. With 5 current, 10 max, cantidad 1 and an interval of
    /// 10, 4 remain, 6 are missing, and 6 * 10 + 20 = 80 is passed as the delay.
    /// </summary>
    void NotificarRecargaTickets(int cantidad)
    {
        int ticketsActuales = DatosJugador.Jugador.recursos.ticketsactual - cantidad;
        int ticketsMaximo = DatosJugador.Jugador.recursos.ticketsmaxima;

        int ticketsFaltantesRecarga = ticketsMaximo - ticketsActuales;
        int minutos = (ticketsFaltantesRecarga * Config.ConfigActual.config.intervalotickets);

        PRINOTRA.PushMsgManager.PushLocalNotification(minutos + 20, "notif_tickets", I18N.GetString("notif_tickets_cuerpo"), I18N.GetString("notif_tickets_accion"));
    }

    /// <summary>
    /// Starts the match only when rival details are loaded and the player can pay: tickets for
    /// challenges and leagues outside tournaments and careers, energy for careers. When the player
    /// can't pay, a recharge message is queued unless another message is already waiting; with no
    /// rival details loaded, only an error is logged.
    /// </summary>
    void GoPlayChallenge()
    {
        if (Retos.DetallesRival != null)
        {
            // Tournaments skip the ticket check. Leagues (IdLiga > 0) cost ticketsPartidoLiga and
            // other challenges costeticketsretos; for example 2 tickets against a league cost of 3
            // queues the ticket recharge message.
            if ((Torneos.TorneoSeleccionado == null && !Retos.isDeCarrera) && DatosJugador.Jugador.recursos.ticketsactual < (Retos.IdLiga > 0 ? Retos.ticketsPartidoLiga : Config.Configuracion.costeticketsretos))
            {
                // Avoids piling a second popup onto one that is already waiting.
                if (!ColaMensajes.TieneMensajesPendientes())
                    ColaMensajes.EncolarMensajeRecargaTickets();
            }
            else if (Retos.isDeCarrera && DatosJugador.Jugador.recursos.energiaactual < Retos.energiaTrabajo)
            {
                if (!ColaMensajes.TieneMensajesPendientes())
                    ColaMensajes.EncolarMensajeRecargaEnergia();
            }
            else
            {
                // Each case logs the spent amount to analytics, and the ticket modes schedule the
                // refill notification; resources are not deducted in this method.
                switch (Retos.TipoRetoActual)
                {
                    case Retos.TipoReto.BOSS:
                        GA.API.Design.NewEvent("EnergiaGastada:RetarBoss", Retos.energiaTrabajo);
                        break;
                    case Retos.TipoReto.LIGA:
                        GA.API.Design.NewEvent("TicketsGastados:LIGA", Retos.ticketsPartidoLiga);
                        NotificarRecargaTickets(Retos.ticketsPartidoLiga);
                        break;
                    case Retos.TipoReto.COPA:
                        GA.API.Design.NewEvent("TicketsGastados:COPA", Retos.ticketsPartidoLiga);
                        NotificarRecargaTickets(Retos.ticketsPartidoLiga);
                        break;
                    case Retos.TipoReto.RETO:
                        GA.API.Design.NewEvent("TicketsGastados:RETO", 1);
                        NotificarRecargaTickets(1);
                        break;
                    case Retos.TipoReto.TORNEO:
                        GA.API.Design.NewEvent("TicketsGastados:TORNEO", 1);
                        NotificarRecargaTickets(1);
                        break;
                }
                // The match scene loads for every TipoReto, including types without a case above.
                StateManager.Instance.LoadLevel("JugarReto");
            }
        }
        else
            PRINOTRADebug.LogError("No hay rival seleccionado !");
    }

    /// <summary>
    /// Writes the player's value into each child label named "Valor Jugador" and shows the child
    /// "Candado" only when hay_rival is true; a container without "Candado" is left as is.
    /// </summary>
    void MostrarHabilidad(GameObject container, string jugador, bool hay_rival)
    {
        UILabel[] labels = container.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name == "Valor Jugador")
            {
                label.text = jugador;
            }
        }
        Transform candado = container.transform.Find("Candado");
        if (candado)
        {
            NGUITools.SetActive(candado.gameObject, hay_rival);
        }
    }

    /// <summary>
    /// Waits frame by frame until DatosJugador has no pending requests, then fills the player's
    /// name, level and team labels and the four skill posters, and finally configures the player's
    /// crest.
    /// </summary>
    IEnumerator ActualizarDatosJugador()
    {
        Jugador_Habilidades habilidadesJugador = DatosJugador.Jugador.GetHabilidadesConEquipoActual();
        while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            //Esperamos hasta que esten los datos de jugador actualizados
            yield return new WaitForEndOfFrame();
        }

        //Comprobamos que no este nulo
        if (LabelJugador != null && DatosJugador.Jugador != null)
        {
            // Fallback name used when the account config is missing.
            string nombreJug = "noname".ToUpper();
            if (Config.ConfigActual != null && Config.ConfigActual.cuenta != null)
                nombreJug = Config.ConfigActual.cuenta.nombreusuario.ToUpper();
            string nivelJug = $"{DatosJugador.Jugador.recursos.nivel}";

            LabelJugador.GetComponent<UILabel>().text = nombreJug;
            LabelNivelJugador.GetComponent<UILabel>().text = nivelJug;

            LabelEquipoJugador.text = Config.ConfigActual.cuenta.equipoactual.datosbaseequipo.nombreequipo;
        }

        // "Candado" on each poster is shown only once a rival has been chosen.
        bool rival = false;
        if (Retos.RivalSeleccionado != null)
            rival = true;
        MostrarHabilidad(CartelAtaque, habilidadesJugador.ataque.ToString(), rival);
        MostrarHabilidad(CartelDefensa, habilidadesJugador.defensa.ToString(), rival);
        MostrarHabilidad(CartelTecnica, habilidadesJugador.tecnica.ToString(), rival);
        MostrarHabilidad(CartelVelocidad, habilidadesJugador.velocidad.ToString(), rival);

        while (true)
        {
            // Configures the crest from the first UIEscudoConfigurable under EscudoJugador, if
            // there is one.
            UIEscudoConfigurable UIE = EscudoJugador.GetComponentInChildren<UIEscudoConfigurable>();
            if (UIE != null)
            {
                UIE.ConfigurarMiEscudo();
            }
            yield break;
        }
    }
    /// <summary>
    /// With rival details loaded, it sets the rival crest, dresses the rival character and then
    /// refreshes the buttons. Camera 2 is off and the spinner is shown during that time. Without
    /// details, it waits for the character and gives it a placeholder look: all skin options at 0
    /// plus the override material.
    /// </summary>
    IEnumerator ActualizarImagenRival()
    {
        if (Retos.DetallesRival != null)
        {
            //Recargamos la imagen del rival
            UIEscudoConfigurable tex = EscudoOponente.GetComponentInChildren<UIEscudoConfigurable>();
            if(tex!=null)
            {
                // The crest image takes priority over the crest JSON; when neither exists only a
                // warning is logged.
                if(Retos.RivalSeleccionado.datosbaseequipo.imagenescudo != null)
                {
                    tex.Configurar(Retos.RivalSeleccionado.datosbaseequipo.imagenescudo);
                }
                else if (Retos.RivalSeleccionado.datosbaseequipo.jsonescudo != null)
                {
                    tex.Configurar(Retos.RivalSeleccionado.datosbaseequipo.jsonescudo);
                }
                else
                {
                    Debug.LogWarning("GUISeleccionarRival: Me falta un escudo de un rival");
                }
            }

            // Actualizar el personaje
            CamaraJugador2.enabled = false;

            NGUITools.SetActive(SpinnerCargandoRival, true);

            Character char_oponente = Jugador2.GetComponentInChildren<Character>();
            if (char_oponente != null)
            {
                while (!char_oponente.IsCharacterReady) yield return new WaitForEndOfFrame();

                Retos.FisicoRival fisico = Retos.DetallesRival.fisico;
                Equipo equipo = Retos.DetallesRival.equipacion;
                // Same franchise and league rule as VestirJugadorEquipo: shirt, shorts and socks
                // come from the rival's official kit, and boots and ball from its own kit when it
                // has one.
                if (BALF_Settings.Instance.Franquicia != "balf" && Retos.TipoRetoActual == Retos.TipoReto.LIGA)
                {
                    Equipo equipoOficial = Retos.DetallesRival.equipacionoficial;
                    Equipo _equipo = new Equipo
                    { camiseta = equipoOficial.camiseta, pantalon = equipoOficial.pantalon, medias = equipoOficial.medias };
                    if (equipo != null)
                    {
                        _equipo.botas = equipo.botas;
                        _equipo.balon = equipo.balon;
                    }
                    equipo = _equipo;
                }
                if (fisico != null)
                {
                    // Stored physical values are shifted down by one before use, so cabeza 1
                    // becomes head option 0.
                    char_oponente.SetSkinOptions(fisico.cabeza - 1, fisico.pelo - 1, fisico.piel - 1, fisico.colorpelo - 1, fisico.barba - 1, fisico.colorpelo - 1);
                }
                else
                {
                    PRINOTRADebug.LogWarning("El oponente no tiene fisico :" + Retos.RivalSeleccionado.idusuario);
                    // Without physical data the rival gets a random look, seeded with a value from
                    // 0 to int.MaxValue - 1.
                    char_oponente.ShowRandomWithSkin(UnityEngine.Random.Range(0, int.MaxValue));
                }


                if (equipo != null)
                {
                    char_oponente.ShowFromEquipo(equipo, Config.CDN);
                }
                else
                {
                    PRINOTRADebug.LogWarning("El oponente no tiene equipo : " + Retos.RivalSeleccionado.idusuario);
                }

                while (!char_oponente.IsCharacterReady) yield return new WaitForEndOfFrame();
                char_oponente.SaveConfig();

                // false avoids replaying the ContenedorInferior tweens; since DetallesRival is
                // set, the play button now shows.
                ActualizarBotones(false);
            }

            NGUITools.SetActive(SpinnerCargandoRival, false);

            // Camera 2 comes back only after the rival is dressed, so the half-built look isn't
            // rendered.
            CamaraJugador2.enabled = true;
        }
        else
        {
            Character char_rival = Jugador2.GetComponentInChildren<Character>();

            if (char_rival != null)
            {
                while (!char_rival.IsCharacterReady) yield return new WaitForEndOfFrame();
                char_rival.SetSkinOptions(0, 0, 0, 0, 0, 0);
                char_rival.SetOverrideMaterial();
                char_rival.HideShowPartGroups();
                yield break;
            }
        }
        yield break;
    }

    /// <summary>
    /// Fills the rival side from Retos.RivalSeleccionado: name, crest visibility, team name and the
    /// difficulty label, then starts ActualizarImagenRival. It runs on entry and again when the
    /// details arrive.
    /// </summary>
    void ActualizarDetallesRival()
    {
        string nombreRival = string.Empty;
        if (Retos.RivalSeleccionado != null)
        {
            nombreRival = Retos.RivalSeleccionado.nombre;
            NGUITools.SetActive(EscudoOponente, true);
        }
        else
        {
            NGUITools.SetActive(EscudoOponente, false);
        }

        UILabel nomRivalLabel = LabelOponente.GetComponent<UILabel>();
        nomRivalLabel.text = nombreRival.ToUpper();

        if (Retos.RivalSeleccionado != null)
        {
            LabelEquipoOponente.text = Retos.RivalSeleccionado.datosbaseequipo.nombreequipo;
        }
        else
            LabelEquipoOponente.text = string.Empty;


        if (Retos.RivalSeleccionado != null)
        {
            NGUITools.SetActive(LabelNivelOponente, true);
            UILabel nomLabelNivelOponente = LabelNivelOponente.GetComponent<UILabel>();
            // Difficulty comes from the selected rival outside careers and from the loaded details
            // in careers. In a career without details the label is hidden, but the switch below
            // still writes FACIL into it.
            Retos.NivelDesafio niveldesafio = Retos.NivelDesafio.FACIL;
            if (!Retos.isDeCarrera)
                niveldesafio = (Retos.NivelDesafio)Retos.RivalSeleccionado.niveldesafio;
            else if (Retos.DetallesRival != null)
                niveldesafio = (Retos.NivelDesafio)Retos.DetallesRival.niveldesafio;
            else
                NGUITools.SetActive(LabelNivelOponente, false);
            switch (niveldesafio)
            {
                case Retos.NivelDesafio.FACIL: nomLabelNivelOponente.text = I18N.GetString("nivel_facil"); nomLabelNivelOponente.color = ColorFacil; break;
                case Retos.NivelDesafio.NORMAL: nomLabelNivelOponente.text = I18N.GetString("nivel_normal"); nomLabelNivelOponente.color = ColorNormal; break;
                case Retos.NivelDesafio.DESAFIANTE: nomLabelNivelOponente.text = I18N.GetString("nivel_desafiante"); nomLabelNivelOponente.color = ColorDesafiante; break;
                case Retos.NivelDesafio.DIFICIL: nomLabelNivelOponente.text = I18N.GetString("nivel_dificil"); nomLabelNivelOponente.color = ColorDificil; break;
                // Any difficulty value not listed above gets the imbatible text and color.
                default: nomLabelNivelOponente.text = I18N.GetString("nivel_imbatible"); nomLabelNivelOponente.color = ColorImbatible; break;
            }
        }
        else
        {
            NGUITools.SetActive(LabelNivelOponente, false);
        }

        StartCoroutine(ActualizarImagenRival());
    }
    /// <summary>
    /// Callback for the detail request sent from Update. On success it stores the details, logs a
    /// warning when the kit is null, and redraws the rival side. On error it queues a server
    /// message and DetallesRival stays null; because _detallesPedidos remains true, Update does not
    /// ask again.
    /// </summary>
    void ObtenerDetallesPersonaje(ErrorRedBase error, Retos.DetalleRival status)
    {
        if (error.isOK)
        {
            Retos.DetallesRival = status;
            if (status.equipacion == null)
            {
                string errormsg = "ObtenerDetallesPersonaje: Equipacion nula para id:{0} nombre:{1}";
                errormsg = string.Format(errormsg, Retos.RivalSeleccionado.idusuario, Retos.RivalSeleccionado.nombre);
                PRINOTRADebug.LogWarning(errormsg);
            }
            ActualizarDetallesRival();
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServer(error);
        }
    }
    /// <summary>
    /// Refreshes the button states. reset_container replays the ContenedorInferior tweens; it is
    /// true on entry and false once the rival has loaded.
    /// </summary>
    void ActualizarBotones(bool reset_container)
    {
        if (BotonSeleccionar != null)
        {
            // The rival picker is shown only for plain challenges: it is hidden in careers, in
            // tournaments (non-null Torneos.GetId()) and in leagues.
            bool ver = !Retos.isDeCarrera && Torneos.GetId() == null && !(Retos.IdLiga > 0);
            NGUITools.SetActive(BotonSeleccionar.gameObject, ver);
            if (ver)
            {
                UISprite fondoSprite = BotonSeleccionar.GetComponentInChildren<UISprite>();
                if (fondoSprite != null)
                {
                    fondoSprite.alpha = Retos.RivalSeleccionado == null ? 255 : 0;
                }
            }

        }
        if (BotonJugar != null)
        {
            // Play is offered only once rival details exist.
            bool ver = Retos.DetallesRival != null;
            NGUITools.SetActive(BotonJugar.gameObject, ver);
            if (ver)
            {
                UtilidadesNGUI.PlayAllTweens(BotonJugar, true, true);

                Transform icono_ticket = BotonJugar.transform.Find("IconoTicket");
                Transform icono_energia = BotonJugar.transform.Find("IconoCosteCarrera");
                Transform tickets_label = BotonJugar.transform.Find("LabelTickets");

                // The ticket icon shows outside careers and tournaments, and the energy icon only
                // in careers. The cost label shows in both cases, reading energiaTrabajo in
                // careers, ticketsPartidoLiga when IdLiga > 0, and costeticketsretos otherwise.
                bool es_reto = !Retos.isDeCarrera && Torneos.TorneoSeleccionado == null;
                bool es_carrera = Retos.isDeCarrera;

                if (icono_ticket != null)
                {
                    NGUITools.SetActive(icono_ticket.gameObject, es_reto);
                }

                if (tickets_label != null)
                {
                    NGUITools.SetActive(tickets_label.gameObject, es_reto || es_carrera);
                    tickets_label.GetComponent<UILabel>().text = es_carrera ? Retos.energiaTrabajo.ToString() :
                        Retos.IdLiga > 0 ? Retos.ticketsPartidoLiga.ToString() : Config.Configuracion.costeticketsretos.ToString();
                }
                if (icono_energia != null)
                {
                    NGUITools.SetActive(icono_energia.gameObject, es_carrera);
                }
            }
        }

        if (ContenedorInferior != null)
        {
            if (reset_container)
            {
                UtilidadesNGUI.PlayAllTweens(ContenedorInferior, true, true);
            }
        }

        if (LabelSeleccionarOponente != null)
        {
            // The "pick an opponent" hint shows while no rival is chosen, except in careers.
            bool ver = !Retos.isDeCarrera && Retos.RivalSeleccionado == null;
            NGUITools.SetActive(LabelSeleccionarOponente, ver);
        }
    }
    /// <summary>
    /// Each frame, once a rival is selected without details, requests them a single time: the boss
    /// details in careers, otherwise the rival's by user and game id. Camera 2 is hidden and the
    /// spinner shown until ActualizarImagenRival finishes dressing the rival.
    /// </summary>
    public override void Update()
    {
        base.Update();

        //Cuando han seleccionado un rival, pedimos sus detalles
        if (!_detallesPedidos && Retos.RivalSeleccionado != null && Retos.DetallesRival == null)
        {
            _detallesPedidos = true;
            CamaraJugador2.enabled = false;
            NGUITools.SetActive(SpinnerCargandoRival, true);
            if (!Retos.isDeCarrera)
                StartCoroutine(UtilidadesRedRetos.GetDetalleRival(Retos.RivalSeleccionado.idusuario, Retos.RivalSeleccionado.idjuego, ObtenerDetallesPersonaje));
            else
                StartCoroutine(UtilidadesRedRetos.GetDetalleBoss(ObtenerDetallesPersonaje));
        }
    }

    /// <summary>
    /// Goes back to the tournament rival menu, the leagues screen or the challenges list, checked
    /// in that order, or reloads the Carrera scene in careers.
    /// </summary>
    void BackButtonPressed()
    {
        if (!Retos.isDeCarrera)
        {
            string estado = "GUIRetos";
            if (Torneos.TorneoSeleccionado != null)
                estado = "GUIMenuRival";
            else if (Retos.IdLiga > 0)
                estado = "GUILigas";

            StateManager.Instance.currentState = estado;
        }
        else
            StateManager.Instance.LoadLevel("Carrera");
    }
    void GoSelectRival()
    {
        StateManager.Instance.currentState = "GUIMenuRival";
    }

    /// <summary>
    /// Callback that stores the played match and replaces DetallesRival when the server sent
    /// updated details; on error it only queues a server message.
    /// </summary>
    void GetPartidoFinal(ErrorRedBase error, Retos.StatusGetPartido partido)
    {
        if (error.isOK)
        {
            Retos.PartidoJugado = partido;
            if (partido.detallesactualizados != null)
            {
                Retos.DetallesRival = partido.detallesactualizados;
            }
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServer(error);
        }
    }

    /// <summary>
    /// Redraws the four skill posters from the skills with the current kit, like the end of
    /// ActualizarDatosJugador but without waiting for player data.
    /// </summary>
    private void OnRepararTodo()
    {
        Jugador_Habilidades habilidadesJugador = DatosJugador.Jugador.GetHabilidadesConEquipoActual();

        bool rival = false;
        if (Retos.RivalSeleccionado != null)
            rival = true;
        MostrarHabilidad(CartelAtaque, habilidadesJugador.ataque.ToString(), rival);
        MostrarHabilidad(CartelDefensa, habilidadesJugador.defensa.ToString(), rival);
        MostrarHabilidad(CartelTecnica, habilidadesJugador.tecnica.ToString(), rival);
        MostrarHabilidad(CartelVelocidad, habilidadesJugador.velocidad.ToString(), rival);
    }
}
