/*
 * A single clickable league cell. Setting MiLiga shows the uppercased league name and loads the
 * league image from the CDN. A click reports to GUISeleccionarLiga and then plays the cell's own
 * active tweens.
 */
using System;
using UnityEngine;

public class SelectorLiga : MonoBehaviour
{

    public UILabel NombreLiga;
    public UIRemoteTexture ImagenPais;
    public GUISeleccionarLiga Controlador;
    private Liga.LigaInicial _ligaInicial;
    public Liga.LigaInicial MiLiga
    {
        set
        {
            _ligaInicial = value;
            Actualizar(_ligaInicial);
        }
        get
        {
            return _ligaInicial;
        }
    }

    private void Actualizar(Liga.LigaInicial liga)
    {
        // A null league leaves the cell's label and image unchanged.
        if (liga != null)
        {
            NombreLiga.text = liga.nombre.ToUpper();
            ImagenPais.LoadTexture(Config.CDN, liga.imagen);
        }
    }

    private void Start()
    {
        Reset();
    }

    private void OnClick()
    {
        if (Controlador != null)
        {
            Controlador.SeleccionarLiga(this);
        }
        // Runs after the controller has deactivated the other selectors, and also runs when no
        // controller is set.
        Activar();
    }

    /// <summary>
    /// Same two tween passes as SelectorEquipo: the first follows activo, and the second is
    /// inverted only by Reset.
    /// </summary>
    private void SetActivo(bool activo, bool invert_fader, bool reset)
    {
        UtilidadesNGUI.PlayAllTweens(gameObject, activo, reset);
        UtilidadesNGUI.PlayAllTweens(gameObject, invert_fader ? !activo : activo, reset, 1);
    }
    public void Activar()
    {
        SetActivo(true, false, false);
    }

    public void Desactivar()
    {
        SetActivo(false, false, false);
    }

    public void Reset()
    {
        SetActivo(false, true, false);
    }
}
