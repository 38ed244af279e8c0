/*
 * Lets the user pick a starting league. On the first BeginState it reads the configured available
 * leagues, sorts them by idliga and adds one SelectorLiga page element per league. A click on a
 * selector calls SeleccionarLiga, which records the choice, deactivates the other selectors and
 * shows the accept button only while a league is selected. Accept clears team offers in
 * GUISeleccionarEquipo and moves to GUIEquipoInicial, and back returns to GUICreadorPersonajes.
 * Both cameras are on while the state is active and off after EndState.
 */
using System;
using UnityEngine;

public class GUISeleccionarLiga : GUIEstadoBase
{

    public Liga.LigaInicial LigaSeleccionada;
    public Camera CamaraEscena;
    public Camera CamaraJugador;
    public ControlesJugador ControlJugador;
    public GameObject BotonAceptar;
    public MultiPageController PageController;

    private Liga.LigaInicial[] _ligasIniciales;
    private SelectorLiga[] _selectoresLiga;


    private void ActualizarBotones()
    {
        NGUITools.SetActive(BotonAceptar, LigaSeleccionada != null);
    }

    /// <summary>
    /// Ascending by idliga, used as the Comparison for Array.Sort: ids 3, 1, 2 end up as 1, 2, 3.
    /// </summary>
    public int ComparaLigas(Liga.LigaInicial a, Liga.LigaInicial b)
    {
        return a.idliga.CompareTo(b.idliga);
    }

    public override void BeginState()
    {
        base.BeginState();

        CamaraEscena.enabled = true;
        CamaraJugador.enabled = true;
        ControlJugador.SetRotacion(0);

        pnFullScreen.OcultarFondo();

        // Loaded only once, so later visits keep the list, the selectors and the previous choice.
        // Array.Sort reorders the config's own array in place.
        if (_ligasIniciales == null)
        {
            _ligasIniciales = Config.ConfigActual.config.ligasdisponibles;
            Array.Sort(_ligasIniciales, ComparaLigas);
            ActualizarLigas();
        }
    }

    public override void EndState()
    {
        base.EndState();
        CamaraEscena.enabled = false;
        CamaraJugador.enabled = false;
    }

    private void ActualizarLigas()
    {
        _selectoresLiga = new SelectorLiga[_ligasIniciales.Length];
        for (int i = 0; i < _ligasIniciales.Length; i++)
        {
            MultiPageElement p = PageController.AddElement();
            SelectorLiga s = p.GetComponentInChildren<SelectorLiga>();
            s.Controlador = this;
            s.MiLiga = _ligasIniciales[i];
            NGUITools.SetActive(p.gameObject, true);
            _selectoresLiga[i] = s;
        }
        // Starts on the first page and hides the accept button until a league is chosen.
        PageController.CurrentPage = 0;
        ActualizarBotones();
    }


    void OnAceptar()
    {
        StateManager sm = StateManager.Instance;
        GUISeleccionarEquipo gui = sm.GetComponentInChildren<GUISeleccionarEquipo>();
        if (gui != null)
        {
            gui.LimpiarOfertas();
        }
        sm.currentState = "GUIEquipoInicial";
    }

    void OnAtras()
    {
        StateManager sm = StateManager.Instance;
        sm.currentState = "GUICreadorPersonajes";
    }

    public void SeleccionarLiga(SelectorLiga selector)
    {
        // A click on the already selected league skips the loop, so it stays highlighted.
        if (selector.MiLiga != LigaSeleccionada)
        {
            LigaSeleccionada = selector.MiLiga;
            foreach (SelectorLiga s in _selectoresLiga)
            {
                if (s != selector)
                    s.Desactivar();
            }
        }
        ActualizarBotones();
    }

}
