using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pantalla principal (escena "Home"): la casa del jugador con su nombre, nivel y recursos, y los accesos
/// al correo, misiones, jugador, inventario, fotos, bonus diario, fans y trailer. Todos vuelven aquí.
/// También saca los mensajes de misiones, consejos y ofertas que deja el servidor y abre los regalos.
/// </summary>
public class GUIPrincipal : GUIEstadoBase
{
    public UILabel lbNombre;
    public UILabel lbNivel;
    public UILabel lbDinero;
    public UILabel lbEscudos;
    public UILabel lbEnergia;
    public UILabel lbTickets;
    public UILabel lbMensajes;
    public UILabel lbRegalos;

    /// <summary>Cada cuántos segundos se refrescan los textos.</summary>
    public float IntervaloActualizacion = 1f;

    /// <summary>Aviso del buzón: parpadea y muestra los mensajes sin leer.</summary>
    public EfectosMailPrincipal EfectosMail;

    /// <summary>Paquete de regalo (PaqueteRegalo) que se coloca en la casa por cada regalo pendiente.</summary>
    public GameObject PrefabRegalo;
    /// <summary>Padre de los HUD (HudRegaloHome) que se tocan para abrir cada regalo.</summary>
    public GameObject HudRegalos;
    public Camera CamaraHUD;
    public Camera CamaraEscena;

    float _siguienteActualizacion;
    int _mensajesMostrados = -1;
    readonly Dictionary<int, PaqueteRegalo> _paquetes = new Dictionary<int, PaqueteRegalo>();

    public override void BeginState()
    {
        base.BeginState();
        pnFullScreen.OcultarFondo();

        if (DatosJugador.Jugador.recursos == null || DatosJugador.Jugador.recursos.IsZero())
        {
            DatosJugador.ActualizarRecursos();
        }
        if (DatosJugador.Jugador.regalos == null)
        {
            DatosJugador.ActualizarRegalos();
        }

        // Lo que el servidor ha dejado pendiente para la home
        if (ComunRed.flgMisionesCompletadas)
        {
            ComunRed.flgMisionesCompletadas = false;
            DatosJugador.RecibirMisionesAcabadas();
        }
        if (ComunRed.consejo != null)
        {
            ColaMensajes.EncolarMensajeObtencionesConsejos(ComunRed.consejo);
            ComunRed.consejo = null;
        }
        if (ComunRed.ofertaespecial != null)
        {
            ColaMensajes.EncolarOfertaEspecial(ComunRed.ofertaespecial);
            ComunRed.ofertaespecial = null;
        }

        ActualizarTextos();
        ColocarRegalos();

        // Bonus diario recibido con los datos iniciales
        if (DatosJugador.Jugador.PrimerDailyBonus != null && StateManager.Instance.GetStateObject("GUIDailyBonus") != null)
        {
            StateManager.Instance.currentState = "GUIDailyBonus";
        }
    }

    public override void EndState()
    {
        base.EndState();
        // El efecto del buzón se corta al salir de la home (p. ej. al bonus diario): el aviso queda con la cuenta, sin animar
        if (EfectosMail != null && _mensajesMostrados >= 0)
        {
            EfectosMail.PararParpadeo();
            EfectosMail.AjustarSinAnimar(_mensajesMostrados);
        }
    }

    public override void Update()
    {
        base.Update();

        if (Time.time >= _siguienteActualizacion)
        {
            _siguienteActualizacion = Time.time + IntervaloActualizacion;
            ActualizarTextos();
            ColocarRegalos();
        }
    }

    void ActualizarTextos()
    {
        if (lbNombre != null && Config.Cuenta != null)
        {
            lbNombre.text = Config.Cuenta.nombreusuario;
        }

        Jugador_Recursos recursos = DatosJugador.Jugador.recursos;
        if (recursos != null)
        {
            PonerTexto(lbNivel, recursos.nivel.ToString());
            PonerTexto(lbDinero, recursos.creditos.ToString());
            PonerTexto(lbEscudos, recursos.escudos.ToString());
            PonerTexto(lbEnergia, recursos.energiaactual + "/" + recursos.energia);
            PonerTexto(lbTickets, recursos.ticketsactual + "/" + recursos.ticketsmaxima);
        }

        if (DatosJugador.Jugador.mensajesMail != null)
        {
            int mensajes = DatosJugador.Jugador.mensajesMail.GetCuentaMensajesTotalesSinLeer();
            PonerTexto(lbMensajes, mensajes.ToString());
            AvisarMensajes(mensajes);
        }
        if (DatosJugador.Jugador.regalos != null && DatosJugador.Jugador.regalos.listado != null)
        {
            PonerTexto(lbRegalos, DatosJugador.Jugador.regalos.listado.Count.ToString());
        }
    }

