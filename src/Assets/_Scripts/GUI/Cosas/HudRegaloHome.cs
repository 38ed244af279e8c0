/*
 * On click, opens its gift package and then reports the gift to GUIPrincipal.
 */
using UnityEngine;

public class HudRegaloHome : MonoBehaviour
{

    public PaqueteRegalo Paquete;
    public GUIPrincipal Master;
    public Regalo regalo;

    public void OnClick()
    {
        Paquete.PlayAnimacionAbrir(Master.OnAbrirRegalo, regalo);
    }
}
