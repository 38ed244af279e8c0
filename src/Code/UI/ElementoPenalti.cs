/*
 * One penalty marker: Reset shows the idle sprite and hides the result and flash sprites. Ganar
 * and Perder run RutinaFlash with the won or lost pair, which shows the flash and the result
 * sprite and plays their tweens. Once the flash tweens have run, the flash and the idle sprite are
 * hidden, leaving only the result.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ElementoPenalti : MonoBehaviour
{
    
    public UISprite Desactivado;
    public UISprite Ganado;
    public UISprite Perdido;

    public UISprite FlashGanado;
    public UISprite FlashPerdido;

    // animacion de reset
    public void Reset()
    {
        NGUITools.SetActive(Desactivado.gameObject, true);

        // Flash tweens are reset before the flashes are hidden, so the next Ganar or Perder plays
        // them from the start.
        UtilidadesNGUI.ResetAllTweens(FlashGanado.gameObject);
        UtilidadesNGUI.ResetAllTweens(FlashPerdido.gameObject);
        
        NGUITools.SetActive(Ganado.gameObject, false);
        NGUITools.SetActive(Perdido.gameObject, false);
        NGUITools.SetActive(FlashGanado.gameObject, false);
        NGUITools.SetActive(FlashPerdido.gameObject, false);
        NGUITools.SetActive(Ganado.gameObject, false);
    }

    public void Ganar()
    {
        StartCoroutine(RutinaFlash(FlashGanado.gameObject, Ganado.gameObject));
    }

    public void Perder()
    {
        StartCoroutine(RutinaFlash(FlashPerdido.gameObject, Perdido.gameObject));
    }

    /// <summary>
    /// The wait uses the seconds returned when the flash tweens are played; the result sprite stays
    /// visible afterwards.
    /// </summary>
    private IEnumerator RutinaFlash(GameObject flash, GameObject final)
    {
        NGUITools.SetActive(flash, true);
        NGUITools.SetActive(final, true);

        UtilidadesNGUI.PlayAllTweens(final, true, true);

        float secs = UtilidadesNGUI.PlayAllTweens(flash, true, true);

        yield return new WaitForSeconds(secs);
        NGUITools.SetActive(flash, false);
        NGUITools.SetActive(Desactivado.gameObject, false);
    }
}
