/*
 * Draws a fractional star rating across the Estrellas sprites, all green or all red depending on
 * positivo.
 */
using UnityEngine;

public class UIEstrellasFinalReto : MonoBehaviour {

    public string NombreEstrellaVerde;
    public string NombreEstrellaRoja;

    public UIFilledSprite [] Estrellas;

    #region INITIALIZATION

    #endregion // INITIALIZATION

    #region DATA_AND_VIEW

    public void Actualizar(float estrellas, bool positivo)
    {
        // After one is subtracted, star i is full when i is below the value and otherwise filled
        // by the remainder. For example, 2.5 becomes 1.5, giving two full stars, a half third star
        // and empty stars after that.
        estrellas--;
        for(int i = 0; i < Estrellas.Length; i++)
        {
            string spr = positivo ? NombreEstrellaVerde : NombreEstrellaRoja;
            Estrellas[i].spriteName = spr;
            if(i < estrellas)
                Estrellas[i].fillAmount = 1.0f;
            else
            {
				var val = Mathf.Clamp(1.0f + (estrellas - i), 0.0f, 1.0f);
                Estrellas[i].fillAmount = val;
            }
        }
    }
    #endregion // DATA_AND_VIEW
}
