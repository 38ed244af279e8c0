/*
 * Runs the avatar creation screen: it fills selector panels with thumbnails, applies the chosen
 * head, hair, skin, beard and outfit to a 3D character, reads a player name, and on acceptance
 * takes a portrait screenshot before switching to league selection. BeginState runs on every
 * entry, but only the first entry builds the local panels and starts FirstTimeConfig, which waits
 * for the character, loads the outfit sets and randomises a look through OnRandom. Selection
 * callbacks write the shared index fields and then call ActualizarAspectoJugador for body parts or
 * ActualizarRopaJugador for outfits, which load asynchronously. Boolean flags stop accept, exit
 * and outfit-loading coroutines from overlapping.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GUICreadorPersonajes : GUIEstadoBase
{
    #region members
    /// <summary>
    /// Root under which BeginState looks up the Character component; the ControlesJugador must sit
    /// on that same character object.
    /// </summary>
    public Transform Jugador;
    private Character _characterJugador;
    private ControlesJugador _controlesJugador;

    /// <summary>
    /// Thumbnail arrays for the local panels; when one is non-null it must hold at least as many
    /// entries as its Total* count, because LimpiarPageController indexes it from 0 to count-1.
    /// </summary>
    public Texture2D[] TexturasPiel;
    public Texture2D[] TexturasCabeza;
    public Texture2D[] TexturasPelo;
    public Texture2D[] TexturasColorPelo;

    /// <summary>
    /// These counts size the local panels and bound OnRandom: with the default of 4 heads,
    /// Random.Range(0, 4) yields 0 to 3.
    /// </summary>
    public int TotalPieles = 3;
    public int TotalCabezas = 4;
    public int TotalPelos = 1;
    public int TotalColoresPelo = 1;
    public int TotalVellos;
    public Texture2D[] TexturasVellos;

    public ScreenshotCamera CamaraScreenshots;
    public Camera CamaraJugador;
    public Texture2D IconoPorDefecto;
    public UITexture RenderTexturaJugador;
    public GameObject SpinnerCargando;
    public GameObject BtnAtras;
    public GameObject BtnSiguiente;

    /// <summary>
    /// Re-entry guards for AceptarJugador and OnAtras; BeginState clears both on every entry.
    /// </summary>
    private bool _aceptandoJugador;
    private bool _saliendo;
    /// <summary>
    /// True while a MostrarEquipamiento run is loading an outfit; later runs wait on it, so outfit
    /// loads happen one at a time.
    /// </summary>
    private bool _mostrandoEquipamiento;
    /// <summary>
    /// Current selection indices, written by OnRandom and the OnCambiar* callbacks and read by
    /// SetSkinOptions and MostrarEquipamiento.
    /// </summary>
    private int _cabezaSeleccionada;
    private int _pielSeleccionada;
    private int _peloSeleccionado;
    private int _colorPeloSeleccionado;
    private int _conjuntoRopaSeleccionado;
    private int _barbaSeleccionada;
    private int _colorBarbaSeleccionada;
    /// <summary>
    /// Cleared by FirstTimeConfig, so panel building and random setup happen only on the first
    /// BeginState.
    /// </summary>
    private bool _firstTime = true;

    public UIInput LabelNombreJugadorInput;
    public GameObject IndicadorPulsanteNombre;
    private string _nombreJugador;
    private bool _nombreValido;
    /// <summary>
    /// Maximum length ActualizarNombre cuts the name to.
    /// </summary>
    public int MaxCaracteresDorsal;
    public GameObject PrefabElemento;
    public UIPanelPageController PanelCabeza;
    public UIPanelPageController PanelPelo;
    public UIPanelPageController PanelVello;
    public UIPanelPageController PanelColorPiel;
    public UIPanelPageController PanelColorPelo;
    public UIPanelPageController PanelRopa;
    #endregion

    #region props
    /// <summary>
    /// Read-only views of the current selection; the beard colour index has no property because
    /// OnRandom and OnCambiarColorPelo both set it equal to the hair colour.
    /// </summary>
    public int CabezaSeleccionada
    {
        get { return _cabezaSeleccionada; }
    }
    public int PielSeleccionada
    {
        get { return _pielSeleccionada; }
    }
    public int PeloSeleccionado
    {
        get { return _peloSeleccionado; }
    }
    public int ColorPeloSeleccionado
    {
        get { return _colorPeloSeleccionado; }
    }
    public int RopaSeleccionada
    {
        get { return _conjuntoRopaSeleccionado; }
    }
    public int VelloSeleccionado
    {
        get { return _barbaSeleccionada; }
    }
    public string NombreSeleccionado
    {
        get { return _nombreJugador; }
    }
    #endregion

    #region Classes
    /// <summary>
    /// Serializable so Unity can store and edit instances; it holds one string per clothing part.
    /// </summary>
    [Serializable]
    public class ConjuntoRopa
    {
        public string camisa;
        public string medias;
        public string botas;
        public string pantalon;
    }
    #endregion

    /// <summary>
    /// Scrolls every panel to the page of its current index so the UI matches values set in code,
    /// for example after OnRandom; each move runs as its own coroutine.
    /// </summary>
    private void ActualizarItemsSeleccionados()
    {
        StartCoroutine(PanelCabeza.GotoPageDeferred(_cabezaSeleccionada, false));
        StartCoroutine(PanelPelo.GotoPageDeferred(_peloSeleccionado, false));
        StartCoroutine(PanelColorPelo.GotoPageDeferred(_colorPeloSeleccionado, false));
        StartCoroutine(PanelVello.GotoPageDeferred(_barbaSeleccionada, false));
        StartCoroutine(PanelColorPiel.GotoPageDeferred(_pielSeleccionada, false));
        StartCoroutine(PanelRopa.GotoPageDeferred(_conjuntoRopaSeleccionado, false));
    }

    private void CargarSetsIniciales()
    {
        // Only the outfit panel is filled from remote data; the other panels are built from local
        // textures in BeginState.
        StartCoroutine(LimpiarPageControllerRemote(PanelRopa));
    }            

    private IEnumerator LimpiarPageControllerRemote(UIPanelPageController page_controller)
    {
        Debug.Log("Limpiando panel page remoto " + page_controller.name);
        // Existing elements are destroyed immediately so they are gone before the new ones are
        // parented and the grid repositions.
        foreach (UIPanelPageElement pe in page_controller.Grid.GetComponentsInChildren<UIPanelPageElement>())
        {
            DestroyImmediate(pe.gameObject);
        }

        // Polled once per frame until the outfit sets arrive; while they stay null the coroutine
        // keeps waiting and the panel stays empty.
        while (Config.SetsIniciales == null)
        {
            yield return new WaitForEndOfFrame();
        }

        foreach (Config.IdSet idset in Config.SetsIniciales)
        {
            GameObject prefabclon = GameObject.Instantiate(PrefabElemento) as GameObject;
            // Suffixing the set id keeps the clones' names distinct.
            prefabclon.name = PrefabElemento.name + "_" + idset.id;
            UtilidadesNGUI.PlayAllTweens(prefabclon, false, true);
            // Sets with an image have it fetched from Config.CDN; the rest show IconoPorDefecto.
            if (idset.imagen != null)
            {
                UITexture texture = prefabclon.GetComponentInChildren<UITexture>();
                UIRemoteTexture rt = prefabclon.GetComponentInChildren<UIRemoteTexture>();
                texture.material = null;
                rt.LoadTexture(Config.CDN, idset.imagen);
            }
            else
            {
                UITexture texture = prefabclon.GetComponentInChildren<UITexture>();    
                texture.material = null;
                texture.mainTexture = IconoPorDefecto;
            }                        

            prefabclon.transform.parent = page_controller.Grid.transform;
            prefabclon.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);
        }

        // Asks the grid to lay out the new children.
        page_controller.Grid.repositionNow = true;
        
        // With RequireReceiver, Unity logs an error when nothing under the panel handles
        // Reactivar.
        page_controller.BroadcastMessage("Reactivar", SendMessageOptions.RequireReceiver);

    }

    /// <summary>
    /// Rebuilds a panel with num_elementos elements; element i shows texture_list[i], or every
    /// element shows IconoPorDefecto when the list is null. A count of 0 leaves the panel empty.
    /// </summary>
    private void LimpiarPageController(UIPanelPageController page_controller, int num_elementos, Texture2D[] texture_list)
    {
        foreach (UIPanelPageElement pe in page_controller.Grid.GetComponentsInChildren<UIPanelPageElement>())
        {
            DestroyImmediate(pe.gameObject);            
        }

        for (int i = 0; i < num_elementos; i++)
        {
            GameObject prefabclon = GameObject.Instantiate(PrefabElemento) as GameObject;
            prefabclon.name = PrefabElemento.name + "_" + i;
            UtilidadesNGUI.PlayAllTweens(prefabclon, false, true);
            UITexture texture = prefabclon.GetComponentInChildren<UITexture>();
            texture.material = null;
            // Pintamos
            if (texture_list != null)
            {
                texture.mainTexture = null;
                texture.mainTexture = texture_list[i];
            }
            else
            {
                texture.mainTexture = IconoPorDefecto;
            }

            prefabclon.transform.parent = page_controller.Grid.transform;
            prefabclon.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);
        }
        page_controller.Grid.repositionNow = true;
    }

    private IEnumerator MostrarEquipamiento()
    {
        // Waits for an earlier run to finish, then claims the flag; because coroutines resume one
        // after another on the main thread, only one waiter can claim it per frame.
        while(_mostrandoEquipamiento)
        {
            yield return new WaitForEndOfFrame();
        }
        _mostrandoEquipamiento = true;
        // Desactivar
        CamaraJugador.enabled = false;
        RenderTexturaJugador.enabled = false;
        // Spinner
        NGUITools.SetActive(SpinnerCargando, true);

        Debug.Log("Mostrando equipamiento ...");
        // With no sets an error is logged and the current clothes stay; otherwise the chosen index
        // must lie within Config.Configuracion.setsiniciales.
        if (Config.Configuracion.setsiniciales.Length > 0)
        {
            _characterJugador.ShowFromEquipo(Config.Configuracion.setsiniciales[_conjuntoRopaSeleccionado].objetos);
            while(!_characterJugador.IsCharacterReady)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            PRINOTRADebug.LogError("MostrarEquipamientos: No pude recibir los sets iniciales de equipación");
        }
        // The part named "balon" is hidden after every outfit load, including when no sets were
        // available.
        _characterJugador.HidePartType("balon", true);

        // Spinner
        NGUITools.SetActive(SpinnerCargando, false);
        // Reactivar
        RenderTexturaJugador.enabled = true;
        CamaraJugador.enabled = true;

        _mostrandoEquipamiento = false;
    }

    private void ActualizarAspectoJugador()
    {        
        // All six skin indices go in one call; the beard colour comes from
        // _colorBarbaSeleccionada.
        _characterJugador.SetSkinOptions(_cabezaSeleccionada, _peloSeleccionado, _pielSeleccionada, _colorPeloSeleccionado, _barbaSeleccionada, _colorBarbaSeleccionada);
    }

    private void ActualizarRopaJugador()
    {
        // Runs as a coroutine, so the outfit appears only once the character is ready again.
        StartCoroutine(MostrarEquipamiento());
    }

    /// <summary>
    /// Defers OnRandom until the character can accept skin and outfit changes.
    /// </summary>
    private IEnumerator ConfigInicial()
    {
        while(!_characterJugador.IsCharacterReady)
        {
            yield return new WaitForEndOfFrame();
        }
        OnRandom();
    }

    public IEnumerator FirstTimeConfig()
    {
        // Cleared before waiting so a later BeginState takes the non-first branch even while this
        // coroutine is still pending.
        _firstTime = false;
        while (!_characterJugador.IsCharacterReady)
        {
            yield return new WaitForEndOfFrame();            
        }
        // Order is: clear config, show a random look, reactivate the GUI, go idle, start loading
        // outfit sets, then ConfigInicial calls OnRandom; OnRandom reads
        // Config.SetsIniciales.Length, so the sets must be present by then.
        _characterJugador.ClearConfig();
        _characterJugador.ShowRandom();
        if (PanelGUI != null)
        {
            PanelGUI.BroadcastMessage("Reactivar", SendMessageOptions.RequireReceiver);
        }
        _characterJugador.GoIdle();
        CargarSetsIniciales();
        StartCoroutine(ConfigInicial());
    }

    public override void BeginState()
    {
        base.BeginState();

        if (Config.Cuenta != null)
        {
            // Si es una cuenta que viene de ser dada de alta, no se puede atras
            NGUITools.SetActive(BtnAtras, !Config.Cuenta.alta);
        }

        // Activar camara jugador
        CamaraJugador.enabled = true;
        // Reset on every entry so an accept or exit from a previous visit does not block this one.
        _aceptandoJugador = false;
        _saliendo = false;
        _mostrandoEquipamiento = false;

        pnFullScreen.MostrarFondo("fondocrearavatar");				

        // Recoger Jugador
        _characterJugador = this.Jugador.GetComponentInChildren<Character>();
        // A missing character or controls component ends BeginState before panel building,
        // first-time setup and ActualizarBotones.
        if (_characterJugador == null)
        {
            PRINOTRADebug.LogError("Invalid Player Character !");
            return;
        }
        
        _controlesJugador = _characterJugador.GetComponent<ControlesJugador>();
        if (_controlesJugador == null)
        {
            PRINOTRADebug.LogError("Invalid Player Controls !");
            return;
        }

        // Later visits keep the panels and look from the first visit; they only hide the spinner,
        // reactivate the GUI and idle the character.
        if (_firstTime)
        {
            LimpiarPageController(this.PanelCabeza, this.TotalCabezas, this.TexturasCabeza);
            LimpiarPageController(this.PanelVello, this.TotalVellos, this.TexturasVellos);
            LimpiarPageController(this.PanelPelo, this.TotalPelos, this.TexturasPelo);
            LimpiarPageController(this.PanelColorPelo, this.TotalColoresPelo, this.TexturasColorPelo);
            LimpiarPageController(this.PanelColorPiel, this.TotalPieles, this.TexturasPiel);
            StartCoroutine(FirstTimeConfig());
        }
        else
        {
            NGUITools.SetActive(SpinnerCargando, false);
            if (PanelGUI != null)
            {
                PanelGUI.BroadcastMessage("Reactivar", SendMessageOptions.RequireReceiver);
            }
            _characterJugador.GoIdle();
        }
        ActualizarBotones();
    }
        
    public IEnumerator AceptarJugador()
    {
        // Ignored while an accept or exit is running; _aceptandoJugador stays true until
        // BeginState resets it, so each visit accepts only once.
        if (!_aceptandoJugador && !_saliendo)
        {
            // Desactivar camara
            CamaraJugador.enabled = false;
            _aceptandoJugador = true;
            // The look is saved before posing and before any kit swap, so the saved config is the
            // user's own choice.
            _characterJugador.SaveConfig();
            _characterJugador.StopIdle();
            _characterJugador.StopAllAnims();
            // Faces the character forward and holds the "posefoto" animation for the portrait.
            _characterJugador.GetComponent<ControlesJugador>().SetRotacion(0.0f);
            _characterJugador.PlayAnimation("posefoto", true, 0.0f, 1.0f, false);
            // Comprobar si tenemos que ver la franquicia
            bool _franquicia = false;
            string config = string.Empty;
            // With a franchise offer, the current config string is kept, the official kit is shown
            // for the screenshot, and the saved string is restored afterwards.
            if (Config.ConfigActual != null && Config.ConfigActual.config.ofertafranquicia != null)
            {
                config = _characterJugador.GetConfigString();
                Debug.Log("Character config is " + config);
                _characterJugador.ShowFromEquipo(Config.ConfigActual.config.ofertafranquicia.datosequipo.equipacionoficial);
                _franquicia = true;
            }
            while (!_characterJugador.IsCharacterReady)
            {
                yield return new WaitForEndOfFrame();
            }
            // Requests a 512x512 capture and polls each frame until it is ready.
            CamaraScreenshots.RequestScreenshot(512, 512);
            while (!CamaraScreenshots.ScreenShotReady)
            {
                yield return new WaitForEndOfFrame();
            }
            _characterJugador.GoIdle();
            if (_franquicia)
            {
                _characterJugador.ShowFromConfig(config);
            }           
            CamaraJugador.enabled = true;            
            _controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Amuleto, true);
            // Setting currentState switches to the league selection screen.
            StateManager.Instance.currentState = "GUISeleccionarLiga";
        }
        yield return null;
    }

    public void OnAceptar()
    {
        StartCoroutine(AceptarJugador());            
    }

    public void OnRandom()
    {
        // Integer Random.Range excludes its upper bound, so each index falls in 0 to count-1; a
        // count of 0 yields 0.
        _cabezaSeleccionada = UnityEngine.Random.Range(0, TotalCabezas);
        _peloSeleccionado = UnityEngine.Random.Range(0, TotalPelos);
        _pielSeleccionada = UnityEngine.Random.Range(0, TotalPieles);
        _colorPeloSeleccionado = UnityEngine.Random.Range(0, TotalColoresPelo);        
        // Set de equipacion bien
        _conjuntoRopaSeleccionado = UnityEngine.Random.Range(0, Config.SetsIniciales.Length);
        _barbaSeleccionada =  UnityEngine.Random.Range(0, _characterJugador.NumBeards);
        // Beard colour always follows hair colour.
        _colorBarbaSeleccionada = _colorPeloSeleccionado;
        // Panels are moved first, then the skin is applied, then the outfit coroutine starts.
        ActualizarItemsSeleccionados();
        ActualizarAspectoJugador();
        ActualizarRopaJugador();
    }
    /// <summary>
    /// slot arrives as a boxed int from the panel; a value of any other type makes the cast throw.
    /// </summary>
    public void OnCambiarCabeza(System.Object slot)
    {
        _cabezaSeleccionada = (int)slot;        
        ActualizarAspectoJugador();
    }
    public void OnCambiarPelo(System.Object slot)
    {
        _peloSeleccionado = (int)slot;
        ActualizarAspectoJugador();
    }
    public void OnCambiarVello(System.Object slot)
    {
        _barbaSeleccionada = (int)slot;
        ActualizarAspectoJugador();
    }
    public void OnCambiarColorPiel(System.Object slot)
    {
        _pielSeleccionada = (int)slot;
        ActualizarAspectoJugador();
    }
    public void OnCambiarColorPelo(System.Object slot)
    {
        // One panel selection sets both hair and beard colour.
        _colorPeloSeleccionado = (int)slot;
        _colorBarbaSeleccionada = (int)slot;
        ActualizarAspectoJugador();
    }
    public void OnCambiarRopa(System.Object slot)
    {
        _conjuntoRopaSeleccionado = (int)slot;
        // Outfit changes reload through MostrarEquipamiento rather than SetSkinOptions.
        ActualizarRopaJugador();        
    }
    
    /// <summary>
    /// Reacts only when the toggle turns on; the body tab zooms to Amuleto, while OnActivarRopa
    /// zooms to General.
    /// </summary>
    public void OnActivarCuerpo(bool activ)
    {
        if (activ) 
        {
            _controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Amuleto, true);
        }        
    }
    public void OnActivarRopa(bool activ)
    {
        if (activ)
        {
            _controlesJugador.CambiarZoom(EPosicionesCamaraJugador.General, true);
        }
    }
    public void OnAtras()
    {
        // _saliendo blocks a second tap; registered accounts log out on the server first with
        // LogOut as the callback, while anonymous or missing accounts just clear local data and
        // load Login.
        if (!_saliendo)
        {
            if (Config.ConfigActual != null &&
                Config.ConfigActual.cuenta != null &&
                !Config.ConfigActual.cuenta.isAnonimo)
            {
                // Hacemos logout
                _saliendo = true;
                StartCoroutine(UtilidadesRedRegistro.LogOut(LogOut));
            }
            else
            {
                _saliendo = true;
                Config.ClearDatosCuenta();
                DatosJugador.ClearDatosJugador();                
                StateManager.Instance.LoadLevel("Login");
            }
        }
    }

    /// <summary>
    /// Runs whether or not the server call succeeded: an error is only logged as a warning, and the
    /// local cleanup, the Facebook logout when supported and valid, and the return to Login still
    /// happen.
    /// </summary>
    public void LogOut(ErrorRedBase error, Config.DatosLocalizacion localizacion)
    {
        _saliendo = false;
        if (!error.isOK)
        {
            PRINOTRADebug.LogWarning("GUICreadorPersonajes:Logout: Error saliendo cuenta " + error.mensaje);
        }
        Config.ClearDatosCuenta();
        PRINOTRAFacebookManager fbmanager = PRINOTRAFacebookManager.Instance;
        if (PRINOTRAFacebookManager.Supported && fbmanager.IsSessionValid)
        {
            fbmanager.Logout();
        }
        DatosJugador.ClearDatosJugador();
        StateManager.Instance.LoadLevel("Login");
    }

    # region dorsal
    public void OnValidarNombre()
    {
        Debug.Log("Validando nombre ");
        string value = LabelNombreJugadorInput.text;
        // For example, "  ana " becomes "ANA" before ActualizarNombre limits its length.
        _nombreJugador = value.Trim().ToUpper();
        ActualizarNombre();
    }

    /// <summary>
    /// Cuts the name to MaxCaracteresDorsal characters (with 6, "ALEJANDRO" becomes "ALEJAN"),
    /// writes it to the input and reads it back; the name is valid only if non-empty, and the
    /// pulsing indicator shows while it is not.
    /// </summary>
    public void ActualizarNombre()
    {        
        string trimmed = _nombreJugador;
        if (_nombreJugador.Length > MaxCaracteresDorsal)
        {
            trimmed = _nombreJugador.Substring(0, MaxCaracteresDorsal);            
        }            
        LabelNombreJugadorInput.text = trimmed.ToUpper();
        _nombreJugador = LabelNombreJugadorInput.text;
        if (!String.IsNullOrEmpty(_nombreJugador))
        {
            _nombreValido = true;
        }
        else
        {
            _nombreValido = false;
        }
        NGUITools.SetActive(IndicadorPulsanteNombre, !_nombreValido);
        ActualizarBotones();
    }

    public void ActualizarBotones()
    {
        // The Next button depends only on the name being valid.
        NGUITools.SetActive(BtnSiguiente, _nombreValido);
    }

    #endregion
}
