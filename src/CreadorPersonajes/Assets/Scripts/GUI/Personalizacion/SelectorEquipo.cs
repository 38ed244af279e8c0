/*
 * A single clickable team offer cell. Assigning Oferta fills its name and division label, money
 * and shield amounts, seasons and position texts, crest, country flag and frame sprite. A click
 * hands the cell to GUISeleccionarEquipo.SeleccionarEquipo. Activar, Desactivar and Reset play the
 * cell's NGUI tweens to show its selection state, and Start runs Reset.
 */
using System;
using UnityEngine;

public class SelectorEquipo : MonoBehaviour
{
    public GUISeleccionarEquipo Controlador;
    public UILabel LabelEquipoDivision;
    public GameObject goDinero;
    public UILabel LabelDinero;
    public GameObject goEscudos;
    public UILabel LabelEscudos;
    public UILabel LabelTemporadas;
    public UILabel LabelPosicion;
    public GameObject Brillo;
    public GameObject Flecha;
    public GameObject Escudo;
    public GameObject BanderaPais;
    public UISprite spMarco;

    private Liga.OfertaEquipo _oferta;
    public Liga.OfertaEquipo Oferta
    {
        get { return _oferta; }
        // Setting the property redraws the cell at once; a null offer only logs a warning and
        // leaves the previous texts.
        set { _oferta = value; ActualizarOferta(_oferta); }
    }

    private void ActualizarOferta(Liga.OfertaEquipo oferta)
    {
        if (oferta != null)
        {
            LabelEquipoDivision.text = oferta.datosequipo.datosbaseequipo.nombreequipo + " "
                + oferta.nombredivision;
            // N0 gives group separators and no decimals in the current culture, so 15000 shows as
            // "+15,000" under en-US. The money and shields rows are shown only for amounts above
            // 0.
            LabelDinero.text = "+" + oferta.creditos.ToString("N0");
            NGUITools.SetActive(goDinero, (oferta.creditos > 0));
            LabelEscudos.text = "+" + oferta.escudos.ToString("N0");
            NGUITools.SetActive(goEscudos, (oferta.escudos > 0));
            // LabelPosicion is optional; Unity's object-to-bool test skips it when unassigned or
            // destroyed.
            if (LabelPosicion)
            {
                LabelPosicion.text = string.Format(I18N.GetString("oferta_formato_puestomultioferta"), oferta.puesto.ToString()).ToUpper();
            }
            // The format key depends on two tests. One is whether the offer's team is the
            // account's current team (the "repor" keys) or another team (the "por" keys). The
            // other is whether temporadas is above 1, which picks the plural key. For example,
            // another team for 1 season uses oferta_formato_portemporada. The season count fills
            // the format and the result is uppercased.
            LabelTemporadas.text = string.Format(I18N.GetString(((Config.Cuenta != null) && (oferta.datosequipo.idequipo == Config.Cuenta.equipoactual.idequipo)) ? ((oferta.temporadas > 1) ? "oferta_formato_reportemporadas" : "oferta_formato_reportemporada") : ((oferta.temporadas > 1) ? "oferta_formato_portemporadas" : "oferta_formato_portemporada")), oferta.temporadas.ToString()).ToUpper();

            // The crest prefers an image, then a JSON description, and only logs a warning when
            // neither exists.
            UIEscudoConfigurable escudoConfigurable = Escudo.GetComponentInChildren<UIEscudoConfigurable>();
            if (escudoConfigurable != null)
            {
                if (oferta.datosequipo.datosbaseequipo.imagenescudo != null)
                {
                    escudoConfigurable.Configurar(oferta.datosequipo.datosbaseequipo.imagenescudo);

                }//comprobamos si tiene un json
                else if (oferta.datosequipo.datosbaseequipo.jsonescudo != null)
                {
                    escudoConfigurable.Configurar(oferta.datosequipo.datosbaseequipo.jsonescudo);
                }//si no tiene ninguno... que avise del que se ha colado!  :D :D
                else
                {
                    Debug.LogWarning("SelectorEquipo: No pude encontrar ningún escudo para el equipo " + oferta.datosequipo.datosbaseequipo.nombreequipo);
                }
            }
            if (BanderaPais != null)
            {
                UIRemoteTexture tex = BanderaPais.GetComponentInChildren<UIRemoteTexture>();
                if (tex != null)
                {
                    tex.LoadTexture(Config.CDN, oferta.imagenpais);
                }
            }

            if (spMarco != null)
            {
                // Premium offers get a different cell frame sprite.
                spMarco.spriteName = oferta.isPremium ? "celda-oferta-premium" : "celda-oferta";
            }
        }
        else
        {
            Debug.LogWarning("SelectorEquipo:ActualizarOferta. Oferta es null!");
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
            Controlador.SeleccionarEquipo(this);
        }
    }

    /// <summary>
    /// Two passes over the object's tweens. The first follows activo. The second, with the extra
    /// argument 1, also follows it unless invert_fader flips it. Reset is the only caller that
    /// flips it, so it plays the first pass with false and the second with true.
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
