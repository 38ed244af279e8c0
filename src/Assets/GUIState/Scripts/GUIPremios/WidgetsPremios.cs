/*
 * Serializable set of widget references that PremioController fills to show one reward row.
 */
using UnityEngine;

[System.Serializable]
public class WidgetsPremios
{	
	public UILabel			cantidad;
	public UILabel			descripcion;
	public UIRemoteTexture	icono;
	public UISprite 		fondo;
	public UISlider			pbProgreso;
	public UILabel			lbProgreso;
}
