/*
 * Screen for visiting another player's house. BeginState needs datosVisita to be set first
 * (GUIPreparandoVisita does this). It then equips both avatars in a coroutine and loads the house
 * only on the first entry, and Update waits for the house before it pans the camera by the drag
 * amount. Gift placement is a mode: GUIRegalar enters it through ColocarRegaloMaterial or
 * ColocarRegaloSorpresa, a double-click raycasts into the loft, spawns the package, records the
 * gift locally and sends it to the server. UpdateBotones switches the UI between normal mode,
 * placing mode and gift-already-placed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIPrincipalVisitas : GUIEstadoBase, IScrollCasa
{
    public Camera CamaraJugador;
    public GameObject Jugador;
    public GameObject SpinnerJugador;
    public GameObject JugadorVisitado;
    public GameObject SpinnerJugadorVisitado;
    public CargaCasaJugador procesoCarga;
    public LoftControl DatosLoft;
    public List<GameObject> ElementosNoRegalo;
    public List<GameObject> ElementosRegalo;
    public GameObject btnRegalar;

    public GameObject PrefabRegalo;
    public UILabel lbTitulo;
    public Camera GUICamera;
    /// <summary>
    /// The house is requested only on the first BeginState. Later returns to this state reuse the
    /// house that is already loaded.
    /// </summary>
    bool _primeraCarga = true;
    /// <summary>
    /// Last drag amount from OnDrag. Update applies it on every frame until OnDrag sets another
    /// value.
    /// </summary>
    private float deltaScroll = 0;
    /// <summary>
    /// True while the house is loading. Update returns early during that time so DatosLoft is not
    /// read before it has been found.
    /// </summary>
    private bool enCarga;
    /// <summary>
    /// Keeps ReequiparJugador from starting a second EquiparJugadores while one is still running.
    /// </summary>
    private bool _reequipandoJugador;
    /// <summary>
    /// Material chosen as the gift. Null means a surprise gift, which is sent as item id 0.
    /// </summary>
    private MaterialInventario idItemRegalo;
    /// <summary>
    /// Placement mode. It is set by the ColocarRegalo methods and cleared by ResetRegalo.
    /// </summary>
    private bool colocandoRegalo;

    public DatosFanVisita datosVisita;

    public override void BeginState()
    {
        base.BeginState();

        // Without visit data no avatar, house or title can be set up, so the state stays empty.
        if (datosVisita == null)
        {
            Debug.LogError("No tengo datos para la visita");
            return;
        }

        pnFullScreen.ShowLoading(true);
        ControlesJugador control = Jugador.GetComponent<ControlesJugador>();
        control.CambiarZoomYFijar(EPosicionesCamaraJugador.General);
        NGUITools.SetActive(SpinnerJugador, false);
        // Cleared so that a flag left set by an earlier run that never finished cannot block
        // re-equipping.
        _reequipandoJugador = false;
        ReequiparJugador();
        
        enCarga = true;
        if (_primeraCarga)
        {
            _primeraCarga = false;
            procesoCarga.casaACargar = datosVisita.idcasa;
            procesoCarga.Recargar();
        }

        // The localized title is a format string. It is filled with the visited player's name and
        // upper-cased.
        lbTitulo.text = string.Format(I18N.GetString("visitar_titulo"), datosVisita.nombre).ToUpper();

        UpdateBotones();
    }


    public override void EndState()
    {
        base.EndState();
        CamaraJugador.enabled = false;
    }

    public override void Update()
    {
        base.Update();

        if (enCarga)
        {
            if (procesoCarga.CasaCargada)
            {
                enCarga = false;
                // The loft is looked up by tag only after the house reports it is loaded, because
                // its pan limits clamp the camera below.
                DatosLoft = GameObject.FindGameObjectWithTag("Loft").GetComponent<LoftControl>();
                pnFullScreen.ShowLoading(false);
            }
            else
            {
                return;
            }
        }

        // The drag is scaled by 0.04 and then clamped to the loft limits. Example: camera at x 4,
        // limits -5..5, drag 50 gives +2, so 6 is clamped to 5 and the offset becomes 1. The GUI
        // camera moves by the same offset so the two stay aligned.
        Vector3 posCamera = new Vector3(deltaScroll * 0.04f, 0, 0);

        float posCamX = CamaraJugador.transform.position.x + posCamera.x;
        posCamX = posCamX > DatosLoft.limitePanCamaraDrcha ? DatosLoft.limitePanCamaraDrcha : posCamX < DatosLoft.limitePanCamaraIzda ? DatosLoft.limitePanCamaraIzda : posCamX;
        posCamera.x = posCamX - CamaraJugador.transform.position.x;

        CamaraJugador.transform.position += posCamera;
        GUICamera.transform.position += posCamera;
    }

    public void OnCerrar()
    {
        // GUIFans is stored as the initial state before the Home level is loaded.
        PlayerPrefs.SetString("StateManager_InitialState", "GUIFans");
        StateManager.Instance.LoadLevel("Home");
    }

    public void OnDrag(float drag)
    {
        deltaScroll = drag;
    }

    public void OnJugador()
    {
        StateManager.Instance.currentState = "GUIJugador";
    }


    public void OnRegalar()
    {
        //Si no tenemos regalo ya situado        
        if (datosVisita.regalo == null)
        {
            //y si podemos situar todavia
            if (datosVisita.regalospendientes > 0)
            {
                StateManager.Instance.currentState = "GUIRegalar";
            }
            else
            {
                // When no gifts are left, the localized limit message is queued. Nothing is shown
                // if that key has no message.
                ErrorRedBase mensaje = Config.Localizacion.GetMensaje("visitar_limiteregaloscolocados");
                if (mensaje != null)
                {
                    ColaMensajes.EncolarMensajeBasicoServer(mensaje);
                }
            }
        }
    }

    void ReequiparJugador()
    {
        if (!_reequipandoJugador)
            StartCoroutine(EquiparJugadores());
    }

    /// <summary>
    /// Records in PlayerPrefs that a screenshot upload succeeded. A failure leaves the flag
    /// unchanged.
    /// </summary>
    void CapturaRecibida(ErrorRedBase error, string nada)
    {
        if (error.isOK)
        {
            PlayerPrefs.SetInt("BeALegend.ScreenshotTaken", 1);
        }
    }

    /// <summary>
    /// Hides the player camera and shows both spinners, then waits until pending player-data
    /// requests are done. For each avatar that has a Character, it waits until the avatar is ready,
    /// applies equipment and appearance, waits again, hides the ball and goes idle. After that it
    /// restores the camera and spinners and clears the re-equip flag. An avatar without a Character
    /// is skipped.
    /// </summary>
    IEnumerator EquiparJugadores()
    {
        _reequipandoJugador = true;
        CamaraJugador.enabled = false;
        NGUITools.SetActive(SpinnerJugador, true);
        NGUITools.SetActive(SpinnerJugadorVisitado, true);

        while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            yield return new WaitForEndOfFrame();
        }


        Character char_jugador = Jugador.GetComponentInChildren<Character>();
        ControlesJugador control_jugador = Jugador.GetComponentInChildren<ControlesJugador>();
        if (char_jugador != null)
        {
            while (!char_jugador.IsCharacterReady)
            {
                yield return new WaitForEndOfFrame();
            }
            control_jugador.SetRotacion(180);
            if (DatosJugador.Jugador.equipo != null)
            {
                char_jugador.ShowFromEquipo(DatosJugador.Jugador.equipo);
            }
            else
            {
                PRINOTRADebug.LogError("EquiparJugador: Equipo == null!");
            }
            if (DatosJugador.Jugador.fisico != null)
            {
                // Each stored appearance value is reduced by 1 before it is passed; for example,
                // pelo 3 becomes 2. colorpelo fills both the fourth and the sixth argument.
                char_jugador.SetSkinOptions(DatosJugador.Jugador.fisico.cabeza - 1,
                                            DatosJugador.Jugador.fisico.pelo - 1,
                                            DatosJugador.Jugador.fisico.piel - 1,
                                            DatosJugador.Jugador.fisico.colorpelo - 1,
                                            DatosJugador.Jugador.fisico.barba - 1,
                                            DatosJugador.Jugador.fisico.colorpelo - 1);
                // Waits again after the skin change so the ball is hidden and the idle pose starts
                // only once the character is ready.
                while (!char_jugador.IsCharacterReady)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                PRINOTRADebug.LogError("EquiparJugador: Fisico == null!");
            }

            char_jugador.HidePartType("balon", true);
            char_jugador.GoIdle();
        }

        Character char_fan = JugadorVisitado.GetComponentInChildren<Character>();
        if (char_fan != null)
        {
            while (!char_fan.IsCharacterReady)
            {
                yield return new WaitForEndOfFrame();
            }
            if (datosVisita.equipo != null)
            {
                char_fan.ShowFromEquipo(datosVisita.equipo);
            }
            else
            {
                PRINOTRADebug.LogError("EquiparFan: Equipo == null!");
            }
            if (datosVisita.fisico != null)
            {
                char_fan.SetSkinOptions(datosVisita.fisico.cabeza - 1,
                                        datosVisita.fisico.pelo - 1,
                                        datosVisita.fisico.piel - 1,
                                        datosVisita.fisico.colorpelo - 1,
                                        datosVisita.fisico.barba - 1,
                                        datosVisita.fisico.colorpelo - 1);
                while (!char_fan.IsCharacterReady)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                PRINOTRADebug.LogError("EquiparFan: Fisico == null!");
            }

            char_fan.HidePartType("balon", true);
            char_fan.GoIdle();
        }

        CamaraJugador.enabled = true;
        NGUITools.SetActive(SpinnerJugador, false);
        NGUITools.SetActive(SpinnerJugadorVisitado, false);
        _reequipandoJugador = false;

        yield return null;
    }

    /// <summary>
    /// Three cases. Normal (not placing, no gift): the non-gift elements and btnRegalar are shown.
    /// Placing with no gift yet: only the gift elements are shown. Gift already placed: the
    /// non-gift elements are shown and btnRegalar stays hidden.
    /// </summary>
    void UpdateBotones()
    {
        foreach (GameObject bto in ElementosNoRegalo)
        {
            NGUITools.SetActive(bto, !colocandoRegalo || datosVisita.regalo != null);
        }
        foreach (GameObject bto in ElementosRegalo)
        {
            NGUITools.SetActive(bto, colocandoRegalo && datosVisita.regalo == null);
        }
        NGUITools.SetActive(btnRegalar, !colocandoRegalo && datosVisita.regalo == null);
    }

    public void ResetRegalo()
    {
        idItemRegalo = null;
        colocandoRegalo = false;
        UpdateBotones();
    }

    /// <summary>
    /// Only sets the mode. Buttons are refreshed by UpdateBotones, which BeginState calls.
    /// </summary>
    public void ColocarRegaloMaterial(MaterialInventario mat)
    {
        idItemRegalo = mat;
        colocandoRegalo = true;
    }

    public void ColocarRegaloSorpresa()
    {
        idItemRegalo = null;
        colocandoRegalo = true;
    }

    public void OnDoubleClick()
    {
        if (colocandoRegalo && datosVisita.regalo == null)
        {
            // Acts only in placement mode and only while no gift exists. It casts a ray from the
            // last touch position.
            Ray ray = CamaraJugador.ScreenPointToRay(UICamera.lastTouchPosition);
            RaycastHit result;

            if (Physics.Raycast(ray, out result))
            {
                Vector3 hitPoint = ray.GetPoint(result.distance);
                // Only x is moved to the loft's chosen spot. y and z come from the hit point.
                hitPoint = new Vector3(DatosLoft.GetLugarAdecuadoRegalo(hitPoint.x), hitPoint.y, hitPoint.z);

                SituarRegalo(hitPoint);

                // The gift is recorded locally before the server replies. After that, further
                // double-clicks do nothing and UpdateBotones treats the gift as placed. A server
                // error only queues a message.
                datosVisita.regalo = new Regalo() { x = hitPoint.x };
                // A surprise gift is sent with item id 0.
                StartCoroutine(UtilidadesRedFans.EnviarRegalo(datosVisita.idusuario, hitPoint.x, idItemRegalo != null ? idItemRegalo.id : 0, (ErrorRedBase error, Inventario respuesta) =>
                {
                    if (error != null && error.isOK)
                    {
                        if (idItemRegalo != null)
                        {
                            GA.API.Design.NewEvent("DejarRegalo:MATERIAL");
                        }
                        else
                        {
                            GA.API.Design.NewEvent("DejarRegalo:SORPRESA");
                        }
                        // On success the inventory returned by the server replaces the local one.
                        DatosJugador.Jugador.inventario = respuesta;
                    }
                    else if (error != null)
                    {
                        ColaMensajes.EncolarMensajeBasicoServer(error);
                    }
                }));
                ResetRegalo();
            }
        }
    }

    /// <summary>
    /// Spawns a package instance at the given world position and names it "Regalo".
    /// </summary>
    private void SituarRegalo(Vector3 pos)
    {
        //Creamos el prefab de regalo
        GameObject obj = GameObject.Instantiate(PrefabRegalo);
        obj.transform.position = pos;
        obj.name = "Regalo";
    }

    /// <summary>
    /// Rebuilds a saved gift from its x alone. Height and depth come from PaqueteRegalo's static
    /// base values.
    /// </summary>
    public void SituarRegalo(Regalo regalo)
    {
        SituarRegalo(new Vector3(regalo.x, PaqueteRegalo.alturaBase, PaqueteRegalo.profundidadBase));
    }
}
