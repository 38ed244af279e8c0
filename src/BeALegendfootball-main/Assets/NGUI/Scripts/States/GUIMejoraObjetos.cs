/*
 * Runs the item upgrade screen, which has two modes. With no slot chosen it shows the slot list.
 * Once a MejorarItems method picks a slot, it shows an edit panel for that slot's equipped item.
 * Each of the three sliders holds one attribute increment. The player fills one through the
 * attribute selector, the summed slider costs drive the upgrade button, and a confirmed upgrade
 * sends a request that Update polls until it is resolved, then applies the upgraded item and shows
 * the result.
 */
using System.Collections.Generic;
using UnityEngine;

//tienda, bazar, objetos, mejora, objeto
public class GUIMejoraObjetos : GUIEstadoBase
{
    public UITweener AnimacionVentana;
    public Camera CamaraJugador;
    public Character PersonajeVestible;

    public GameObject wObjetoActual;
    public UILabel lbNombreObjetoActual;

    public GameObject Incremento1;
    public UILabel lbIncremento1;
    public UISprite spIncremento1;

    public GameObject Incremento2;
    public UILabel lbIncremento2;
    public UISprite spIncremento2;

    public GameObject Incremento3;
    public UILabel lbIncremento3;
    public UISprite spIncremento3;

    public WidgetsObjeto Camiseta;
    public WidgetsObjeto Pantalon;
    public WidgetsObjeto Medias;
    public WidgetsObjeto Botas;
    public WidgetsObjeto Balon;
    public WidgetsObjeto Amuleto;

    public WidgetsSliderMejoraItem wSlider1;
    public WidgetsSliderMejoraItem wSlider2;
    public WidgetsSliderMejoraItem wSlider3;

    public UIGrid ListadoSlots;
    public UIPanel PanelEdicion;
    /// <summary>
    /// Slot being edited, or null while the slot list is shown. The edit and upgrade paths read
    /// .Value, so it must be set before they run.
    /// </summary>
    EInventarioSlot? slotActual = null;

    public GameObject btnBack;
    public GameObject spFlechaAbajo;

    public GameObject btnMejorar;
    public UILabel lbCoste;

    public GameObject pnSelectorAtributo;
    public WidgetsCheckboxSelectorHabilidades cbAtaque;
    public WidgetsCheckboxSelectorHabilidades cbDefensa;
    public WidgetsCheckboxSelectorHabilidades cbMoral;
    public WidgetsCheckboxSelectorHabilidades cbTecnica;
    public WidgetsCheckboxSelectorHabilidades cbVelocidad;

    /// <summary>
    /// Set after an upgrade request is sent. Update polls until DatosJugador has no pending
    /// requests.
    /// </summary>
    private bool procesandoPeticion;
    /// <summary>
    /// Slider chosen by OnAgregarIncremento. OnAceptarAtributo adds the chosen attribute to it, so
    /// one of those methods must run first.
    /// </summary>
    private WidgetsSliderMejoraItem sliderRellenando;

    private ControlesJugador _controlesJugador;

    public override void Awake()
    {
        base.Awake();
        // Cached once so the zoom calls in the list, edit and end-of-state paths don't look the
        // component up each time.
        _controlesJugador = PersonajeVestible.GetComponent<ControlesJugador>();
    }


    public override void BeginState()
    {
        base.BeginState();

        CamaraJugador.enabled = true;
        MostrarSlots();
        // Reuses the success handler to show the GUI panel, background and resource bar on entry.
        OnAceptarExito();

        NGUITools.SetActive(pnSelectorAtributo.gameObject, false);
    }


    public override void EndState()
    {
        CamaraJugador.enabled = false;

        base.EndState();

        // Camera zoom goes back to the general view on leaving, after the base state has ended.
        _controlesJugador.CambiarZoomYFijar(EPosicionesCamaraJugador.General);

    }

    public void OnCerrar()
    {
        // The state is switched before the window animation runs, and the animation's event
        // receiver is cleared.
        StateManager.Instance.currentState = "GUITienda";

        AnimacionVentana.Toggle();
        AnimacionVentana.eventReceiver = null;
    }

