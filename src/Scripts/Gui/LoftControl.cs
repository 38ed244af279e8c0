/*
 * Holds the house's scene references and camera pan limits, and places gifts along X by clamping
 * the position and moving it out of zones where gifts are not allowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoftControl : MonoBehaviour
{
    public AnclasCasa Anclas;
    public List<GameObject> Fotos;
    public List<Vector2> zonasNoRegalo;

    public GameObject PanelTele;
    
    public float limitePanCamaraIzda;
    public float limitePanCamaraDrcha;

    public float limiteRegalosIzda;
    public float limiteRegalosDrcha;
    
    /// <summary>
    /// First clamps x to the gift limits. If x then lies strictly inside a zone (x is the start, y
    /// the end), it moves to the nearer edge. With zone (2,6), 5 goes to 6, 3 goes to 2, and the
    /// tie 4 goes to 2. Only the first matching zone is applied, and the moved value is not clamped
    /// again.
    /// </summary>
    public float GetLugarAdecuadoRegalo(float xSugerido)
    {
        if (xSugerido < limiteRegalosIzda)
        {
            return limiteRegalosIzda;
        }
        if (xSugerido > limiteRegalosDrcha)
        {
            return limiteRegalosDrcha;
        }

        foreach(Vector2 zona in zonasNoRegalo)
        {
            if(xSugerido > zona.x && xSugerido < zona.y)
            {
                float distanciaPorIzda = xSugerido - zona.x;
                float distanciaPorDrcha = zona.y - xSugerido;
                return (distanciaPorIzda > distanciaPorDrcha) ? zona.y : zona.x;
            }
        }
        return xSugerido;
    }
}

[Serializable]
public class AnclasCasa
{
    public Transform AnclaInventario;
    public Transform AnclaFans;
    public Transform AnclaFotos;
    public Transform AnclaTelevision;
    public Transform AnclaLogros;
}
