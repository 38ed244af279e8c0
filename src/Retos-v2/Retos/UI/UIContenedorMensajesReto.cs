/*
 * Shows a message in a tweened container and hides it again. MostrarMensaje stops any pending hide
 * before showing. _desactivando stops repeated OcultarMensaje calls from stacking deactivations.
 */
using UnityEngine;
using System.Collections;

public class UIContenedorMensajesReto : MonoBehaviour
{
    public GameObject Contenedor;
    public UILabel LabelMensaje;

    public Color ColorPorDefecto;

    bool _desactivando = false;

    public float MostrarMensaje(string msg, bool reset_anim, Color color)
    {
        LabelMensaje.color = color;
        LabelMensaje.text = msg;
        // Cancels a Desactivar started by OcultarMensaje, which would otherwise switch the
        // container off after it has been shown again.
        StopAllCoroutines();
        NGUITools.SetActive(Contenedor, true);
        _desactivando = false;
        return UtilidadesNGUI.PlayAllTweens(Contenedor, true, reset_anim);
    }

    public float MostrarMensaje(string msg, bool reset_anim)
    {
        return MostrarMensaje(msg, reset_anim, ColorPorDefecto);
    }

    public float OcultarMensaje()
    {
        // Returns 0 whatever the hide tweens take.
        if(!_desactivando){
        float t = UtilidadesNGUI.PlayAllTweens(Contenedor, false, false);
            StartCoroutine(Desactivar(Contenedor, t));
        }
        
        return 0;
    }

    IEnumerator Desactivar(GameObject obj, float t)
    {
        _desactivando = true;
        yield return new WaitForSeconds(t);
        NGUITools.SetActive(obj, false);
        _desactivando = false;
    }
}