    void MostrarSlots()
    {
        // Clearing the slot first makes MostrarObjetoActual hide the current-item widget and sends
        // the camera to the general position.
        slotActual = null;

        NGUITools.SetActive(ListadoSlots.gameObject, true);
        NGUITools.SetActive(PanelEdicion.gameObject, false);
        NGUITools.SetActive(btnBack.gameObject, false);
        NGUITools.SetActive(spFlechaAbajo.gameObject, true);

        Equipo e = DatosJugador.Jugador.equipo;
        if (e != null)
        {
            ActualizarComponenteSlot(Camiseta, e.camiseta);
            ActualizarComponenteSlot(Pantalon, e.pantalon);
            ActualizarComponenteSlot(Medias, e.medias);
            ActualizarComponenteSlot(Botas, e.botas);
            ActualizarComponenteSlot(Balon, e.balon);
        }

        MostrarObjetoActual();

        _controlesJugador.CambiarZoom(slotActual.HasValue ? slotActual.Value.ToPosicionCamara() : EPosicionesCamaraJugador.General, false);
    }

    /// <summary>
    /// For each equipped item it hides the three increment markers and loads its icon from the CDN.
    /// A null item leaves the widget as it was.
    /// </summary>
    void ActualizarComponenteSlot(WidgetsObjeto widgets, Item objeto)
    {
        if (objeto != null)
        {
            NGUITools.SetActive(widgets.Incremento1, false);
            NGUITools.SetActive(widgets.Incremento2, false);
            NGUITools.SetActive(widgets.Incremento3, false);

            if (objeto.imagen != null)
            {
                widgets.spIconoItem.LoadTexture(Config.CDN, objeto.imagen);
            }
        }
    }

    void MostrarMejoraItem()
    {
        NGUITools.SetActive(ListadoSlots.gameObject, false);
        NGUITools.SetActive(PanelEdicion.gameObject, true);
        NGUITools.SetActive(btnBack.gameObject, true);
        NGUITools.SetActive(spFlechaAbajo.gameObject, false);

        MostrarObjetoActual();

        // The result is not used after this.
        Item itemSlot = DatosJugador.Jugador.equipo.GetItemSlot(slotActual.Value);

        _controlesJugador.CambiarZoom(slotActual.HasValue ? slotActual.Value.ToPosicionCamara() : EPosicionesCamaraJugador.General, false);
    }

    /// <summary>
    /// A checkbox gets true only if none of the three sliders already improves that attribute. This
    /// way one upgrade never uses an attribute twice.
    /// </summary>
    void MostrarSelectorAtributos()
    {
        cbVelocidad.SetStatus(!wSlider1.isAtributoMejorado(EJugadorCaracteristicas.Velocidad) && !wSlider2.isAtributoMejorado(EJugadorCaracteristicas.Velocidad) && !wSlider3.isAtributoMejorado(EJugadorCaracteristicas.Velocidad));
        cbTecnica.SetStatus(!wSlider1.isAtributoMejorado(EJugadorCaracteristicas.Tecnica) && !wSlider2.isAtributoMejorado(EJugadorCaracteristicas.Tecnica) && !wSlider3.isAtributoMejorado(EJugadorCaracteristicas.Tecnica));
        cbMoral.SetStatus(!wSlider1.isAtributoMejorado(EJugadorCaracteristicas.Moral) && !wSlider2.isAtributoMejorado(EJugadorCaracteristicas.Moral) && !wSlider3.isAtributoMejorado(EJugadorCaracteristicas.Moral));
        cbDefensa.SetStatus(!wSlider1.isAtributoMejorado(EJugadorCaracteristicas.Defensa) && !wSlider2.isAtributoMejorado(EJugadorCaracteristicas.Defensa) && !wSlider3.isAtributoMejorado(EJugadorCaracteristicas.Defensa));
        cbAtaque.SetStatus(!wSlider1.isAtributoMejorado(EJugadorCaracteristicas.Ataque) && !wSlider2.isAtributoMejorado(EJugadorCaracteristicas.Ataque) && !wSlider3.isAtributoMejorado(EJugadorCaracteristicas.Ataque));

        NGUITools.SetActive(pnSelectorAtributo.gameObject, true);
    }

