using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// Clase que representa los datos del jugador (una única instancia).
/// </summary>
public class DatosJugador : MonoBehaviour
{
    #region Propiedades
    Jugador _jugador;
    /// <summary>
    /// Count of requests sent and not yet answered. Each request method increments it and its
    /// callback decrements it exactly once, whatever the result. ResolviendoPeticiones depends on
    /// the two staying paired. ActualizarRecursos and GetRecursos do neither.
    /// </summary>
    int PeticionesPendientes = 0;
    [HideInInspector]
    public bool CambiosMisiones = false;

    static DatosJugador _instancia;

    /// <summary>
    /// These fields hold what the in-flight request is about, so its callback can apply it. Only
    /// one of each is kept. A second request of the same kind sent before the first answers
    /// replaces the value.
    /// </summary>
    Jugador_Habilidades ultimoIncrementoHabilidades;
    Jugador_Habilidades ultimasHabilidades;
    Item itemEquipandose;
    List<TrabajoCarreraAsignado> trabajosEnAsignacion;
    int CosteTrabajoActual;
    RecetaObjeto recetaFabricandose;
    RecetaObjeto RecetaRecogiendose;
    bool acelerando;
    Item objetoEnCompra;
    List<DatoIncremento> incrementosAplicando;
    public Item itemMejoradoResultante;
    [HideInInspector]
    public ResultadosCompraPack exitoCompraPack;
    Fan fanEnProceso;
    Regalo regaloEnRecogida;
    int idPropiedadenCompra;

    /// <summary>
    /// Acceso al jugador.
    /// </summary>
    public static Jugador Jugador { get { return ObtenerDatosJugador()._jugador; } }
    /// <summary>
    /// True si se está realizando alguna petición de los datos del jugador.
    /// </summary>
    public bool ResolviendoPeticiones { get { return PeticionesPendientes != 0; } }

    /// <summary>
    /// Nos permite saber si aun existe el DatosJugador.
    /// </summary>
    public static bool ExisteInstancia { get { return _instancia != null; } }
    #endregion

    #region Inicialización
    /// <summary>
    /// Obtiene la única instancia de los datos del jugador.
    /// </summary>
    /// <returns>Los datos del jugador.</returns>
    public static DatosJugador ObtenerDatosJugador()
    {
        if (_instancia == null)
        {
            var go = new GameObject();
            // Keeps the singleton alive across scene loads, so its coroutines and pending
            // callbacks survive LoadLevel calls such as the one in OnError.
            DontDestroyOnLoad(go);

            _instancia = go.AddComponent<DatosJugador>();
            go.name = "SingletonDatosJugador";
            // Init runs only for a freshly created instance, so the recharge coroutines start once
            // per instance.
            _instancia.Init();
        }

        return _instancia;
    }

    /// <summary>
    /// Pone a null la instancia de los datos de usuario... Destruyendo esa instancia a futuro
    /// </summary>
    public static void ClearDatosJugador()
    {
        if (_instancia != null)
        {
            // DestroyImmediate removes the object and stops its coroutines at once.
            // ExisteInstancia is then false right away, and the next ObtenerDatosJugador builds a
            // new player.
            DestroyImmediate(_instancia.gameObject);
            _instancia = null;
        }
    }

    /// <summary>
    /// Inicializa el jugador.
    /// </summary>
    void Init()
    {
        _jugador = new Jugador();

        // Started by name so ResetRecargas can stop them. They run on this component and end when
        // its GameObject is destroyed.
        StartCoroutine("RecargadorEnergia", 0);
        StartCoroutine("RecargadorTickets", 0);

    }

	/// <summary>
	/// Corutina que hace la detección de ir subiendo la energía del jugador dependiendo del tiempo que va pasando... una por cada X segundos (X settable en config),
	/// </summary>
	/// <returns>The energia.</returns>
	IEnumerator RecargadorEnergia(double elapsed)
    {
        //Comprobamos que estamos inicializados (antes de doing any if) -- así evitamos nullPointers en entradas por estados
        while (_jugador.recursos == null)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // Both waits poll every half second. The counter below is not touched until the resources
        // and the configuration have arrived.
        while (Config.Configuracion == null)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // Applied once per start, so the server's response time is taken off the countdown that
        // came with the resources. A restart with elapsed 0 leaves it as it is.
        _jugador.recursos.segundosnextenergia -= (float)elapsed;

        while (true)
        {
            if (_jugador.recursos.segundosnextenergia > 0)
            {
                // WaitForSeconds uses scaled time, so the countdown follows Time.timeScale and
                // does not move while the coroutine is stopped.
                yield return new WaitForSeconds(1);
                _jugador.recursos.segundosnextenergia--;
            }
            else //si se nos han colado 3 minus
            {
                // Every full interval past zero adds one more unit on top of the one that was due.
                // With an interval of 180 and the counter at -400, 400/180 floors to 2, so 3 units
                // are added. At exactly 0 only 1 is added.
                int incremento = Mathf.FloorToInt(Mathf.Abs(_jugador.recursos.segundosnextenergia) / Config.ConfigActual.config.intervaloenergia) + 1; //Si el incremento es menor de 3 => incremento = 1, si el incremento es entre 3 y 6 => 2
                _jugador.recursos.energiaactual += incremento;
                // Caps the total at the player's maximum energy. Units over the cap are dropped,
                // not stored.
                _jugador.recursos.energiaactual = Mathf.Min(_jugador.recursos.energia, _jugador.recursos.energiaactual);
                // Keeps the overshoot for the next count. C# % keeps the sign of the dividend, so
                // with an interval of 180 and the counter at -400 the remainder is -40 and the
                // next unit is due in 140 seconds.
                _jugador.recursos.segundosnextenergia = Config.ConfigActual.config.intervaloenergia + _jugador.recursos.segundosnextenergia % Config.ConfigActual.config.intervaloenergia; //guardamos el resto para la siguiente cuenta

            }
        }
    }

    /// <summary>
    /// Corutina que hace la detección de ir subiendo los tickets del jugador dependiendo del tiempo que va pasando... una por cada X segundos (X settable en config)
    /// </summary>
    /// <returns>The tickets.</returns>
    IEnumerator RecargadorTickets(double elapsed)
    {
        //Comprobamos que estamos inicializados (antes de doing any if) -- así evitamos nullPointers en entradas por estados
        while (_jugador.recursos == null)
        {
            yield return new WaitForSeconds(0.5f);
        }

        while (Config.Configuracion == null)
        {
            yield return new WaitForSeconds(0.5f);
        }

        _jugador.recursos.segundosnextticket -= (float)elapsed;

        while (true)
        {
            if (_jugador.recursos.segundosnextticket > 0)
            {
                yield return new WaitForSeconds(1);
                _jugador.recursos.segundosnextticket--;
            }
            else //si se nos han colado 3 minus
            {
                // Same rule as energy: the floor of the overshoot over the interval, plus one.
                int incremento = Mathf.FloorToInt(Mathf.Abs(_jugador.recursos.segundosnextticket) / Config.ConfigActual.config.intervalotickets) + 1; //Si el incremento es menor de 3 => incremento = 1, si el incremento es entre 3 y 6 => 2
                _jugador.recursos.ticketsactual += incremento;
                // Tickets are capped at ticketsmaxima the same way.
                _jugador.recursos.ticketsactual = Mathf.Min(_jugador.recursos.ticketsmaxima, _jugador.recursos.ticketsactual);
                // Same carry as the energy counter: the negative remainder is added to a full
                // interval, so after a long gap the next ticket still comes on schedule.
                _jugador.recursos.segundosnextticket = Config.ConfigActual.config.intervalotickets + _jugador.recursos.segundosnextticket % Config.ConfigActual.config.intervalotickets; //guardamos el resto para la siguiente cuenta
            }
        }
    }

    /// <summary>
    /// Resetea la cuenta de las recargas programadas. Coge el valor configurado en la configuración del servidor.
    /// </summary>
    public void ResetRecargas()
    {
        ResetRecargas(0);
    }

    /// <summary>
    /// Resetea la cuenta de las recargas programadas pasándole el tiempo que se ha tardado en obtenerlas. El tiempo no será menor a 0.
    /// </summary>
    /// <param name="elapsed">tiempo que ha tardado el server en responder</param>
    public void ResetRecargas(double elapsed)
    {
        Debug.Log("ResetRecargas " + elapsed);
        // StopCoroutine with a string only stops coroutines started with that same string, so Init
        // and this method must both start the rechargers by name.
        StopCoroutine("RecargadorEnergia");
        StopCoroutine("RecargadorTickets");

        // Restarted coroutines wait again for resources and configuration, then subtract elapsed
        // from the current counters.
        StartCoroutine("RecargadorEnergia", elapsed);
        StartCoroutine("RecargadorTickets", elapsed);
    }
    #endregion

