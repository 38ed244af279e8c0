/*
 * Lets the player preview and buy a new look for their Character model by paging through head,
 * hair, beard, skin and hair colour options. OnEnable reads the current look twice: _skinJugador
 * is the saved look and _skinActual is the one being edited. Each page change writes into
 * _skinActual and applies it to the model at once. OnCambiarAspecto checks the shield cost and
 * whether anything changed, then asks for confirmation. OnCambiarRealmenteAspecto sends the choice
 * to the server and, on success, makes it the new saved look; OnDisable restores the saved look,
 * so previews that were never bought do not persist.
 */
using UnityEngine;

public class PanelPersonalizarAspecto : MonoBehaviour
{
    public UILabel LabelTitulo;
    public UILabel LabelCantidadAspecto;

    public Texture2D[] IconosCabeza;
    public Texture2D[] IconosPelo;
    public Texture2D[] IconosBarba;
    public Texture2D[] IconosPiel;
    public Texture2D[] IconosColorPelo;

    public GameObject PrefabElemento;

    public UIPanelPageController PanelCabeza;
    public UIPanelPageController PanelPelo;
    public UIPanelPageController PanelBarba;
    public UIPanelPageController PanelPiel;
    public UIPanelPageController PanelColorPelo;

    public Character Jugador;

    private ControlesJugador _controlesJugador;

    private UIPanelPageController[] PanelesCreador;
    private UIPanelPageController PanelActivo;
    private bool _iconosCreados = false;

    // Apariencia original del jugador:
    private Character.SkinOptions _skinJugador;
    // Apariencia actualmente seleccionada para cambiar:
    private Character.SkinOptions _skinActual;
    private PanelesFullscreen _fullScreen;

    void Start()
    {
        // The full-screen root, found by tag, supplies the loading overlay for server calls.
        // Without it the calls still run but no overlay appears.
        GameObject raiz = GameObject.FindGameObjectWithTag("Root FullScreen");
        if (raiz != null)
        {
            _fullScreen = raiz.GetComponent<PanelesFullscreen>();
        }

        if (_fullScreen == null)
        {
            Debug.LogWarning("PanelPersonalizar: No fullscreen widget");
        }
    }

    void Awake()
    {
        // CambiarPanel iterates this array to hide the panels that are not selected.
        PanelesCreador = new UIPanelPageController[5] { PanelCabeza, PanelPelo, PanelBarba, PanelPiel, PanelColorPelo };
    }

    void OnEnable()
    {
        // Read twice: once as the look to restore on disable and once as the editable selection.
        _skinJugador = Jugador.GetSkinOptions();
        _skinActual = Jugador.GetSkinOptions();


        _controlesJugador = Jugador.GetComponent<ControlesJugador>();
        _controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Camiseta, false);

        LabelTitulo.text = I18N.GetString("jugador_personalizar_personaje").ToUpper();
        LabelCantidadAspecto.text = Config.ConfigActual.config.costecambioaspecto.ToString();