    public void MejorarItemsCamiseta()
    {
        slotActual = EInventarioSlot.Camiseta;
        MostrarMejoraItem();
    }

    public void MejorarItemsMedias()
    {
        slotActual = EInventarioSlot.Medias;
        MostrarMejoraItem();
    }

    public void MejorarItemsPantalon()
    {
        slotActual = EInventarioSlot.Pantalon;
        MostrarMejoraItem();
    }

    public void MejorarItemsBotas()
    {
        slotActual = EInventarioSlot.Botas;
        MostrarMejoraItem();
    }

    public void MejorarItemsBalon()
    {
        slotActual = EInventarioSlot.Balon;
        MostrarMejoraItem();
    }

    public void MejorarItemsAmuleto()
    {
        slotActual = EInventarioSlot.Amuleto;
        MostrarMejoraItem();
    }

    public void MostrarObjetoActual()
    {
        NGUITools.SetActive(wObjetoActual, slotActual.HasValue);
        if (!slotActual.HasValue) return;

        // The slot is assumed to hold an item, since nombre is read without a null check.
        Item item = DatosJugador.Jugador.equipo.GetItemSlot(slotActual.Value);
        lbNombreObjetoActual.text = item.nombre.ToUpper();
     
        NGUITools.SetActive(Incremento1, false);
        NGUITools.SetActive(Incremento2, false);
        NGUITools.SetActive(Incremento3, false);
    }

    public void Slider1OnChange()
    {
        wSlider1.OnChange();
        CheckVisibilidadBotonMejorar();
    }

    public void Slider2OnChange()
    {
        wSlider2.OnChange();
        CheckVisibilidadBotonMejorar();
    }

    public void Slider3OnChange()
    {
        wSlider3.OnChange();
        CheckVisibilidadBotonMejorar();
    }

    public void OnBorrarIncremento1()
    {
        wSlider1.OnBorrar();
    }

    public void OnBorrarIncremento2()
    {
        wSlider2.OnBorrar();
    }

    public void OnBorrarIncremento3()
    {
        wSlider3.OnBorrar();
    }

    public void OnAgregarIncremento1()
    {
        sliderRellenando = wSlider1;
        MostrarSelectorAtributos();
    }

    public void OnAgregarIncremento2()
    {
        sliderRellenando = wSlider2;
        MostrarSelectorAtributos();
    }

    public void OnAgregarIncremento3()
    {
        sliderRellenando = wSlider3;
        MostrarSelectorAtributos();
    }

    /// <summary>
    /// The button shows only when the total cost is above zero. "N0" prints the number with the
    /// culture's group separators and no decimals.
    /// </summary>
    public void CheckVisibilidadBotonMejorar()
    {
        var coste = GetCosteMejora();
        NGUITools.SetActive(btnMejorar, coste > 0);

        lbCoste.text = coste.ToString("N0");
    }

    public int GetCosteMejora()
    {
        var coste1 = wSlider1.GetCosteMejora();
        var coste2 = wSlider2.GetCosteMejora();
        var coste3 = wSlider3.GetCosteMejora();
        return coste1 + coste2 + coste3;
    }
    public void OnMejorar()
    {
        var coste = GetCosteMejora();
        // A cost equal to the shield balance is enough. Otherwise the shield purchase prompt is
        // queued.
        if (coste <= DatosJugador.Jugador.recursos.escudos)
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmacion_mejoraitem"), OnRealmenteMejorar);
        else ColaMensajes.EncolarMensajeCompraEscudos();

    }

