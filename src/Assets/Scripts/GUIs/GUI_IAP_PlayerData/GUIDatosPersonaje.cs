/*
 * Collects a player name, a field position and a shirt number before moving on to
 * nombreSiguienteEstado. Name edits go through OnValidarNombre and ActualizarNombre; position
 * checkboxes call the Seleccionar* handlers, which open a number picker through PideDorsal, and
 * the picked number reaches ActualizarDorsal through OnDorsalChanged. Each path sets its validity
 * flag and calls ActualizarBoton, which shows the accept button only when DatosValidos holds and
 * highlights the first missing field. RutinaSelector animates the position selector in and out and
 * hides the player render while it is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIDatosPersonaje : GUIEstadoBase
{
    /// <summary>
    /// Validity flags combined by DatosValidos; ValidarNombre clears _validandoNombre on an OK
    /// reply.
    /// </summary>
    private bool _dorsalValido = false;
    private bool _nombreValido = false;
    private bool _validandoNombre = false;
    /// <summary>
    /// Stays 0 until a number is picked and is also the picker's initial value.
    /// </summary>
    private int _dorsalSeleccionado = 0;
    private int _edadSeleccionada = 0;
    private TouchScreenKeyboard _touchKeyboard;

    private EJugadorPosiciones _posicionSeleccionada = EJugadorPosiciones.Delantero;
    private string _nombreJugador = string.Empty;

    #region NGUI
    public UIInput LabelNombreJugadorInput;
    public UILabel LabelPosicionJugadorInput;
    public Camera CamaraJugador;
    public UITexture TexturaJugador;
    public GameObject SelectorPosicion;
    public GameObject BotonAceptar;
    public GameObject PrefabPais;
    public GameObject Spinner;
    public GameObject MarcadorNombre;
    public GameObject MarcadorPosicion;
    #endregion

    /// <summary>
    /// Length limit applied to the name in ActualizarNombre.
    /// </summary>
    public int MaxCaracteresDorsal = 12;
    public int MaxCaracteresNombre = 20;
    /// <summary>
    /// When true, no picker is shown, every position gets number 10 and the label leaves the number
    /// out.
    /// </summary>
    public bool DesactivarDorsal = false;

    /// <summary>
    /// State entered on accept, or when the server reports the name as free.
    /// </summary>
    public string nombreSiguienteEstado = "GUISeleccionarLiga";

    private bool _firstTime = true;

    #region properties
    /// <summary>
    /// All three must hold: a non-empty name, a number chosen, and no name check pending.
    /// </summary>
    public bool DatosValidos
    {
        get {return _dorsalValido && _nombreValido && !_validandoNombre;}
    }
    public int EdadJugador
    {
        get { return _edadSeleccionada; }
    }

    public EJugadorPosiciones PosicionJugador
    {
        get { return _posicionSeleccionada; }
    }
    public string NombreJugador
    {
        get {return _nombreJugador;}
    }
    #endregion
        
    /// <summary>
    /// Every entry hides the selector and spinner and unchecks all position boxes; the name,
    /// position and number from a previous visit are kept.
    /// </summary>
    public override void BeginState()
    {
        base.BeginState();

        NGUITools.SetActive(SelectorPosicion, false);
        NGUITools.SetActive(Spinner, false);
        DesactivarCheckboxes();
        if (_firstTime)
        {   
            _firstTime = false;           
        }
                        
        ActualizarBoton();

        // Mostrar fondo futbolero
        pnFullScreen.MostrarFondo("fondocrearavatar");		
    }

    #region dorsal
    public void OnDorsalChanged(System.Object seleccionado)
    {
        int newdorsal = (int)seleccionado;
        _dorsalSeleccionado = newdorsal;
        ActualizarDorsal();
    }

    private void DesactivarCheckboxes() 
    {
        foreach(UICheckbox ch in SelectorPosicion.GetComponentsInChildren<UICheckbox>())
        {
            ch.isChecked = false;
        }
    }

    /// <summary>
    /// Callback for a server name check. With an OK status, true means the name is taken and queues
    /// the duplicate message, while false advances to nombreSiguienteEstado; a non-OK status only
    /// queues its message, and a null status is logged.
    /// </summary>
    private void ValidarNombre(ErrorRedBase error, bool resultado)
    {
        NGUITools.SetActive(Spinner, false);
        if (error != null)
        {
            if (error.isOK)
            {
                _validandoNombre = false;
                if (resultado)
                {
                    ColaMensajes.EncolarMensajeBasico(I18N.GetString("error"), I18N.GetString("creador_usuario_duplicado"));
                    ActualizarBoton();
                }
                else
                {
                    StateManager.Instance.currentState = nombreSiguienteEstado;
                }
            }
            else
            {
                ColaMensajes.EncolarMensajeBasico(error.mensaje);
            }
        }
        else
        {
            PRINOTRADebug.LogError("ValidateName: Null error status !");
        }
    }

    /// <summary>
    /// Re-checks validity; incomplete data queues a localized error instead of changing state.
    /// </summary>
    public void OnAceptar()
    {
        if (DatosValidos)
        {
            ActualizarBoton();
            StateManager.Instance.currentState = nombreSiguienteEstado;
        }
        else
        {
            ColaMensajes.EncolarMensajeBasico(I18N.GetString("error"), I18N.GetString("creador_datos_invalidos"));
        }
    }

    public void OnValidarNombre(string nombre)
    {
        // For example, " luis " becomes "LUIS" before the length limit.
        _nombreJugador = nombre.Trim().ToUpper();        
        ActualizarNombre();
    }

    /// <summary>
    /// Boxes are unchecked on opening and closing, so every open starts with none ticked and the
    /// next tick calls a Seleccionar* handler with true.
    /// </summary>
    public void AbrirSelectorPosicion()
    {
        StartCoroutine(RutinaSelector(SelectorPosicion, true));        
        DesactivarCheckboxes();
    }
    public void CerrarSelectorPosicion()
    {
        DesactivarCheckboxes();
        Debug.Log("Cerrando selector posicion ... ");
        StartCoroutine(RutinaSelector(SelectorPosicion, false));
    }

    /// <summary>
    /// dir true opens: the player camera and render are hidden and the selector is activated before
    /// its tweens so they can play. dir false closes: deactivation waits for the tweens so the exit
    /// animation stays visible. The wait is the value PlayAllTweens returns, used as seconds.
    /// </summary>
    private IEnumerator RutinaSelector(GameObject selector, bool dir)
    {
        CamaraJugador.enabled = !dir;
        NGUITools.SetActive(TexturaJugador.gameObject, !dir);
        if(dir)
        {
            NGUITools.SetActive(selector, dir);
        }
        yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens(selector, dir,false,1));
        if(!dir)
        {
            NGUITools.SetActive(selector, dir);
        }
    }

    /// <summary>
    /// Returns the parsed number when it lies in 2..99, or 1..99 for a goalkeeper; anything else,
    /// including non-numeric text, gives 0. For example "1" gives 0 for a field player and 1 for a
    /// goalkeeper.
    /// </summary>
    private int validarDorsal(bool portero, string valor)
    {
        int temp = 0;
        if (int.TryParse(valor, out temp))
        {
            int min = 2;
            int max = 99;
            if (portero) { min = 1; }            
            if (temp < min || temp > max)
            {
                temp = 0;
            }
        }
        return temp;
    }

    public string GetNombrePosicion()
    {
        return GetNombrePosicion(_posicionSeleccionada);
    }

    public string GetNombrePosicionBreve()
    {
        return GetNombrePosicionBreve(_posicionSeleccionada);
    }

    /// <summary>
    /// Maps each position to its localized name key; for example, Portero uses "posicion_1" and
    /// Delantero uses "posicion_10".
    /// </summary>
    private string GetNombrePosicion(EJugadorPosiciones posicion)
    {
        string ret = string.Empty;
        switch (posicion)
        {
            case EJugadorPosiciones.CentrocampistaMedioCentro:
                ret = "posicion_8";
                break;
            case EJugadorPosiciones.CentrocampistaMedioDefensivo:
                ret = "posicion_7";
                break;

            case EJugadorPosiciones.CentrocampistaMedioDerecho:
                ret = "posicion_6";
                break;

            case EJugadorPosiciones.CentrocampistaMedioIzquierdo:
                ret = "posicion_9";
                break;

            case EJugadorPosiciones.DefensaCentralDerecho:
                ret = "posicion_3";
                break;

            case EJugadorPosiciones.DefensaCentralIzquierdo:
                ret = "posicion_4";
                break;

            case EJugadorPosiciones.DefensaLateralDerecho:
                ret = "posicion_2";
                break;

            case EJugadorPosiciones.DefensaLateralIzquierdo:
                ret = "posicion_5";
                break;

            case EJugadorPosiciones.Delantero:
                ret = "posicion_10";
                break;

            case EJugadorPosiciones.SegundoDelantero:
                ret = "posicion_11";
                break;

            case EJugadorPosiciones.Portero:
                ret = "posicion_1";
                break;
        }
        return I18N.GetString(ret);
    }

    /// <summary>
    /// Groups positions into four short keys by line; any value outside the listed cases gets
    /// "creador_noposicion_breve".
    /// </summary>
    private string GetNombrePosicionBreve(EJugadorPosiciones posicion)
    {
        string ret = string.Empty;
        switch (posicion)
        {
            case EJugadorPosiciones.CentrocampistaMedioDerecho:
            case EJugadorPosiciones.CentrocampistaMedioDefensivo:
            case EJugadorPosiciones.CentrocampistaMedioCentro:
            case EJugadorPosiciones.CentrocampistaMedioIzquierdo:
                ret = "creador_centrocampista_breve";
                break;

            case EJugadorPosiciones.DefensaLateralDerecho:
            case EJugadorPosiciones.DefensaCentralDerecho:
            case EJugadorPosiciones.DefensaCentralIzquierdo:
            case EJugadorPosiciones.DefensaLateralIzquierdo:
                ret = "creador_defensa_breve";
                break;

            case EJugadorPosiciones.Delantero:
            case EJugadorPosiciones.SegundoDelantero:
                ret = "creador_delantero_breve";
                break;

            case EJugadorPosiciones.Portero:
                ret = "creador_portero_breve";
                break;
            default:
                ret = "creador_noposicion_breve";
                break;
        }
        Debug.Log("Posicion breve del jugador " +posicion+ " nombre " + ret);
        return I18N.GetString(ret);
    }

    /// <summary>
    /// Offers numbers 2 to 99 whatever portero is; the picker reports back through OnDorsalChanged.
    /// The position selector closes in both branches.
    /// </summary>
    public void PideDorsal(bool portero)
    {        
        if(!DesactivarDorsal)
        {
            System.Collections.Generic.List<System.Object> lst = new System.Collections.Generic.List<System.Object>();
            for(int i = 2; i <= 99; i++)
            {
                lst.Add(i);
            }
            ColaMensajes.EncolarMensajeSelector(lst, _dorsalSeleccionado, OnDorsalChanged);
        }
        else
        {
            // Passed as a boxed int, like the picker's values, so the cast in OnDorsalChanged
            // holds.
            OnDorsalChanged(10);
        }
        CerrarSelectorPosicion();    
    }


    // LLAMADAS DESDE FUERA

    public void SeleccionarDefensaLateralDerecho(bool active)
    {
        // Each Seleccionar* handler acts only when its toggle turns on; it stores the position and
        // asks for a number with portero false.
        if (active) { _posicionSeleccionada = EJugadorPosiciones.DefensaLateralDerecho; PideDorsal(false); }
    }

    public void SeleccionarDefensaLateralIzquierdo(bool active)
    {
        if (active) { _posicionSeleccionada = EJugadorPosiciones.DefensaLateralIzquierdo; PideDorsal(false); }
    }

    public void SeleccionarDefensaCentralDerecho(bool active)
    {
        if (active) { _posicionSeleccionada = EJugadorPosiciones.DefensaCentralDerecho; PideDorsal(false); }
    }

    public void SeleccionarDefensaCentralIzquierdo(bool active)
    {
        if (active) { _posicionSeleccionada = EJugadorPosiciones.DefensaCentralIzquierdo; PideDorsal(false); }
    }

    public void SeleccionarMedioDerecho(bool active)
    {
        if (active) { _posicionSeleccionada = EJugadorPosiciones.CentrocampistaMedioDerecho; PideDorsal(false); }
    }

    public void SeleccionarMedioIzquierdo(bool active)
    {
        if (active) { _posicionSeleccionada = EJugadorPosiciones.CentrocampistaMedioIzquierdo; PideDorsal(false); }
    }

    public void SeleccionarMedioDefensivo(bool active)
    {
        if (active) { _posicionSeleccionada = EJugadorPosiciones.CentrocampistaMedioDefensivo; PideDorsal(false); }
    }

    public void SeleccionarMedioCentral(bool active)
    {        
        if (active) { _posicionSeleccionada = EJugadorPosiciones.CentrocampistaMedioCentro; PideDorsal(false); }
    }
    public void SeleccionarDelantero(bool active)
    {
        if (active) { _posicionSeleccionada = EJugadorPosiciones.Delantero; PideDorsal(false); }
    }

    public void SeleccionarDelanteroExtremo(bool active)
    {
        if (active) { _posicionSeleccionada = EJugadorPosiciones.SegundoDelantero; PideDorsal(false); }
    }

    #endregion
    /// <summary>
    /// Cuts the name to MaxCaracteresDorsal characters (with the default 12, "ABCDEFGHIJKLMNO"
    /// becomes "ABCDEFGHIJKL"), writes it to the input and reads it back; the name is valid only if
    /// non-empty.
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
        if (!string.IsNullOrEmpty(_nombreJugador))
        {
            _nombreValido = true;
        }
        else
        {
            _nombreValido = false;
        }
        ActualizarBoton();
    }        

    /// <summary>
    /// The label shows the upper-cased position name followed by the number in brackets, for
    /// example "(9)", or only the name when DesactivarDorsal is set; every call marks the number as
    /// valid.
    /// </summary>
    void ActualizarDorsal()
    {
        string prepend = "{0} ({1})";
        if (DesactivarDorsal)
        {
            prepend = "{0}";
        }

        LabelPosicionJugadorInput.text = string.Format(prepend, GetNombrePosicion(_posicionSeleccionada).ToUpper(), _dorsalSeleccionado.ToString());
        _dorsalValido = true;
        ActualizarBoton();
    }

    /// <summary>
    /// The accept button follows DatosValidos. The markers point at the first gap: a missing name
    /// wins over a missing number, and both are hidden once neither is missing.
    /// </summary>
    public void ActualizarBoton()
    {
        NGUITools.SetActive(BotonAceptar, DatosValidos);
        if (!_nombreValido)
        {
            NGUITools.SetActive(MarcadorNombre, true);
            NGUITools.SetActive(MarcadorPosicion, false);
            return;
        }
        if (!_dorsalValido)
        {
            NGUITools.SetActive(MarcadorPosicion, true);
            NGUITools.SetActive(MarcadorNombre, false);
            return;
        }

        NGUITools.SetActive(MarcadorNombre, false);
        NGUITools.SetActive(MarcadorPosicion, false);                

    }

    public void OnAtras()
    {
        // Goes back to the character creator screen.
        StateManager.Instance.currentState = "GUICreadorPersonajes";
    }
}
