/*
 * Fills the end-of-league or end-of-cup reward popup. Each reward amount shows as "+N" with group
 * separators, and its widget is destroyed when the amount is 0 or there is no prize. The message
 * and title depend on the position and on whether it is a cup, and cup mode also shows the special
 * widgets with the champion or runner-up trophy texture.
 */
using UnityEngine;

public class GUIRecogerRecompensas : MonoBehaviour {

    public UILabel lbTitulo;
    public UILabel lbPosicion;
    public UILabel lbMensajeResultado;
    public UITable tablaElementos;

    public GameObject escudos;
    public UILabel lbEscudos;

    public GameObject fama;
    public UILabel lbFama;

    public GameObject habilidad;
    public UILabel lbPuntosHabilidad;

    public GameObject dinero;
    public UILabel lbDinero;

    public WidgetsRecompensasEspecialCopa elementosCopa;

    public void Asignar(PremioLiga premioGanado, int posicion, bool copa = false)
    {
        if (premioGanado != null)
        {
            lbEscudos.text = "+" + premioGanado.escudos.ToString("N0");
            if (premioGanado.escudos == 0)
                GameObject.DestroyImmediate(escudos);

            lbFama.text = "+" + premioGanado.fama.ToString("N0");
            if (premioGanado.fama == 0)
                GameObject.DestroyImmediate(fama);

            lbPuntosHabilidad.text = "+" + premioGanado.puntoshabilidad.ToString("N0");
            if (premioGanado.puntoshabilidad == 0)
                GameObject.DestroyImmediate(habilidad);

            lbDinero.text = "+" + premioGanado.creditos.ToString("N0");
            if (premioGanado.creditos == 0)
                GameObject.DestroyImmediate(dinero);

            if(!copa)
                lbMensajeResultado.text = string.Format(I18N.GetString(posicion <= 6 ? "ligas_premiobueno" : "ligas_premiomalo"), posicion).ToUpper();
            else
                lbMensajeResultado.text = string.Format(I18N.GetString(posicion == 1 ? "ligas_copa_campeon":"ligas_copa_subcampeon"), posicion).ToUpper();
        }
        else
        {
            GameObject.DestroyImmediate(escudos);
            GameObject.DestroyImmediate(fama);
            GameObject.DestroyImmediate(habilidad);
            GameObject.DestroyImmediate(dinero);

            lbMensajeResultado.text = string.Format(I18N.GetString("ligas_premiomalo"), posicion).ToUpper();
        }
        lbTitulo.text = I18N.GetString(copa ? "ligas_fincopa" : "ligas_finliga").ToUpper();
        // Cups show no position number.
        lbPosicion.text = copa ? string.Empty : posicion.ToString();

        NGUITools.SetActive(elementosCopa.goEspecialesCopa, copa);
        if (copa)
        {
            elementosCopa.trofeo.material.mainTexture = posicion == 1 ? elementosCopa.texturaCampeon : elementosCopa.texturaSubcampeon;
        }
    }

    public void Ocultar()
    {
        // Hides only the cup-specific widgets; the reward widgets are left as they are.
        NGUITools.SetActive(elementosCopa.goEspecialesCopa, false);
    }
}