    public void OnRealmenteMejorar(bool aceptar)
    {
        if (!aceptar) return;

        Item item = DatosJugador.Jugador.equipo.GetItemSlot(slotActual.Value);
        var listaIncrementos = new List<DatoIncremento>();

        // Only sliders that hold an attribute and have a value above zero go into the request.
        if (!wSlider1.isEmpty && wSlider1.sldIncremento.sliderValue > 0)
            listaIncrementos.Add(new DatoIncremento() { Atributo = wSlider1.Atributo.Atributo, Mejora = wSlider1.GetValue() });

        if (!wSlider2.isEmpty && wSlider2.sldIncremento.sliderValue > 0)
            listaIncrementos.Add(new DatoIncremento() { Atributo = wSlider2.Atributo.Atributo, Mejora = wSlider2.GetValue() });

        if (!wSlider3.isEmpty && wSlider3.sldIncremento.sliderValue > 0)
            listaIncrementos.Add(new DatoIncremento() { Atributo = wSlider3.Atributo.Atributo, Mejora = wSlider3.GetValue() });

        DatosJugador.MejorarObjeto(item, listaIncrementos);
        procesandoPeticion = true;
    }

    public void OnAceptarAtributo()
    {
        // Ataque is the default when nothing is checked. If several boxes are checked, the last
        // one tested wins, so Velocidad has the highest priority.
        var nuevoAtributo = EJugadorCaracteristicas.Ataque;
        if (cbAtaque.isChecked) nuevoAtributo = EJugadorCaracteristicas.Ataque;
        if (cbDefensa.isChecked) nuevoAtributo = EJugadorCaracteristicas.Defensa;
        if (cbMoral.isChecked) nuevoAtributo = EJugadorCaracteristicas.Moral;
        if (cbTecnica.isChecked) nuevoAtributo = EJugadorCaracteristicas.Tecnica;
        if (cbVelocidad.isChecked) nuevoAtributo = EJugadorCaracteristicas.Velocidad;

        sliderRellenando.OnAgregar(new DatoIncremento() { Atributo = nuevoAtributo });
        NGUITools.SetActive(pnSelectorAtributo.gameObject, false);
    }

    public void OnCancelarAtributo()
    {
        NGUITools.SetActive(pnSelectorAtributo.gameObject, false);
    }


    public override void Update()
    {
        base.Update();
        // Fires once, on the first frame after the request resolves. A null result leaves the
        // screen as it is, with no message shown.
        if (procesandoPeticion && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            procesandoPeticion = false;
            var itemMejoradoResultante = DatosJugador.ObtenerDatosJugador().itemMejoradoResultante;

            Item item = DatosJugador.Jugador.equipo.GetItemSlot(slotActual.Value);
            if (itemMejoradoResultante != null)
            {
                // The shields spent for analytics are read from the sliders as they stand when the
                // reply comes back.
                var costeObj1 = wSlider1.GetCosteMejora();
                var costeObj2 = wSlider2.GetCosteMejora();
                var costeObj3 = wSlider3.GetCosteMejora();

                var costeEscudos = costeObj1 + costeObj2 + costeObj3;

                GA.API.Design.NewEvent("EscudosGastados:MejoraObjeto", costeEscudos);

                DatosJugador.Jugador.ActualizarObjeto(itemMejoradoResultante);
              
                // Redraws the edit panel with the updated item before the result message is
                // queued. Accepting that message calls OnAceptarExito.
                MostrarMejoraItem();
                ColaMensajes.EncolarMensajeObtencionesMejora(itemMejoradoResultante, OnAceptarExito);
            }
        }
    }

    /// <summary>
    /// Shared by BeginState and the result message. The parameter is ignored, so it restores the
    /// GUI panel, store background and resource bar either way.
    /// </summary>
    public void OnAceptarExito(bool aceptar = true)
    {
        NGUITools.SetActive(PanelGUI.gameObject, true);
        pnFullScreen.MostrarFondo("fondotienda");

        BarraRecursosBehavior.barraActual.ActivarYMostrar();
    }

    public override void OnEscape()
    {
        OnCerrar();
    }
}
