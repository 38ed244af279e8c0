// La pantalla de la escena "Propiedades" (botón Propiedades de la barra de menú).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pantalla de propiedades (escena "Propiedades"): la casa del jugador en 3D (CargaCasaJugador, que se arrastra con
/// ScrollCasa) y las propiedades de cada tipo (casa, jardín, patio, vehículo) en celdas PropiedadGUI.
/// Tocar una celda: la siguiente de su tipo se compra (propiedadesgame/setComprar) tras confirmar; una ya poseída
/// (la actual o una pasada) se pone para verla (propiedadesgame/setSkin); las demás están bloqueadas.
/// </summary>
public class GUIPropiedades : GUIEstadoBase, IScrollCasa
{
    public UIGrid grdPropiedades;
    /// <summary>Celda de una propiedad: PropiedadGUI y un UIButtonMessage que manda OnPropiedad a este estado.</summary>
    public GameObject PrefabPropiedad;
    public UILabel lbTipo;
    public UILabel lbMoral;
    public UILabel lbTickets;

    public CargaCasaJugador procesoCarga;
    public Camera CamaraCasa;

    public ETiposPropiedad tipoActual = ETiposPropiedad.casa;

    /// <summary>Velocidad con la que el arrastre mueve la cámara de la casa.</summary>
    public float VelocidadScroll = 0.04f;

    private bool _esperandoDatos;
    private bool _cargandoCasa;
    /// <summary>
    /// This stays 0 until a house has been loaded. When the current skin equals it, the load is
    /// skipped.
    /// </summary>
    private int _casaMostrada;
    /// <summary>
    /// This holds the last drag delta. It keeps moving the camera every frame until OnDrag reports
    /// 0.
    /// </summary>
    private float _deltaScroll;
    private LoftControl _loft;
    private Propiedad _propiedadEnCompra;
    private readonly List<GameObject> _celdas = new List<GameObject>();

    public override void BeginState()
    {
        base.BeginState();
        pnFullScreen.OcultarFondo();

        // The server is asked only when nothing is cached. Either way, the screen waits for
        // pending requests to finish.
        if (DatosJugador.Jugador.propiedades == null)
        {
            DatosJugador.ActualizarPropiedades();
        }
        EsperarDatos();
    }

    public override void Update()
    {
        base.Update();

        if (_esperandoDatos)
        {
            // The loading panel stays up until requests are done and the properties exist.
            if (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones || DatosJugador.Jugador.propiedades == null)
                return;

            _esperandoDatos = false;
            pnFullScreen.ShowLoading(false);
            Mostrar();
        }

        // CasaCargada is polled every frame after Recargar. Once it is true, the loft is found by
        // its tag.
        if (_cargandoCasa && procesoCarga != null && procesoCarga.CasaCargada)
        {
            _cargandoCasa = false;
            GameObject loft = GameObject.FindGameObjectWithTag("Loft");
            _loft = loft != null ? loft.GetComponent<LoftControl>() : null;
            MostrarVehiculo();
        }

        if (CamaraCasa != null && _deltaScroll != 0)
        {
            Vector3 pos = CamaraCasa.transform.position;
            // For example, a drag of 10 at 0.04 moves the camera 0.4 units per frame. The position
            // is clamped to the loft's limits once the loft is known.
            float x = pos.x + _deltaScroll * VelocidadScroll;
            if (_loft != null)
                x = Mathf.Clamp(x, _loft.limitePanCamaraIzda, _loft.limitePanCamaraDrcha);
            CamaraCasa.transform.position = new Vector3(x, pos.y, pos.z);
        }
    }

    private void EsperarDatos()
    {
        _esperandoDatos = true;
        pnFullScreen.ShowLoading(true);
    }

    /// <summary>Las celdas del tipo actual, los totales de moral y tickets y, si ha cambiado, la casa que se ve.</summary>
    private void Mostrar()
    {
        PropiedadesJugador props = DatosJugador.Jugador.propiedades;

        // Cells are destroyed and rebuilt on every redraw, never reused.
        foreach (GameObject celda in _celdas)
            Destroy(celda);
        _celdas.Clear();

        foreach (Propiedad p in props.propiedades)
        {
            if (p.tipo != tipoActual)
                continue;
            GameObject celda = NGUITools.AddChild(grdPropiedades.gameObject, PrefabPropiedad);
            celda.name = "Propiedad" + p.idpropiedad;
            celda.GetComponent<PropiedadGUI>().Asignar(p);
            UIButtonMessage boton = celda.GetComponent<UIButtonMessage>();
            // UIButtonMessage sends its own object, which OnPropiedad receives as celda.
            boton.target = this.gameObject;
            boton.functionName = "OnPropiedad";
            _celdas.Add(celda);
        }
        grdPropiedades.Reposition();

        int moral, tickets;
        props.CalcularTotalHabilidades(tipoActual, out moral, out tickets);
        lbTipo.text = I18N.GetString("propiedades_" + tipoActual).ToUpper();
        lbMoral.text = "+" + moral;
        lbTickets.text = "+" + tickets;

        // The 3D house reloads only when its skin has changed. Otherwise only the vehicle mesh is
        // refreshed.
        if (procesoCarga != null && props.GetCasaActualSkin() != _casaMostrada)
        {
            _casaMostrada = props.GetCasaActualSkin();
            CargarCasa();
        }
        else
        {
            MostrarVehiculo();
        }
    }