    #region Habilidades
    /// <summary>
    /// Continua el reparto de los puntos al azar calculando lo que nos queda por repartir para debe uno llegar a 20... 
    /// </summary>
    /// <returns>La lista de habilidades ya repartidas.</returns>
    /// <param name="puntos">Busca esta cantidad de puntos.</param>
    /// <param name="energia">Maximo a buscar entre todos...</param>
    public static Jugador_Habilidades GetAutoHabilidades(int puntos, int energia)
    {
        Jugador_Habilidades jjs = new Jugador_Habilidades();

        EJugadorPosiciones pos = (EJugadorPosiciones)Config.Cuenta.idposicion;
        // Hands out points one at a time in the fixed order ataque, defensa, velocidad, tecnica.
        // Example: 6 points give 2, 2, 1, 1. Zero or negative points give all zeros.
        while (puntos > 0)
        {
            if (puntos > 0)
            {
                jjs.ataque++;
                puntos--;
            }
            if (puntos > 0)
            {
                jjs.defensa++;
                puntos--;
            }
            if (puntos > 0)
            {
                jjs.velocidad++;
                puntos--;
            }
            if (puntos > 0)
            {
                jjs.tecnica++;
                puntos--;
            }

        }
        return jjs;
    }

    void OnError(ErrorRedBase err)
    {
        if (err != null)
        {
            if (!err.isOK)
            {
                // Any failure sends the player to the scene whose name was saved under
                // LoadScene_Prev, then queues the server's message.
                StateManager.Instance.LoadLevel(PlayerPrefs.GetString("LoadScene_Prev"));
                ColaMensajes.EncolarMensajeBasicoServer(err);
            }
        }
        else
        {
            PRINOTRADebug.LogWarning("DatosJugador:Onerror: Error == null !");
        }
    }

    static void NotificarRecargaEnergia(int cantidad)
    {
        var actualAntes = Jugador.recursos.energiaactual - cantidad;
        var energiaTotal = Jugador.recursos.energia;
        var restantes = energiaTotal - actualAntes;
        var toQuedan = Config.ConfigActual.config.intervaloenergia * restantes;

        int secs = toQuedan + 20; // 20s de seguridad
        PRINOTRA.PushMsgManager.PushLocalNotification(secs, "notif_energia", I18N.GetString("notif_energia_cuerpo"), I18N.GetString("notif_energia_accion"));
    }

    public static void IncrementarHabilidades(Jugador_Habilidades nuevasHabilidades)
    {
        if (nuevasHabilidades != null)
        {
            var inst = ObtenerDatosJugador();
            inst.ultimasHabilidades = nuevasHabilidades;
            // The server receives only the difference for each skill. The full target is applied
            // on success. Example: ataque at 10 with 13 requested sends 3.
            inst.ultimoIncrementoHabilidades = new Jugador_Habilidades
            {
                ataque = nuevasHabilidades.ataque - inst._jugador.habilidades.ataque,
                defensa = nuevasHabilidades.defensa - inst._jugador.habilidades.defensa,
                tecnica = nuevasHabilidades.tecnica - inst._jugador.habilidades.tecnica,
                velocidad = nuevasHabilidades.velocidad - inst._jugador.habilidades.velocidad,
                energia = nuevasHabilidades.energia - inst._jugador.habilidades.energia
            };
            inst.StartCoroutine(UtilidadesRedJugador.SetPuntosHabilidades(inst.ultimoIncrementoHabilidades, inst.SetPuntosHabilidadCallback));
            ++inst.PeticionesPendientes;
        }
        else
        {
            PRINOTRADebug.LogError("DatosJugador:IncrementarHabilidades: nuevasHabilidades == null!");
        }
    }
    private void SetPuntosHabilidadCallback(ErrorRedBase error, string dummy)
    {
        // There is no OnError here, so a failed request leaves the skills unchanged with no
        // message and no scene change.
        if (error.isOK)
        {
            _jugador.habilidades = ultimasHabilidades;

            // Only skills that grew are reported.
            if (ultimoIncrementoHabilidades.ataque > 0)
                GA.API.Design.NewEvent("IncrementoHabilidad:ATAQUE", ultimoIncrementoHabilidades.ataque);
            if (ultimoIncrementoHabilidades.defensa > 0)
                GA.API.Design.NewEvent("IncrementoHabilidad:DEFENSA", ultimoIncrementoHabilidades.defensa);
            if (ultimoIncrementoHabilidades.velocidad > 0)
                GA.API.Design.NewEvent("IncrementoHabilidad:VELOCIDAD", ultimoIncrementoHabilidades.velocidad);
            if (ultimoIncrementoHabilidades.tecnica > 0)
                GA.API.Design.NewEvent("IncrementoHabilidad:TECNICA", ultimoIncrementoHabilidades.tecnica);
            if (ultimoIncrementoHabilidades.energia > 0)
                GA.API.Design.NewEvent("IncrementoHabilidad:ENERGIA", ultimoIncrementoHabilidades.energia);

            // Balón de oro
            int totalPuntosRepartidos = Jugador.habilidades.CalcularTotalPuntosRepartidos();
            // The thresholds are checked independently, so a total of 250 asks for both the first
            // and the second achievement on every successful call.
            if (totalPuntosRepartidos >= 100)
                MonoSingleton<SocialManager>.Instance.UnlockAchievementFromApis("achievement_baln_de_oro_i", null);
            if (totalPuntosRepartidos >= 200)
                MonoSingleton<SocialManager>.Instance.UnlockAchievementFromApis("achievement_baln_de_oro_ii", null);
            if (totalPuntosRepartidos >= 400)
                MonoSingleton<SocialManager>.Instance.UnlockAchievementFromApis("achievement_baln_de_oro_iii", null);
        }

        --PeticionesPendientes;
    }