        // Icon grids are built only on the first enable. Later enables only move each pager to the
        // current selection, through deferred coroutines.
        if (!_iconosCreados)
        {
            _iconosCreados = true;
            LimpiarPageController(PanelCabeza, IconosCabeza.Length, IconosCabeza);
            LimpiarPageController(PanelBarba, IconosBarba.Length, IconosBarba);
            LimpiarPageController(PanelPiel, IconosPiel.Length, IconosPiel);
            LimpiarPageController(PanelColorPelo, IconosColorPelo.Length, IconosColorPelo);
            LimpiarPageController(PanelPelo, IconosPelo.Length, IconosPelo);
        }
        else
        {
            StartCoroutine(PanelCabeza.GotoPageDeferred(_skinActual.head, false));
            StartCoroutine(PanelPelo.GotoPageDeferred(_skinActual.hair, false));
            StartCoroutine(PanelColorPelo.GotoPageDeferred(_skinActual.haircolor, false));
            StartCoroutine(PanelBarba.GotoPageDeferred(_skinActual.beard, false));
            StartCoroutine(PanelPiel.GotoPageDeferred(_skinActual.skin, false));
        }

        
    }

    void OnDisable()
    {
        // Al salir de la pantalla, restablecer el estado del jugador:
        this.Jugador.SetSkinOptions(_skinJugador);

        // Moves the camera back from the shirt close-up set in OnEnable.
        _controlesJugador.CambiarZoom(EPosicionesCamaraJugador.General, false);
    }

    /// <summary>
    /// Compares the five fields the purchase sends; beardcolor is not compared.
    /// </summary>
    private bool EsIgual(Character.SkinOptions a, Character.SkinOptions b)
    {
        return a.head == b.head &&
               a.hair == b.hair &&
               a.skin == b.skin &&
               a.beard == b.beard &&
               a.haircolor == b.haircolor;
    }

    private void OnCambiarAspecto()
    {
        int escudos_temporada = DatosJugador.Jugador.recursos.escudos;

        // The cost check comes first, so a player short of shields gets the purchase prompt even
        // when nothing changed.
        if (escudos_temporada < Config.ConfigActual.config.costecambioaspecto)
        {
            ColaMensajes.EncolarMensajeCompraEscudos();
        }
        else if (EsIgual(_skinActual, _skinJugador))
        {
            ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("cambio_aspecto_igual"));
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.Localizacion.GetMensaje("confirmar_cambio_aspecto"), OnCambiarRealmenteAspecto);
        }
    }

    private void OnCambiarRealmenteAspecto(bool acept)
    {
        if (acept)
        {
            if (_fullScreen != null)
            {
                _fullScreen.ShowLoading(true);
            }
            // The selection holds zero-based page indices, while the server and the player's
            // fisico data get each value plus one: head page 0 is sent as 1.
            StartCoroutine(UtilidadesRedJugador.SetCambiarAspecto(
                _skinActual.head + 1,
                _skinActual.hair + 1, 
                _skinActual.beard + 1,
                _skinActual.skin + 1, 
                _skinActual.haircolor + 1, 
                (error, respuesta) => 
                {
                    // The overlay is hidden on both success and failure.
                    if (_fullScreen != null)
                    {
                        _fullScreen.ShowLoading(false);
                    }
                    if (error.isOK)
                    {
                        this.Jugador.SaveConfig();
                        // Re-reading the model after the save makes the bought look the one
                        // OnDisable restores; the shield balance is then reduced locally by the
                        // configured cost.
                        _skinJugador = Jugador.GetSkinOptions();
                        _skinActual = Jugador.GetSkinOptions();
                        DatosJugador.Jugador.fisico.cabeza = _skinActual.head + 1;
                        DatosJugador.Jugador.fisico.pelo = _skinActual.hair + 1;
                        DatosJugador.Jugador.fisico.barba = _skinActual.beard + 1;
                        DatosJugador.Jugador.fisico.colorpelo = _skinActual.haircolor + 1;
                        DatosJugador.Jugador.fisico.piel = _skinActual.skin + 1;

                        DatosJugador.Jugador.recursos.escudos -= Config.ConfigActual.config.costecambioaspecto;
                        ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.GetMensaje("cambio_aspecto_ok"));
                        GA.API.Design.NewEvent("Personalizacion:Aspecto");
                        GA.API.Design.NewEvent("EscudosGastados:CambioAspecto", Config.ConfigActual.config.costecambioaspecto);
                    }
                    else
                    {
                        ColaMensajes.EncolarMensajeBasicoServer(error);
                    }
                }
            ));
        }
    }

    private void CambiarPanel(UIPanelPageController obj)
    {
        // Shows only the panel passed in and hides every other one in PanelesCreador.
        foreach (UIPanelPageController panel in PanelesCreador)
        {
            NGUITools.SetActive(panel.gameObject, panel == obj);
        }
        PanelActivo = obj;
    }

    private void OnActivarPelo(bool state)
    {
        // The activation handlers act only on true. Each one switches to its panel and pages it to
        // the current value, which also brings panels that OnRandom did not move up to date.
        if (state)
        {
            CambiarPanel(PanelPelo);
            StartCoroutine(PanelPelo.GotoPageDeferred(_skinActual.hair, false));
        }
    }

    private void OnActivarCabeza(bool state)
    {
        if (state)
        {
            CambiarPanel(PanelCabeza);
            StartCoroutine(PanelCabeza.GotoPageDeferred(_skinActual.head, false));
        }
    }

    private void OnActivarPiel(bool state)
    {
        if (state)
        {
            CambiarPanel(PanelPiel);
            StartCoroutine(PanelPiel.GotoPageDeferred(_skinActual.skin, false));
        }
    }

    private void OnActivarBarba(bool state)
    {
        if (state)
        {
            CambiarPanel(PanelBarba);
            StartCoroutine(PanelBarba.GotoPageDeferred(_skinActual.beard, false));
        }
    }

    private void OnActivarColorPelo(bool state)
    {
        if (state)
        {
            CambiarPanel(PanelColorPelo);
            StartCoroutine(PanelColorPelo.GotoPageDeferred(_skinActual.haircolor, false));
        }
    }

    private void LimpiarPageController(UIPanelPageController page_controller, int num_elementos, Texture2D[] texture_list)
    {
        // Old elements are destroyed immediately rather than at frame end, so they are gone before
        // the new ones are added and the grid repositions.
        UIPanelPageElement[] elementos = page_controller.Grid.GetComponentsInChildren<UIPanelPageElement>();
        foreach (UIPanelPageElement e in elementos)
        {
            GameObject.DestroyImmediate(e.gameObject);
        }

        // Every caller passes the icon array's own length, so texture_list[i] stays in range; a
        // null list leaves each element blank.
        for (int i = 0; i < num_elementos; i++)
        {
            GameObject element_clone = (GameObject)GameObject.Instantiate(PrefabElemento);
            element_clone.name = PrefabElemento.name + "_" + i;
            UtilidadesNGUI.PlayAllTweens(element_clone, false, false);

            UITexture tex = element_clone.GetComponentInChildren<UITexture>();
            tex.material = null;
            if (texture_list != null)
            {
                tex.mainTexture = null;
                tex.mainTexture = texture_list[i];
            }
            else
            {
                tex.mainTexture = null;
            }
            

            element_clone.transform.parent = page_controller.Grid.transform;
            element_clone.transform.localPosition = new Vector3(0, 0, -5);
            
        }

        // Asks the grid to lay out its new children again.
        page_controller.Grid.repositionNow = true;
    }

    private void ActualizarJugador()
    {
        this.Jugador.SetSkinOptions(_skinActual);
    }

    private void OnCambiarCabeza(int page)
    {
        // The pager's page index becomes the option value directly, and the model is updated at
        // once as a preview.
        _skinActual.head = page;
        this.ActualizarJugador();
    }

    private void OnCambiarPelo(int page)
    {
        _skinActual.hair = page;
        this.ActualizarJugador();
    }

    private void OnCambiarPiel(int page)
    {
        _skinActual.skin = page;
        this.ActualizarJugador();
    }

    private void OnCambiarColorPelo(int page)
    {
        _skinActual.haircolor = page;
        // Beard colour always follows hair colour; there is no separate beard colour pager.
        _skinActual.beardcolor = page;
        this.ActualizarJugador();
    }

    private void OnCambiarBarba(int page)
    {
        _skinActual.beard = page;
        this.ActualizarJugador();
    }

    private void OnRandom()
    {
        // Randomises the model and takes its look as the new selection, with beard colour tied to
        // hair colour. Only the visible pager is moved; the other pagers catch up when they are
        // next activated.
        this.Jugador.ShowRandomSkin();
        _skinActual = this.Jugador.GetSkinOptions();
        _skinActual.beardcolor = _skinActual.haircolor;

        if (PanelActivo == PanelCabeza)
        {
            PanelCabeza.GotoPage(_skinActual.head, false);
        }
        else if (PanelActivo == PanelPelo)
        {
            PanelPelo.GotoPage(_skinActual.hair, false);
        }
        else if (PanelActivo == PanelColorPelo)
        {
            PanelColorPelo.GotoPage(_skinActual.haircolor, false);
        }
        else if (PanelActivo == PanelBarba)
        {
            PanelBarba.GotoPage(_skinActual.beard, false);
        }
        else if (PanelActivo == PanelPiel)
        {
            PanelPiel.GotoPage(_skinActual.skin, false);
        }
    }

   

   
}