    /// <summary>El aviso del buzón: la primera vez parpadea si hay mensajes, luego anima solo cuando llegan nuevos.</summary>
    void AvisarMensajes(int mensajes)
    {
        if (EfectosMail == null || mensajes == _mensajesMostrados)
        {
            return;
        }
        if (_mensajesMostrados < 0 && mensajes > 0)
        {
            EfectosMail.StartEfectoMensajes(mensajes);
        }
        else if (_mensajesMostrados >= 0 && mensajes > _mensajesMostrados)
        {
            EfectosMail.StartEfectoMensajesNuevos(_mensajesMostrados, mensajes);
        }
        else
        {
            EfectosMail.AjustarSinAnimar(mensajes);
        }
        _mensajesMostrados = mensajes;
    }

    /// <summary>
    /// Un paquete por cada regalo pendiente, en su posición, con su HUD para abrirlo; los paquetes de los
    /// regalos ya recogidos se quitan.
    /// </summary>
    void ColocarRegalos()
    {
        if (PrefabRegalo == null || DatosJugador.Jugador.regalos == null || DatosJugador.Jugador.regalos.listado == null)
        {
            return;
        }
        List<Regalo> regalos = DatosJugador.Jugador.regalos.listado;
        foreach (int id in new List<int>(_paquetes.Keys))
        {
            if (!regalos.Exists(r => r.id == id))
            {
                if (_paquetes[id] != null)
                {
                    Destroy(_paquetes[id].gameObject);
                }
                foreach (HudRegaloHome hud in HudRegalos.GetComponentsInChildren<HudRegaloHome>())
                {
                    if (hud.regalo != null && hud.regalo.id == id)
                    {
                        Destroy(hud.gameObject);
                    }
                }
                _paquetes.Remove(id);
            }
        }
        foreach (Regalo regalo in regalos)
        {
            if (_paquetes.ContainsKey(regalo.id))
            {
                continue;
            }
            GameObject obj = (GameObject)Instantiate(PrefabRegalo);
            obj.name = "Regalo" + regalo.id;
            obj.transform.position = new Vector3(regalo.x, PaqueteRegalo.alturaBase, PaqueteRegalo.profundidadBase);
            PaqueteRegalo paquete = obj.GetComponent<PaqueteRegalo>();
            paquete.CrearHud(HudRegalos, CamaraHUD, CamaraEscena, this, regalo);
            _paquetes[regalo.id] = paquete;
        }
    }

    static void PonerTexto(UILabel label, string texto)
    {
        if (label != null && label.text != texto)
        {
            label.text = texto;
        }
    }

    #region Botones

    public void OnMail()
    {
        StateManager.Instance.currentState = "GUIMail";
    }

    public void OnMisiones()
    {
        StateManager.Instance.currentState = "GUIMisiones";
    }

    public void OnJugador()
    {
        StateManager.Instance.currentState = "GUIJugador";
    }

    public void OnInventario()
    {
        StateManager.Instance.currentState = "GUIInventario";
    }

    public void OnPhotos()
    {
        StateManager.Instance.currentState = "GUIPhotos";
    }

    public void OnFans()
    {
        StateManager.Instance.currentState = "GUIFans";
    }

    public void OnVerTrailer()
    {
        StateManager.Instance.currentState = "GUIVerTrailer";
    }

    /// <summary>
    /// Se ha abierto (tocado) un paquete de regalo de la home: se recoge en el servidor.
    /// Sin regalo concreto se abre el primero pendiente.
    /// </summary>
    public void OnAbrirRegalo(Regalo regalo)
    {
        if (regalo == null && DatosJugador.Jugador.regalos != null && DatosJugador.Jugador.regalos.listado != null
            && DatosJugador.Jugador.regalos.listado.Count > 0)
        {
            regalo = DatosJugador.Jugador.regalos.listado[0];
        }
        if (regalo != null)
        {
            DatosJugador.RecogerRegalo(regalo);
        }
    }

    #endregion
}