    /// <summary>
    /// Permite obtener las habilidades del jugador, luego saldrá de este estado.
    /// </summary>
    public static void ActualizarHabilidades()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedJugador.GetHabilidades(inst.GetHabilidades));
        ++inst.PeticionesPendientes;
    }
    void GetHabilidades(ErrorRedBase error, Jugador_Habilidades nuevasHabilidades)
    {
        OnError(error);
        if (error.isOK)
        {
            _jugador.habilidades = nuevasHabilidades;
        }
        --PeticionesPendientes;
    }
    #endregion

    #region Recursos
    /// <summary>
    /// Permite obtener los datos de los recursos(energia,...), luego saldrá de este estado.
    /// </summary>
    public static void ActualizarRecursos()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedJugador.GetRecursos(inst.GetRecursos));
    }
    void GetRecursos(ErrorRedBase error, Jugador_Recursos nuevosRecursos)
    {
        AsignarRecursos(nuevosRecursos);
    }

    /// <summary>
    /// Asigna los nuevos recursos al jugador, conservando el estado de subida de nivel, y reinicia las recargas.
    /// </summary>
    /// <param name="nuevosRecursos">Los recursos obtenidos.</param>
    public void AsignarRecursos(Jugador_Recursos nuevosRecursos)
    {
        // Logged before the null checks, so it is recorded even when the resources are not
        // applied.
        if (nuevosRecursos != null && nuevosRecursos.levelup && nuevosRecursos.coinsearned > 0)
        {
            GA.API.Design.NewEvent("EscudosGanados:LevelUp", nuevosRecursos.coinsearned);
        }
        if (nuevosRecursos == null || _jugador == null)
        {
            return;
        }

        Jugador_Recursos anteriores = _jugador.recursos;
        _jugador.recursos = nuevosRecursos;
        // The old resources are read after the swap. On the first assignment they may be null.
        _jugador.recursos.TransferLevelUpStatusFrom(anteriores);
        if (_jugador.habilidades != null)
        {
            // Keeps the skill points in the skills object equal to the ones just received with the
            // resources.
            _jugador.habilidades.phabilidad = _jugador.recursos.phabilidad;
        }
        // Restarts the recharge countdowns from the new counters, with elapsed 0.
        ResetRecargas();
    }
    #endregion

    #region Equipo y Vestuario
    /// <summary>
    /// Permite obtener los datos del equipo, luego saldrá de este estado.
    /// </summary>
    public static void ActualizarEquipo()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedEquipamiento.GetEquipo(inst.GetEquipo));
        ++inst.PeticionesPendientes;
    }

    /// <summary>
    /// Permite obtener los datos del equipamiento (vestuario) del jugador, luego saldrá de este estado.
    /// </summary>
    public static void ActualizarEquipamiento()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedEquipamiento.GetEquipamiento(inst.GetEquipamiento));
        ++inst.PeticionesPendientes;
    }
    void GetEquipo(ErrorRedBase error, Equipo nuevoEquipo)
    {
        if (error.isOK) _jugador.equipo = nuevoEquipo;
        // Runs even on error and relinks the wardrobe with whatever team is loaded.
        // GetEquipamiento does the same, so the two answers can arrive in either order.
        if (_jugador.equipamiento != null)
        {
            _jugador.equipamiento.ActualizarEquipados(_jugador.equipo);
        }
        --PeticionesPendientes;
    }
    void GetEquipamiento(ErrorRedBase error, Equipamiento nuevoEquipamiento)
    {
        if (error.isOK) _jugador.equipamiento = nuevoEquipamiento;
        if (_jugador.equipamiento != null)
        {
            // Every item in the received wardrobe is marked as bought.
            _jugador.equipamiento.SetState(Item.State.Bought);
            if (_jugador.equipo != null)
            {
                _jugador.equipamiento.ActualizarEquipados(_jugador.equipo);
            }
        }

        --PeticionesPendientes;
    }

    /// <summary>
    /// Equipa un objeto adquirido por el jugador.
    /// </summary>
    /// <param name="objeto">El objeto a equipar.</param>
    public static void EquiparObjeto(Item objeto)
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedEquipamiento.EquiparObjeto(objeto.id, inst.ObjetoEquipadoCallback));
        inst.itemEquipandose = objeto;
        ++inst.PeticionesPendientes;
    }

    /// <summary>
    /// Equipa un objeto adquirido por el jugador y ejecuta un callback cuando termina
    /// </summary>
    /// <param name="objeto">El objeto a equipar.</param>
    public static void EquiparObjeto(Item objeto, JugadorCallback cb)
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedEquipamiento.EquiparObjeto(objeto.id, (ErrorRedBase err, string dummy) =>
        {
            inst.ObjetoEquipadoCallback(err, dummy);
            if (cb != null)
                cb(err != null && err.isOK);
        }));
        inst.itemEquipandose = objeto;
        ++inst.PeticionesPendientes;
    }
    void ObjetoEquipadoCallback(ErrorRedBase error, string dummy)
    {
        OnError(error);
        if (error.isOK)
        {
            if (itemEquipandose != null)
            {
                ObjetoEquipado(itemEquipandose);
            }
        }

        --PeticionesPendientes;
    }
    /// <summary>
    /// Check all achievements related with equipment.
    /// </summary>
    public static void CheckLogrosEquipo()
    {
        if (Jugador != null && Jugador.equipo != null)
        {
            int total = Jugador.equipo.CalcularIncrementoTotalAcumulado();
            // The thresholds 150, 300 and 600 are checked independently, so higher totals ask for
            // every lower tier again.
            if (total >= 150)
                MonoSingleton<SocialManager>.Instance.UnlockAchievementFromApis("achievement_equipacin_estrella_i", null);
            if (total >= 300)
                MonoSingleton<SocialManager>.Instance.UnlockAchievementFromApis("achievement_equipacin_estrella_ii", null);
            if (total >= 600)
                MonoSingleton<SocialManager>.Instance.UnlockAchievementFromApis("achievement_equipacin_estrella_iii", null);
        }
    }
    /// <summary>
    /// Acciones que se dan al equipar un objeto.
    /// </summary>
    /// <remarks>
    /// Parche temporal debido al cambio en el equipamiento por categorías.
    /// Habrá que revisar todo el sistema de equipamiento y vestuario.
    /// </remarks>
    /// <param name="objeto">El objeto equipado.</param>
    public void ObjetoEquipado(Item objeto)
    {
        Jugador.equipo.SetEquipado(objeto);
        CheckLogrosEquipo();
        // Every active Character with ConfigPrefix "Jugador" shows the item and saves its
        // configuration. FindObjectsOfType skips inactive objects.
        UnityEngine.Object[] Characters = FindObjectsOfType(typeof(Character));
        foreach (Character Character in Characters)
        {
            if (Character.ConfigPrefix == "Jugador")
            {
                Character.ShowItem(objeto);
                Character.SaveConfig();
            }
        }
    }


	/// <summary>
	/// Permite obtener los datos del inventario, luego saldrá de este estado.
	/// </summary>
	public static void ActualizarInventario()
	{
		var inst = ObtenerDatosJugador();
		inst.StartCoroutine(UtilidadesRedInventario.GetInventario(inst.GetInventario));
		++inst.PeticionesPendientes;
	}
	void GetInventario(ErrorRedBase error, Inventario nuevoInventario)
	{
		OnError(error);
		if (error.isOK)
		{
			_jugador.inventario = nuevoInventario;
		}
		--PeticionesPendientes;
	}
    #endregion

    #region Carrera
    /// <summary>
    /// Permite obtener los datos de la carrera, luego saldrá de este estado.
    /// </summary>
    public static void ActualizarCarreraCompleta()
    {
        var inst = ObtenerDatosJugador();
        // Incremented before the coroutine starts because it may wait several frames for the
        // account and the Facebook friends before sending. The matching decrement is in
        // GetCarreraCompleta.
        ++inst.PeticionesPendientes;
        inst.StartCoroutine(inst.GetCarreraCompletaConAmigos());
    }
    IEnumerator GetCarreraCompletaConAmigos()
    {
        while(Config.Cuenta == null)
            yield return new WaitForEndOfFrame();

        List<string> lstAmigos = null;
        var fb = MonoSingleton<PRINOTRAFacebookManager>.Instance;
        var datosfacebook = Config.Cuenta.GetCredencial(Config.DatosCuenta.CredencialesConocidas.facebook);
        // Friends are only requested when the Facebook session belongs to the same user as the
        // account's Facebook credential. Otherwise, or if the friends call fails, null is sent as
        // the friend list.
        if (fb.IsSessionValid && fb.UserInfoAvailable && datosfacebook != null && datosfacebook.id == fb.UserId)
        {
            bool obtenidoAmigos = false;
            fb.GetFriendInfo((bool sucess, PRINOTRAFacebookManager.FriendInfo[] friends) =>
            {
                if (sucess)
                {
                    lstAmigos = new List<string>();
                    foreach (var amigo in friends)
                    {
                        lstAmigos.Add(amigo.id);
                    }
                }

                obtenidoAmigos = true;
            });

            // Waits until the friends callback has run, whether it succeeded or not.
            while(!obtenidoAmigos)
                yield return new WaitForEndOfFrame();
        }

        StartCoroutine(UtilidadesRedCarrera.GetCarreraCompleta(lstAmigos, GetCarreraCompleta));
    }


    /// <summary>
    /// Permite obtener los datos de la carrera, luego saldrá de este estado.
    /// </summary>
    void GetCarreraCompleta(ErrorRedBase error, Carrera nuevaCarrera)
    {
        OnError(error);
        if (error.isOK)
        {
            _jugador.carrera = nuevaCarrera;
            _jugador.carrera.RevincularPaises();
        }
        --PeticionesPendientes;
    }

    /// <summary>
    /// Envía al servidor la nueva asignación de trabajos y actualiza el jugador luego.
    /// </summary>
    /// <param name="trabajos">Trabajos.</param>
    public static void AsignarTrabajos(List<TrabajoCarreraAsignado> trabajos)
    {
        var inst = ObtenerDatosJugador();

        List<Carrera.TiposTrabajo> l = new List<Carrera.TiposTrabajo>();
        foreach (TrabajoCarreraAsignado t in trabajos)
        {
            l.Add(t.tipo);
        }

        // Only the job types are sent. The full list is kept and becomes the career's assignment
        // once the server accepts it.
        inst.trabajosEnAsignacion = trabajos;
        inst.StartCoroutine(UtilidadesRedCarrera.AsignarTrabajos(l, inst.GetResultadoAsignacion));
        ++inst.PeticionesPendientes;
    }
    void GetResultadoAsignacion(ErrorRedBase error, string dummy)
    {
        OnError(error);
        if (error.isOK)
        {
            _jugador.carrera.trabajosasignados = trabajosEnAsignacion;

            // Schedules a reminder one hour before the day ends, in local time. Example: findia at
            // 20:00 and now at 18:30 give a notification in 1800 seconds. If less than an hour
            // remains, none is sent.
            var finprox = _jugador.carrera.tiempos.findia.AddHours(-1);
            var diff = finprox - System.DateTime.Now;
            if (diff > TimeSpan.Zero)
            {
                // 1) mandar notificacion de aviso regular
                PRINOTRA.PushMsgManager.PushLocalNotification(diff.TotalSeconds, "balf_carrera_jornadapendiente", I18N.GetString("carrera_pocotiemporestante"), string.Empty);
            }
        }
        --PeticionesPendientes;
    }

    /// <summary>
    /// Función que avisa de que iniciamos uno de los trabajos asignados. A partir de aquí ya no se puede desasignar ni se pueden asignar nuevos trabajos.
    /// </summary>
    /// <param name="costeEnergia">El coste de energia del trabajo, si no se pasa, se coge el de la config</param>
    public static void IniciarTrabajo(int? costeEnergia = null, string extra = null)
    {
        var inst = ObtenerDatosJugador();
        // Cost stored for the analytics event sent when the start is confirmed. It defaults to the
        // energy in the current job's info.
        inst.CosteTrabajoActual = costeEnergia.HasValue ? costeEnergia.Value : Jugador.carrera.GetInfoTrabajo().energia;

        inst.StartCoroutine(UtilidadesRedCarrera.IniciarTrabajo(Jugador.carrera.getIndiceTrabajoActual(), extra, inst.GetResultadoInicioTrabajo));
        ++inst.PeticionesPendientes;
    }
    void GetResultadoInicioTrabajo(ErrorRedBase error, string dummy)
    {
        OnError(error);
        if (error.isOK)
        {
            GA.API.Design.NewEvent("EnergiaGastada:RealizarTrabajo", CosteTrabajoActual);
            GA.API.Design.NewEvent("TrabajoRealizado:" + _jugador.carrera.GetInfoTrabajo().tipo.ToString());
        }
        --PeticionesPendientes;
    }

    /// <summary>
    /// Envía los resultados de un trabajo al servidor y luego actualiza el jugador. Saldrá de la puntuación.
    /// </summary>
    /// <param name="puntosNuevos">Puntos del trabajo.</param>
    /// <param name="puntosTotales">Puntos totales de la carrera... solo en caso del trabajo de informes (otro numer si no).</param>
    public static void PuntuarTrabajo(int puntosNuevos, int puntosTotales = 0)
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedCarrera.PuntuarTrabajo(Jugador.carrera.getIndiceTrabajoActual(), puntosNuevos, puntosTotales, inst.GetResultadoRealizacionTrabajo));
        ++inst.PeticionesPendientes;
    }

    /// <summary>
    /// Envía al servidor los datos del descanso y actualiza el jugador.
    /// </summary>
    public static void CompletarDescanso()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedCarrera.CompletarDescanso(Jugador.carrera.getIndiceTrabajoActual(), inst.GetResultadoRealizacionTrabajo));
        ++inst.PeticionesPendientes;
    }
    /// <summary>
    /// Shared by PuntuarTrabajo and CompletarDescanso. Both apply the reward to the current job.
    /// </summary>
    void GetResultadoRealizacionTrabajo(ErrorRedBase error, RecompensaTrabajo recompensa)
    {
        // Cleared before the answer is checked, so a failed request never leaves the previous
        // job's reward in place.
        Carrera.ultimaRealizacion = null;
        OnError(error);

        if (error.isOK && recompensa != null)
        {
            TrabajoCarreraAsignado asig = _jugador.carrera.getTrabajoActual();
            asig.recompensa = recompensa;
            // A new reward starts as unprocessed, so whoever reads it handles it once.
            asig.recompensaProcesada = false;

            Carrera.ultimaRealizacion = recompensa;

            if (recompensa.nuevaconfig != null) //Comprobamos que el trabajo no ha llegado al máximo
            {
                _jugador.carrera.SetInfoTrabajo(asig.tipo, recompensa.nuevaconfig);
            }
        }
        --PeticionesPendientes;
    }

    /// <summary>
    /// Le pide al servidor realizar las comprobaciones finales de la jornada y actualiza el jugador despues.
    /// </summary>
    public static void RecogerRecompensas()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedCarrera.RecogerRecompensas(inst.GetResultadoRecogerRecompensas));
        ++inst.PeticionesPendientes;
    }
    void GetResultadoRecogerRecompensas(ErrorRedBase error, ResolucionJornada resolucion)
    {
        // Set to false first, so only a successful answer leaves the day marked as resolved.
        _jugador.carrera.jornadaresuelta = false;
        OnError(error);
        if (error.isOK)
        {
            _jugador.carrera.jornadaresuelta = true;

            // Cancels the reminder scheduled in GetResultadoAsignacion, which uses the same id.
            PRINOTRA.PushMsgManager.ClearLocalNotificationWithId("balf_carrera_jornadapendiente");

           // Apuntamos los ingresos conseguidos
            RecompensaTrabajo rec = _jugador.carrera.recompensaAcumulada;
            if (rec.fama > 0)
            {
                GA.API.Design.NewEvent("FamaGanada:RecompensaTrabajo", rec.fama);
            }
            if (rec.creditos > 0)
            {
                GA.API.Design.NewEvent("DineroGanado:RecompensaTrabajo", rec.creditos);
            }
            if (rec.phabilidad > 0)
            {
                GA.API.Design.NewEvent("PuntosHabilidadGanados:RecompensaTrabajo", rec.phabilidad);
            }
        }
        --PeticionesPendientes;
    }


    /// <summary>
    /// Le pide al servidor el saltarnos el día de carrera actual, comiéndonos los escudos y después actualiza el jugador.
    /// </summary>
    public static void SaltarDiaCarrera()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedCarrera.DesbloquearDia(inst.GetResultadoAvanceDia));
        ++inst.PeticionesPendientes;
    }
    void GetResultadoAvanceDia(ErrorRedBase error, string dummy)
    {
        OnError(error);
        if (error.isOK)
        {
            //Actualizamos al jugador y test
            _jugador.carrera.SaltarDia();

            GA.API.Design.NewEvent("EscudosGastados:AvanceDia", Config.Configuracion.costedesbloqueodiacarrera);
        }
        --PeticionesPendientes;
    }

    public void SetResultadoPartido(Retos.RecompensaPartidoBase resultado)
    {
        if (resultado.misionesactualizadas != null)
        {
            ActualizarMisionesPendientes(resultado.misionesactualizadas);
        }

        if (resultado.nuevashabilidades != null)
        {
            _jugador.habilidades = resultado.nuevashabilidades;
        }
    }

    public void SetResultadoPartidoCarrera(ResolucionPartidoCarrera resultado, bool partidoGanado)
    {
        if (resultado.nuevosdatoscarrera != null)
        {
            _jugador.carrera.AmpliarDatos(resultado.nuevosdatoscarrera, partidoGanado);
        }

        if (resultado.objetorecompensa != null)
        {
            if (_jugador.equipamiento != null)
            {
				_jugador.equipamiento.objetos.Add(resultado.objetorecompensa);
			}
        }

        if (resultado.nuevainfotrabajos != null)
        {
            _jugador.carrera.infotrabajos = resultado.nuevainfotrabajos;
        }
    }
    #endregion

    #region Crafting
    /// <summary>
    /// Permite obtener los datos de las recetas de los objetos... para poder fabricarlos. Los guarda en el jugador.
    /// </summary>
    public static void ActualizarRecetas()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedCrafting.GetRecetasObjetos(inst.GetRecetasObjetos));
        ++inst.PeticionesPendientes;
    }
    void GetRecetasObjetos(ErrorRedBase error, IndiceCrafting nuevoIndice)
    {
        OnError(error);
        // Created even on error, so recetario is never null after this callback.
        if (_jugador.recetario == null)
        {
            _jugador.recetario = new IndiceCrafting();
        }
        if (error.isOK)
        {
            _jugador.recetario.recetasObjetos = nuevoIndice.recetasObjetos;
            // Procesamos los datos obtenidos, poniendo los correctos.
            _jugador.recetario.recetasObjetos.ForEach(obj => obj.ProcesarDatos());
        }

        --PeticionesPendientes;
    }
    /// <summary>
    /// Realiza la construcción de un objeto determinado.
    /// </summary>
    /// <param name="receta">Receta.</param>
    public static void CrearObjeto(RecetaObjeto receta)
    {
        var inst = ObtenerDatosJugador();
        inst.recetaFabricandose = receta;
        inst.StartCoroutine(UtilidadesRedCrafting.CrearObjeto(receta.idReceta, inst.GetResultadoCraftingObjeto));
        ++inst.PeticionesPendientes;
    }
    /// <summary>
    /// Para que el servidor pudiera iniciarnos una fabricación del objeto indicado.. pudiendo comprar obviando lo que tenemos.
    /// </summary>
    /// <param name="receta">receta</param>
    public static void ComprarYCrearObjeto(RecetaObjeto receta)
    {
        var inst = ObtenerDatosJugador();
        inst.recetaFabricandose = receta;
        inst.StartCoroutine(UtilidadesRedCrafting.ComprarYCrearObjeto(receta.idReceta, inst.GetResultadoCraftingObjeto));
        ++inst.PeticionesPendientes;
    }
    void GetResultadoCraftingObjeto(ErrorRedBase error, ResultadoCrafting resultado)
    {
        OnError(error);
        if (error.isOK)
        {
            GA.API.Design.NewEvent("ObjetoCrafteado", recetaFabricandose.idResultado);
            // Read before the recipe list and inventory are replaced below, since both values
            // depend on the materials held before crafting.
            bool inventoryDeductible = recetaFabricandose.MaterialesSuficientes();
            int escudos = 0;
            if (!inventoryDeductible)
            {
                escudos = recetaFabricandose.EscudosNecesariosParaComprarSegunDisponibles();
            }

            // This call also decrements PeticionesPendientes. That is why the success branch has
            // no decrement of its own and only the else branch does.
            GetRecetasObjetos(error, resultado.recetario);
            if (resultado.inventario != null)
            {
                _jugador.inventario = resultado.inventario;
            }
            ActualizarMisionesPendientes(resultado.misionesactualizadas);

            if (inventoryDeductible)
            {
                GA.API.Design.NewEvent("DineroGastado:CraftObjeto", recetaFabricandose.costefabricacion);
            }
            else
            {
                GA.API.Design.NewEvent("EscudosGastados:CraftObjeto", escudos);
            }

            // Example: vo 3 and tiempofabricacion 60 give 180 seconds. The notification is
            // scheduled 20 seconds later, at 200.
            float secs = recetaFabricandose.vo * Config.ConfigActual.config.tiempofabricacion;

            // The id "objeto_" + idReceta is the one cleared when the craft is sped up in
            // GetFabricacionObjetoFinalizada.
            PRINOTRA.PushMsgManager.PushLocalNotification(secs + 20.0f, "objeto_" + recetaFabricandose.idReceta, string.Format(I18N.GetString("notif_crafting_cuerpo"), recetaFabricandose.nombreResultado), I18N.GetString("notif_crafting_accion"));
        }
        else
        {
            --PeticionesPendientes;
        }
    }
    /// <summary>
    /// Recibe un objeto que se ha fabricado, que ya no hay que tenerlo en cuenta... se le muestra al jugador y se le añade a su inventario.
    /// </summary>
    /// <param name="receta">La receta que se ha terminado de fabricar.</param>
    public static void RecogerObjetoFabricado(ref RecetaObjeto receta)
    {
        var inst = ObtenerDatosJugador();
        inst.RecetaRecogiendose = receta;
        inst.StartCoroutine(UtilidadesRedCrafting.RecogerObjetoFabricado(receta.idReceta, inst.GetFabricacionObjetoFinalizada));
        ++inst.PeticionesPendientes;
    }

    /// <summary>
    /// Termino la fabricación... nos lo acabamos de fumar con escudos
    /// </summary>
    /// <param name="receta">Receta del objeto que se queda finalizado.</param>
    public static void TerminarObjetoFabricacion(ref RecetaObjeto receta)
    {
        var inst = ObtenerDatosJugador();
        inst.RecetaRecogiendose = receta;
        // Makes the shared callback log the shields spent and cancel the craft notification.
        inst.acelerando = true;
        inst.StartCoroutine(UtilidadesRedCrafting.TerminarObjetoFabricacion(receta.idReceta, inst.GetFabricacionObjetoFinalizada));
        ++inst.PeticionesPendientes;
    }
    void GetFabricacionObjetoFinalizada(ErrorRedBase error, Item objeto)
    {
        OnError(error);
        if (error.isOK)
        {
            ColaMensajes.EncolarMensajeObtenciones(objeto, objeto.CompradoFabricadoCallback);

            // Clearing the time marks the recipe as no longer in production.
            RecetaRecogiendose.tiempofabricacion = null;
            GA.API.Design.NewEvent("ObjetoRecogido:" + objeto.GetCategoria(), objeto.idobjeto);
            // Set only by TerminarObjetoFabricacion. It is reset here after the shield spend is
            // logged and the craft notification is cancelled.
            if (acelerando)
            {
                acelerando = false;

                GA.API.Design.NewEvent("EscudosGastados:AcelerarCrafting", RecetaRecogiendose.costeAcelerar);
                PRINOTRA.PushMsgManager.ClearLocalNotificationWithId("objeto_" + RecetaRecogiendose.idReceta);
            }

            MonoSingleton<SocialManager>.Instance.ReportProgressFromApis("achievement_diseador_maestro_i", 1, null);
            MonoSingleton<SocialManager>.Instance.ReportProgressFromApis("achievement_diseador_maestro_ii", 1, null);
            MonoSingleton<SocialManager>.Instance.ReportProgressFromApis("achievement_diseador_maestro_iii", 1, null);
        }
        --PeticionesPendientes;
    }
    #endregion

    #region Tienda
    internal static void ActualizarDatosTiendaObjetos(EInventarioSlot category, int pageNumber, JugadorCallback callback)
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedTienda.GetObjetosTienda(pageNumber, category, (ErrorRedBase error, Tienda storeData) =>
        {
            inst.GetObjetosTienda(error, storeData, category, pageNumber);
            if (callback != null)
                callback(error != null && error.isOK);
        }));
        ++inst.PeticionesPendientes;
    }

    /// <summary>
    /// Permite obtener los datos de los objetos en tienda segun la categoria, los guarda en el jugador.
    /// El llamante especifica que parámetros de busqueda usar (es decir, en que categoria buscar y que página).
    /// 
    /// El resultado llega a un StateMsg que depende de la cuenta (es decir, debes pasar los pasos de cuenta antes de poder usarlo)
    /// </summary>
    /// <param name="category">Category.</param> The category
    /// <param name="pageNumber">Page number.</param> The page number
    public static void ActualizarDatosTiendaObjetos(EInventarioSlot category, int pageNumber)
    {
        ActualizarDatosTiendaObjetos(category, pageNumber, null);
    }

    /// <summary>
    /// Permite obtener los datos de la tienda correspondiente a la primera categoria, los guarda en el jugador.
    /// </summary>
    public static void ActualizarDatosTiendaObjetos()
    {
        // Default view: the first category, first page.
        ActualizarDatosTiendaObjetos(EInventarioSlot.Camiseta, 0);
    }

	/// <summary>
	/// Realiza la petición de los packs de la tienda.
	/// </summary>
    public static void ActualizarDatosTiendaPacks()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedTienda.GetPacks(inst.GetPacksTienda));
        ++inst.PeticionesPendientes;
    }

    /// <summary>
    /// Asigna los datos de la tienda obtenidos.
    /// </summary>
    /// <param name="error">Error.</param> El posible error obtenido
    /// <param name="nuevosDatos">Datos de la tienda.</param> Los datos nuevos de la tienda.
    void GetObjetosTienda(ErrorRedBase error, Tienda nuevosDatos, EInventarioSlot slot, int pageNumber)
    {
        OnError(error);

        if (_jugador.tienda == null)
        {
            _jugador.tienda = new Tienda();
        }
        if (error.isOK)
        {
            Tienda.PostProcess(nuevosDatos.objetos);

            _jugador.tienda.totalpercategory = nuevosDatos.totalpercategory;
            _jugador.tienda.elementsperpage = nuevosDatos.elementsperpage;
            // Position of the page's first item. Example: page 2 with 20 items per page starts at
            // 40.
            _jugador.tienda.UpdateItemsCatalog(slot, nuevosDatos.objetos, ((pageNumber * nuevosDatos.elementsperpage)));
        }
        --PeticionesPendientes;
    }
    /// <summary>
    /// Asigna los datos de los packs de la tienda obtenidos.
    /// </summary>
    /// <param name="error">Error.</param> El posible error obtenido
    /// <param name="nuevosDatos">Datos de la tienda.</param> Los datos nuevos de la tienda.
    void GetPacksTienda(ErrorRedBase error, Tienda nuevosDatos)
    {
        OnError(error);

        if (_jugador.tienda == null)
        {
            _jugador.tienda = new Tienda();
        }
        if (error.isOK)
        {
            _jugador.tienda.packs = nuevosDatos.packs;
        }
        --PeticionesPendientes;
    }

    /// <summary>
    /// Realiza la petición de compra del objeto indicado. El callbackCompra se ejecuta cuando acaba
    /// </summary>
    /// <param name="objeto">Objeto a comprar.</param>
    public static void ComprarObjetoTienda(Item objeto)
    {
        ComprarObjetoTienda(objeto, null);
    }

    /// <summary>
    /// Realiza la petición de compra del objeto indicado. El callbackCompra se ejecuta cuando acaba
    /// </summary>
    /// <param name="objeto">Objeto a comprar.</param>
    public static void ComprarObjetoTienda(Item objeto, JugadorCallback cb)
    {
        var inst = ObtenerDatosJugador();
        inst.objetoEnCompra = objeto;
        inst.StartCoroutine(UtilidadesRedTienda.ComprarObjetoTienda(objeto.idobjeto, (err, resultado) =>
        {
            inst.GetComprarObjetoTienda(err, resultado);
            if (cb != null)
                cb(err != null && err.isOK);
        }));
        ++inst.PeticionesPendientes;
    }
    /// <summary>
    /// Realiza una petición de compra que constará de dos items a comprar... así se comprueban los escudos y eso todo junto.
    /// </summary>
    /// <param name="objetos">Objetos.</param>
    /// <param name="cb">El callback al terminar la compra.</param>
    public static void ComprarObjetosEnBatch(List<Item> objetos, JugadorCallback cb)
    {
        var idsObjetos = new List<int>();
        foreach (var obj in objetos)
        {
            idsObjetos.Add(obj.idobjeto);
        }

        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedTienda.ComprarObjetosBatch(idsObjetos, (err, resultado) =>
        {
            if (resultado != null)
            {
                var list = new List<Item>(resultado);
                inst.GetComprarObjetoTiendaBatch(err, list);
            }
            else
            {
                // A null result is treated as an empty batch. The callback then reports failure
                // even if the error is OK.
                inst.GetComprarObjetoTiendaBatch(err, new List<Item>());
            }

            if (cb != null)
                cb(resultado != null && err != null && err.isOK);
        }));
        ++inst.PeticionesPendientes;
    }

    void CallbackSinDinero(bool acept)
    {
        if (acept)
        {
            ColaMensajes.EncolarMensajeTiendaDinero();
        }
    }
    void CallbackSinEscudos(bool acept)
    {
        if (acept)
        {
            ColaMensajes.EncolarMensajeTiendaEscudos();
        }
    }

    /// <summary>
    /// Guarda los datos de la tienda obtenidos.
    /// </summary>
    /// <param name="error">Error.</param> El posible error obtenido
    /// <param name="resultadoCompra">Resultado de la compra.</param> El resultado de un objeto comprado
    void GetComprarObjetoTienda(ErrorRedBase error, ResultadoCompraItem resultadoCompra)
    {
        // The purchase callbacks do not call OnError, so a failed purchase never sends the player
        // back to the previous scene. Once the player accepts, code 4 opens the shield store and
        // code 5 the money store. Code 3 and any other code only show the server message.
        if (!error.isOK)
        {
            switch (error.codigo)
            {
                case 3:
                    ColaMensajes.EncolarMensajeBasicoServer(error);
                    break;
                case 4:
                    ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, CallbackSinEscudos);
                    break;
                case 5:
                    ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, CallbackSinDinero);
                    break;
                default:
                    ColaMensajes.EncolarMensajeBasicoServer(error);
                    break;
            }
        }
        else
        {
            ActualizarResultadoCompra(resultadoCompra.objeto);
        }
        --PeticionesPendientes;
    }
    /// <summary>
    /// Same error handling as the single purchase. On success every returned item goes through
    /// ActualizarResultadoCompra.
    /// </summary>
    void GetComprarObjetoTiendaBatch(ErrorRedBase error, List<Item> batch)
    {
        if (!error.isOK)
        {
            switch (error.codigo)
            {
                case 3:
                    ColaMensajes.EncolarMensajeBasicoServer(error);
                    break;
                case 4:
                    ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, CallbackSinEscudos);
                    break;
                case 5:
                    ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, CallbackSinDinero);
                    break;
                default:
                    ColaMensajes.EncolarMensajeBasicoServer(error);
                    break;
            }
        }
        else
        {
            foreach (var obj in batch)
                ActualizarResultadoCompra(obj);
        }
        --PeticionesPendientes;
    }

    /// <summary>
    /// Pasos extra tras comprar un objeto en la tienda.
    /// </summary>
    /// <param name="item">Item comprado</param>
    private void ActualizarResultadoCompra(Item item)
    {
        // Stores a flag that at least one store purchase has been made.
        PlayerPrefs.SetInt("Tienda_CompraRealizada", 1);
        ColaMensajes.EncolarMensajeObtencionesTienda(item, item.CompradoYEquipadoCallback);

        GA.API.Design.NewEvent("ObjetoComprado:" + item, item.idobjeto);
        if (item.IsPersonalizado())
        {
            GA.API.Design.NewEvent("OfertaPersonalizada:Comprada", item.precio);
        }
        else if (item.IsEdicionLimitada() && item.precio > 0)
        {
            var asType = item.tiendaprecio == Item.PriceType.Shields ? "ESCUDOS" : "CASH";
            GA.API.Design.NewEvent("OfertaLimitada:Comprada:" + asType, item.precio);
        }
        if (item.precio > 0)
        {
            var asCurr = item.tiendaprecio == Item.PriceType.Shields ? "EscudosGastados" : "DineroGastado";
            GA.API.Design.NewEvent(asCurr + ":CompraObjeto", item.precio);
        }

        // Sí, es cutre debido a término "mecenas" que suena artificial traducido al inglés "collector"
        MonoSingleton<SocialManager>.Instance.UnlockAchievementFromApis("achievement_collector", null);

        // The item must be in the wardrobe before SetEquipado and ActualizarEquipados run on it.
        _jugador.ActualizarOAnyadirAEquipamiento(item);
        _jugador.equipo.SetEquipado(item);
        _jugador.equipamiento.ActualizarEquipados(_jugador.equipo);
    }
    #endregion

    #region Mejora de Objetos
    /// <summary>
    /// Realiza la petición de mejora de un objeto determinado en base a ciertos puntos de habilidad.
    /// </summary>
    /// <param name="item">Item.</param>
    /// <param name="incrementos">Incrementos.</param> Los incrementos de puntosd de habilidad correspondientes para mejorar el objeto. Importante que estén ordenadas del mismo modo en el que se muestra el resumen del incremento en el panel.
    public static void MejorarObjeto(Item item, List<DatoIncremento> incrementos)
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedTienda.MejorarObjeto(item, incrementos, inst.GetObjetoMejorado));
        inst.incrementosAplicando = incrementos;
        // Reset so callers can tell when the new answer has arrived. It stays null if the upgrade
        // fails.
        inst.itemMejoradoResultante = null;
        ++inst.PeticionesPendientes;
    }
    void GetObjetoMejorado(ErrorRedBase error, Item nuevo)
    {
        OnError(error);
        if (error.isOK)
        {
            itemMejoradoResultante = nuevo;

            if (incrementosAplicando != null)
            {
                foreach (DatoIncremento incremento in incrementosAplicando)
                {
                    GA.API.Design.NewEvent("MejoraObjeto:" + incremento.Atributo.ToString());
                }
            }
            else
            {
                Debug.LogError("¿Hemos mejorado un objeto y no tenemos los incrementos?");
            }
        }

        --PeticionesPendientes;
    }
    #endregion

    #region Packs
    /// <summary>
    /// Realiza la compra de un pack de la tienda.
    /// </summary>
    /// <param name="pack">Pack seleccionado.</param>
    /// <param name="potencia">Potencia.</param>
    public static void ComprarPack(PackTienda pack, int potencia)
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedTienda.ComprarPack(pack.idpack, potencia, inst.GetPackComprado));
        // Preset to Fallo, so anything that reads the result before the answer, or after an
        // unmatched error, sees a failure.
        inst.exitoCompraPack = ResultadosCompraPack.Fallo;
        ++inst.PeticionesPendientes;
    }
    /// <summary>
    /// Realiza la compra de un pack de la tienda.
    /// </summary>
    /// <param name="pack">Pack seleccionado.</param>
    /// <param name="potencia">Potencia.</param>
    public static void ComprarPack(PackTienda pack, int potencia, JugadorCallback callback)
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedTienda.ComprarPack(pack.idpack, potencia, (error, returnedPack) =>
        {
            inst.GetPackComprado(error, returnedPack);
            if (callback != null)
                callback(error != null && error.isOK);
        }));
        inst.exitoCompraPack = ResultadosCompraPack.Fallo;
        ++inst.PeticionesPendientes;
    }
    /// <summary>
    /// Outcome of the last pack purchase, read through exitoCompraPack.
    /// </summary>
    public enum ResultadosCompraPack
    {
        Exito, Fallo, Caducado
    };
    void GetPackComprado(ErrorRedBase error, PackTienda pack)
    {
        OnError(error);
        // A null pack counts as a failure even when the error reports OK.
        if (pack == null)
        {
            exitoCompraPack = ResultadosCompraPack.Fallo;
        }
        else if (error.isOK)
        {
            exitoCompraPack = ResultadosCompraPack.Exito;

            // All items are added to the wardrobe before any of them is equipped.
            foreach (var obj in pack.objetos)
            {
                _jugador.ActualizarOAnyadirAEquipamiento(obj);
            }

            foreach (var obj in pack.objetos)
            {
                _jugador.equipo.SetEquipado(obj);
            }
        }
        else if (error.codigo == 2)
        {
            // Code 2 maps to Caducado. Any other error keeps the Fallo set when the request was
            // sent.
            exitoCompraPack = ResultadosCompraPack.Caducado;
        }

        // Sí, es cutre debido a término "mecenas" que suena artificial traducido al inglés "collector"
        MonoSingleton<SocialManager>.Instance.UnlockAchievementFromApis("achievement_collector", null);

        // Reached on every answer, so the collector achievement above is requested whatever the
        // outcome.
        --PeticionesPendientes;
    }
    #endregion

    #region Recarga Energia/Tickets
    /// <summary>
    /// Realiza la petición de recarga de la energía del jugador.
    /// </summary>
    public static void RecargarEnergia()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedJugador.RecargaEnergia(inst.GetRecargaEnergia));
        ++inst.PeticionesPendientes;
    }
    /// <summary>
    /// Realiza la petición de recarga de los tickets del jugador.
    /// </summary>
    public static void RecargarTickets()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedJugador.RecargaTickets(inst.GetRecargaTickets));
        ++inst.PeticionesPendientes;
    }
    void GetRecargaEnergia(ErrorRedBase error, string dummy)
    {
        if (!error.isOK)
        {
            switch (error.codigo)
            {
                // For energy the shield prompt comes on code 5. For tickets it comes on code 10.
                case 5:

                    ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, CallbackSinEscudos);
                    break;
                default:
                    OnError(error);
                    break;
            }
        }
        else
        {
            // On success the OK error object still carries the server's message, which is shown to
            // the player.
            ColaMensajes.EncolarMensajeBasicoServer(error);

            GA.API.Design.NewEvent("EnergiaRecargada", _jugador.recursos.energia);
            GA.API.Design.NewEvent("EscudosGastados:RecargaEnergia", Config.ConfigActual.config.costerecargaenergia);
            PRINOTRA.PushMsgManager.ClearLocalNotificationWithId("notif_energia");
        }
        --PeticionesPendientes;
    }
    void GetRecargaTickets(ErrorRedBase error, string dummy)
    {
        if (!error.isOK)
        {
            switch (error.codigo)
            {
                // Tickets use code 10 for the shield prompt, unlike energy, which uses 5.
                case 10:

                    ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, CallbackSinEscudos);
                    break;
                default:
                    OnError(error);
                    break;
            }
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServer(error);

            GA.API.Design.NewEvent("TicketsRecargados", _jugador.recursos.ticketsactual);
            GA.API.Design.NewEvent("EscudosGastados:RecargaTickets", Config.ConfigActual.config.costerecargatickets);
            PRINOTRA.PushMsgManager.ClearLocalNotificationWithId("notif_tickets");
        }
        --PeticionesPendientes;
    }

    #endregion

    #region Fans
    /// <summary>
    /// Realiza la petición de la información de los fans del jugador.
    /// </summary>
    public static void ActualizarFans()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedFans.GetInfoFans(inst.GetInfoFans));
        ++inst.PeticionesPendientes;
    }
    void GetInfoFans(ErrorRedBase error, InfoFans info)
    {
        OnError(error);
        if (error.isOK)
        {
            _jugador.fans = info;
        }
        --PeticionesPendientes;
    }
    /// <summary>
    /// Realiza la petición de agregar un fan al jugador.
    /// </summary>
    /// <param name="codigo">Codigo del fan.</param>
    public static void AgregarFan(string codigo)
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedFans.AgregarFan(codigo, inst.GetAgregadoFan));
        ++inst.PeticionesPendientes;
    }
    void GetAgregadoFan(ErrorRedBase error, ResultadoAgregarFan resultado)
    {
        if (error.isOK)
        {
            var possiblePremio = Jugador.fans.GetProximoPremio();
            // The new fan is not in the list yet (it is added below), hence the +1. Example: with
            // 4 fans and a prize that needs 5 members, this answer delivers it. Setting entregado
            // to 1 stops it from being shown twice.
            if (possiblePremio != null && possiblePremio.entregado == 0 && possiblePremio.sociosnecesarios == Jugador.fans.fans.Count + 1)
            {
                possiblePremio.entregado = 1;
                ColaMensajes.EncolarMensajeObtencionesPremioFans(possiblePremio, resultado.objeto);
            }
            else
            {
                ColaMensajes.EncolarMensajeBasicoServer(error);
            }
            if (resultado.nuevofan != null)
            {
                _jugador.fans.fans.Add(resultado.nuevofan);
            }
            else
            {
                // When the answer does not include the new fan, the whole list is fetched again.
                ActualizarFans();
            }
            ActualizarMisionesPendientes(resultado.misionesactualizadas);
            GA.API.Design.NewEvent("SocioNuevo");
        }
       else
       {
	       ColaMensajes.EncolarMensajeBasicoServer(error);
       }
        --PeticionesPendientes;
    }
    /// <summary>
    /// Realiza la petición de borrar un fan de la lista de fans del jugador.
    /// </summary>
    /// <param name="fan">Fan a borrar.</param>
    public static void BorrarFan(Fan fan)
    {
        var inst = ObtenerDatosJugador();
        inst.fanEnProceso = fan;
        inst.StartCoroutine(UtilidadesRedFans.BorrarFan(fan.idusuario, inst.GetBorradoFan));
        ++inst.PeticionesPendientes;
    }
    void GetBorradoFan(ErrorRedBase error, string dummy)
    {
        OnError(error);
        if (error.isOK)
        {
            // Removed locally first, then the list is fetched again.
            _jugador.fans.fans.Remove(fanEnProceso);
            ActualizarFans();
            GA.API.Design.NewEvent("SocioBorrado");
        }
        --PeticionesPendientes;
    }
    /// <summary>
    /// Realiza la petición de mandar una invitación a un email desde el jugador.
    /// </summary>
    /// <param name="email">Email.</param>
    public static void InvitarAmigo(string email)
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedFans.InvitarEmail(email, inst.GetInvitacionMandada));
        ++inst.PeticionesPendientes;
    }
    void GetInvitacionMandada(ErrorRedBase error, string dummy)
    {
        ColaMensajes.EncolarMensajeBasicoServer(error);

        --PeticionesPendientes;
        // The invitation event is logged whatever the answer.
        GA.API.Design.NewEvent("SocioInvitado");
    }
    #endregion


    #region Regalos
    /// <summary>
    /// Realiza la petición de la actualización de la información de regalos del jugador
    /// </summary>
    public static void ActualizarRegalos()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedFans.GetInfoRegalos(inst.GetActualizacionRegalos));
        ++inst.PeticionesPendientes;
    }
    void GetActualizacionRegalos(ErrorRedBase error, InfoRegalos regalos)
    {
        // There is no OnError here, so a failed refresh keeps the current gift list.
        if (error.isOK && regalos != null)
        {
            Jugador.regalos = regalos;
        }

        --PeticionesPendientes;
    }
    /// <summary>
    /// Realiza la petición de pasar a recibido de un regalo concreto del jugador.
    /// </summary>
    /// <param name="regalo">Regalo.</param>
    public static void RecogerRegalo(Regalo regalo)
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedFans.SetRecogerRegalo(regalo.id, inst.RegaloRecogido));
        inst.regaloEnRecogida = regalo;
        ++inst.PeticionesPendientes;
    }
    void RegaloRecogido(ErrorRedBase error, ContenidoRegalo resultado)
    {
        OnError(error);
        if (error.isOK)
        {
            // Removed by id, so every entry with that id is dropped.
            Jugador.regalos.listado.RemoveAll(obj => obj.id == regaloEnRecogida.id);

            // A gift without material is treated as a credits gift.
            if (resultado.material != null)
            {
                GA.API.Design.NewEvent("RecogerRegalo:MATERIAL");
                List<MaterialInventario> l = new List<MaterialInventario>();
                l.Add(resultado.material);
                ErrorRedBase b = Config.Localizacion.GetMensaje("regalos_material_abierto");
                string titulo = string.Format(b.titulo, resultado.material.nombre);
                string texto = string.Format(b.mensaje, resultado.material.nombre);
                ColaMensajes.EncolarMensajeObtencionesMaterialesGenerico(l, titulo, texto, null, b.imagen);
                if (resultado.inventario != null)
                {
                    _jugador.inventario = resultado.inventario;
                }
            }
            else //es un regalo de creditos
            {
                GA.API.Design.NewEvent("RecogerRegalo:SORPRESA");

                GA.API.Design.NewEvent("DineroGanado:RegaloSorpresa", resultado.creditos);
                ErrorRedBase b = Config.Localizacion.GetMensaje("regalos_creditos_abierto");
                ColaMensajes.EncolarMensajeObtencionesRecompensasGenerico(new RecompensaMision { creditos = resultado.creditos }, b.titulo, b.mensaje, null, b.imagen);
            }
        }

        --PeticionesPendientes;
    }
    #endregion

    #region Propiedades del usuario
    /// <summary>
    /// Realiza la petición de las propiedades del usuario.
    /// </summary>
    public static void ActualizarPropiedades()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedPropiedades.GetPropiedades(inst.GetPropiedades));
        ++inst.PeticionesPendientes;
    }
    void GetPropiedades(ErrorRedBase error, PropiedadesJugador prop)
    {
        OnError(error);
        if (error.isOK)
        {
            Jugador.propiedades = prop;
        }
        --PeticionesPendientes;
    }
    /// <summary>
    /// Realiza la compra con los datos dados de la propiedad seleccionada.
    /// </summary>
    /// <param name="idPropiedad">Identificador propiedad.</param> El identificador de la propiedad que queremos comprar.
    public static void ComprarPropiedad(int idPropiedad)
    {
        var inst = ObtenerDatosJugador();
        // Shared by buying and changing. A later call to either one replaces the id that the
        // pending callback will use.
        inst.idPropiedadenCompra = idPropiedad;
        inst.StartCoroutine(UtilidadesRedPropiedades.ComprarPropiedad(idPropiedad, inst.GetPropiedadComprada));
        ++inst.PeticionesPendientes;
    }
    /// <summary>
    /// Realiza el cambio de la propiedad seleccionada.
    /// </summary>
    /// <param name="idPropiedad">Identificador propiedad.</param> El identificador de la propiedad que queremos seleccionar.
    public static void CambiarPropiedad(int idPropiedad)
    {
        var inst = ObtenerDatosJugador();
        inst.idPropiedadenCompra = idPropiedad;
        inst.StartCoroutine(UtilidadesRedPropiedades.CambiarPropiedad(idPropiedad, inst.GetPropiedadCambiada));
        ++inst.PeticionesPendientes;
    }
    void GetPropiedadCambiada(ErrorRedBase error, string dummy)
    {
        if (!error.isOK)
        {
            switch (error.codigo)
            {
                case 4:
                    ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, CallbackSinEscudos);
                    break;
                case 5:
                    ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, CallbackSinDinero);
                    break;
                default:
                    OnError(error);
                    break;
            }
        }
        else
        {
            Jugador.propiedades.ActualizarPostCambio(idPropiedadenCompra);
        }

        --PeticionesPendientes;
    }
    void GetPropiedadComprada(ErrorRedBase error, string dummy)
    {
        if (!error.isOK)
        {
            switch (error.codigo)
            {
                case 4:
                    ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, CallbackSinEscudos);
                    break;
                case 5:
                    ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, CallbackSinDinero);
                    break;
                default:
                    OnError(error);
                    break;
            }
        }
        else
        {
            Jugador.propiedades.ActualizarPostCompra(idPropiedadenCompra);

            var prop = Jugador.propiedades.ObtenerPorId(idPropiedadenCompra);
            GA.API.Design.NewEvent("PropiedadComprada:" + prop.tipo, prop.idpropiedad);
            if (prop.escudos > 0)
                GA.API.Design.NewEvent("EscudosGastados:CompraPropiedad", prop.escudos);
            if (prop.creditos > 0)
                GA.API.Design.NewEvent("DineroGastado:CompraPropiedad", prop.creditos);
            if (prop.tickets > 0)
                GA.API.Design.NewEvent("IncrementoHabilidad:TICKETS", prop.tickets);
            if (prop.energia > 0)
                GA.API.Design.NewEvent("IncrementoHabilidad:MORAL", prop.energia);

            MonoSingleton<SocialManager>.Instance.ReportProgressFromApis("achievement_rico_y_famoso_i", 1, null);
            MonoSingleton<SocialManager>.Instance.ReportProgressFromApis("achievement_rico_y_famoso_ii", 1, null);
            MonoSingleton<SocialManager>.Instance.ReportProgressFromApis("achievement_rico_y_famoso_iii", 1, null);
        }
        --PeticionesPendientes;
    }
    #endregion

    #region FIsico
    /// <summary>
    /// Realiza la petición del estado físico del jugador.
    /// </summary>
    public static void ActualizarFisico()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedJugador.GetFisico(inst.GetFisico));
        ++inst.PeticionesPendientes;
    }
    void GetFisico(ErrorRedBase error, Jugador_Fisico caracteristicas)
    {
        if (error.codigo == 0) //un poco más sutil para que también aplique en la comprobación de antes de LogueadoState
        {
            _jugador.fisico = caracteristicas;
        }
        --PeticionesPendientes;
    }
    #endregion

    #region Misiones
    /// <summary>
    /// Realiza la petición del estado de las misiones del jugador.
    /// </summary>
    public static void ActualizarMisiones()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedMisiones.GetListadoMisiones(inst.GetDatosMisiones));
        ++inst.PeticionesPendientes;
    }

    void GetDatosMisiones(ErrorRedBase error, Misiones miss)
    {
        OnError(error);
        if (error.isOK)
        {
            _jugador.misiones = miss;
        }
        // Ensures a non-null mission list even after a failure, since later code looks missions up
        // in it.
        if (_jugador.misiones == null)//por si acabara de tener un problema
        {
            _jugador.misiones = new Misiones();
        }

        --PeticionesPendientes;
    }

    /// <summary>
    /// Answer of the finished-missions request. inventario and puntoshabilidad are optional.
    /// </summary>
    public class ResultadosMisiones
    {
        public List<Mision> listado;
        public Inventario inventario;
        public int? puntoshabilidad;
    }
    /// <summary>
    /// Realiza la petición de las misiones acabadas... y actualiza la lista de misiones quitándolas.
    /// </summary>
    public static void RecibirMisionesAcabadas()
    {
        var inst = ObtenerDatosJugador();
        inst.StartCoroutine(UtilidadesRedMisiones.GetMisionesAcabadas(inst.GetMisionesAcabadas));
        ++inst.PeticionesPendientes;
    }

    public void ActualizarMisionesPendientes(List<Mision> listado)
    {
        if (listado != null && listado.Count > 0)
        {
			foreach(Mision mision in listado)
			{
				// Only missions already in the list are updated. Unknown ids are logged and
				// skipped. Jugador.misiones must be loaded.
				Mision m = Jugador.misiones.listado.Find(obj => mision.id == obj.id);
				if (m != null)
				{
					m.Actualizar(mision);
				}
				else
				{
					PRINOTRADebug.LogWarning("DatosJugador: Intentando actualizar una mision de la que no tengo constancia (id" + mision.id + ")");
				}
			}
        }
    }
    void GetMisionesAcabadas(ErrorRedBase error, ResultadosMisiones miss)
    {
        if (error.isOK)
        {
            foreach (Mision m in miss.listado)
            {
                m.MarcarAcabada();
                ColaMensajes.EncolarMensajeObtencionesMisiones(m, m.OnCambiarSeccion, false);

                GA.API.Design.NewEvent("MisionTerminada", m.id);
                if (m.recompensa.escudos > 0)
                {
                    GA.API.Design.NewEvent("EscudosGanados:MisionTerminada", m.recompensa.escudos);
                }
                if (m.recompensa.fama > 0)
                {
                    GA.API.Design.NewEvent("FamaGanada:MisionTerminada", m.recompensa.fama);
                }
                if (m.recompensa.creditos > 0)
                {
                    GA.API.Design.NewEvent("DineroGanado:MisionTerminada", m.recompensa.creditos);
                }
                if (Jugador.misiones != null)
                {
                    var toDestroyMision = Jugador.misiones.listado.Find(obj => m.id == obj.id);
                    if (toDestroyMision != null)
                    {
                        // Finished missions are removed from the list after their reward messages
                        // are queued.
                        Jugador.misiones.listado.Remove(toDestroyMision);
                    }
                }
            }

            if (miss.inventario != null)
            {
                Jugador.inventario = miss.inventario;
            }

            // Skill points are replaced only when the answer carries them.
            if (miss.puntoshabilidad.HasValue)
            {
                _jugador.habilidades.phabilidad = miss.puntoshabilidad.Value;
            }
        }
        if (_jugador.misiones == null)
        {
            _jugador.misiones = new Misiones();
        }

        --PeticionesPendientes;
    }
    #endregion

    #region BasicasHome

    /// <summary>
    /// Data received at login, applied by SetDatosIniciales.
    /// </summary>
    public class DatosIniciales
    {
        public Equipo equipo;
        public Jugador_Fisico fisico;
        public PropiedadesJugador propiedades;

        public Jugador_Habilidades habilidades;

        public ListaNoticias news;

        public UpdateBasicaHome inicialeshome = null;
        public GUIDailyBonus.DatosDailyBonus dailybonus = null;

        public Inventario inventario;
    }

    public class UpdateBasicaHome
    {
        public List<Regalo> regalos;
        public List<MensajeMail> mensajes;
        public List<MensajeMailRecarga> mensajesrecargas;

        public List<Mision> misiones;
    }

    /// <summary>
    /// Comprueba que hayamos descargado todos los datos que necesitamos para estar inicializados...
    /// es decir, que tenemos el equipo, los datos fisico, los datos de propiedades básicas,...
    /// los puntos de habilidad, los datos de misiones, los datos de recetario(crafting)...
    /// </summary>
    /// <remarks>
    /// Sólo se puede usar desde LogueadoState y similar.
    /// </remarks>
    public static void SetDatosIniciales(DatosIniciales datos)
    {
        var inst = DatosJugador.ObtenerDatosJugador();
        if (inst._jugador == null)
        {
            inst._jugador = new Jugador();
        }

        if (datos != null)
        {
            inst._jugador.equipo = datos.equipo;
            inst._jugador.fisico = datos.fisico;
            inst._jugador.propiedades = datos.propiedades;

            inst._jugador.habilidades = datos.habilidades;
            inst._jugador.PrimerPeriodico = datos.news;
            // The start-up bonus is kept only when it is ready.
            inst._jugador.PrimerDailyBonus = (datos.dailybonus != null && datos.dailybonus.isReady) ? datos.dailybonus : null;
            // The next bonus time is now plus siguientebonus seconds, so 3600 puts it one hour
            // from now. Without bonus data it is now.
            inst._jugador.SiguienteDailybonus = DateTime.Now.AddSeconds(datos.dailybonus != null ? datos.dailybonus.siguientebonus : 0);
            inst._jugador.inventario = datos.inventario;

            // Missions, mail and gifts are replaced only when home data came. Missing mail lists
            // become empty, while missions and gifts keep a null list as given.
            if (datos.inicialeshome != null)
            {
                inst._jugador.misiones = new Misiones { listado = datos.inicialeshome.misiones };
                inst._jugador.mensajesMail = new ListaMensajesMail { mensajes = datos.inicialeshome.mensajes != null ? datos.inicialeshome.mensajes : new List<MensajeMail>(), mensajesrecarga = datos.inicialeshome.mensajesrecargas != null ? datos.inicialeshome.mensajesrecargas : new List<MensajeMailRecarga>() };
                inst._jugador.regalos = new InfoRegalos { listado = datos.inicialeshome.regalos };
            }
        }
    }



    #endregion


    /// <summary>
    /// Devuelve un mapeo del identificador entero y el Item de la tienda correspondiente a la categoría pasada por parámetro
    /// </summary>
    public static Dictionary<int, Item> GetStoreCatalogForCategory(EInventarioSlot category)
    {
        var jugadorInst = DatosJugador.ObtenerDatosJugador();
        if (jugadorInst == null)
            return null;

        var jugador = jugadorInst._jugador;
        if (jugador == null)
            return null;

        var tienda = jugador.tienda;
        if (tienda == null)
            return null;

        if (tienda.ItemCatalog == null)
            return null;

        Dictionary<int, Item> result = null;
        // TryGetValue leaves result null when the category has no catalog yet. Every missing level
        // above also returns null.
        tienda.ItemCatalog.TryGetValue(category, out result);
        return result;
    }


    /// <summary>
    /// ok is true only when the request returned an OK error object.
    /// </summary>
    public delegate void JugadorCallback(bool ok);
}