    /// <summary>Quita la casa que hubiera y carga la que tiene puesta el jugador.</summary>
    private void CargarCasa()
    {
        GameObject anterior = GameObject.FindGameObjectWithTag("Loft");
        if (anterior != null)
            Destroy(anterior);
        // This is cleared so clamping and the vehicle wait for the new loft.
        _loft = null;
        _cargandoCasa = true;
        procesoCarga.Recargar();
    }

    /// <summary>El vehículo puesto en la casa: la malla de su nombre ("vehiculo" + orden).</summary>
    private void MostrarVehiculo()
    {
        if (_loft == null)
            return;
        MeshSelector vehiculo = _loft.GetComponentInChildren<MeshSelector>();
        if (vehiculo != null)
            vehiculo.SetMesh("vehiculo" + DatosJugador.Jugador.propiedades.GetVehiculoActualSkin());
    }

    public void OnCasas() { CambiarTipo(ETiposPropiedad.casa); }
    public void OnJardines() { CambiarTipo(ETiposPropiedad.jardin); }
    public void OnPatios() { CambiarTipo(ETiposPropiedad.patio); }
    public void OnVehiculos() { CambiarTipo(ETiposPropiedad.vehiculo); }

    private void CambiarTipo(ETiposPropiedad tipo)
    {
        tipoActual = tipo;
        // While data is awaited only the type changes. The redraw happens in Update when the data
        // arrives.
        if (!_esperandoDatos)
            Mostrar();
    }

    /// <summary>Toque en una celda: comprar la siguiente, poner una poseída o avisar de que está bloqueada.</summary>
    public void OnPropiedad(GameObject celda)
    {
        PropiedadGUI gui = celda.GetComponent<PropiedadGUI>();
        // Taps are ignored while a request is pending.
        if (gui == null || gui.propiedad == null || _esperandoDatos)
            return;

        Propiedad p = gui.propiedad;
        PropiedadesJugador props = DatosJugador.Jugador.propiedades;

        // Tapping the skin already on does nothing.
        if (props.IsActualSkin(p))
            return;

        if (props.IsNext(p))
        {
            _propiedadEnCompra = p;
            ErrorRedBase confirmacion = Config.Localizacion.GetMensaje(p.escudos > 0 ? "propiedades_comprar_escudos" : "propiedades_comprar_creditos");
            // {0} is the name and {1} the price, which is shields when above 0 and credits
            // otherwise.
            confirmacion.mensaje = string.Format(confirmacion.mensaje ?? string.Empty, p.nombre, p.escudos > 0 ? p.escudos : p.creditos);
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(confirmacion, OnConfirmarCompra);
        }
        else if (props.IsActual(p) || props.IsPasada(p))
        {
            DatosJugador.CambiarPropiedad(p.idpropiedad);
            EsperarDatos();
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("propiedades_bloqueada"));
        }
    }

    public void OnConfirmarCompra(bool aceptado)
    {
        // A refusal keeps the pending property. The next tap on a next property overwrites it.
        if (!aceptado || _propiedadEnCompra == null)
            return;

        DatosJugador.ComprarPropiedad(_propiedadEnCompra.idpropiedad);
        // This is cleared so a repeated confirmation cannot buy twice.
        _propiedadEnCompra = null;
        EsperarDatos();
    }

    public void OnCerrar()
    {
        StateManager.Instance.LoadLevel("Home");
    }

    public void OnDrag(float drag)
    {
        _deltaScroll = drag;
    }

    /// <summary>Doble toque en la casa: las partículas de la cámara donde se ha tocado.</summary>
    public void OnDoubleClick()
    {
        if (ParticleCam.Instance != null)
            ParticleCam.Instance.CreateParticleSystem(UICamera.lastTouchPosition);
    }
}
