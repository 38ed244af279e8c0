/*
 * Fills a reward row with the description, the required count, an icon from Config.CDN, and either
 * a delivered look or a progress bar.
 */
using UnityEngine;

public class PremioController : MonoBehaviour 
{
	public WidgetsPremios	widgets;
	public PanelPremios 	Controlador;
	
	public void Asignar (PremioFans premio, int numFans)
	{
		widgets.descripcion.text= premio.descripcion;
		widgets.cantidad.text 	= premio.sociosnecesarios.ToString();
		
		widgets.fondo.spriteName = (premio.entregado > 0) 	? "bg-celda-sin-leer" : "bg-celda-ya-leido";
		
		widgets.icono.LoadTexture(Config.CDN, premio.imagen);
		
		if(premio.entregado > 0)
		{
			NGUITools.SetActive(widgets.pbProgreso.gameObject, false);
		}
		else
		{	
			NGUITools.SetActive(widgets.pbProgreso.gameObject, true);
			
			// Fraction of the required fans reached; for example, 15 fans toward 20 gives 0.75 and
			// the label "75%".
			float prog = numFans / (float)premio.sociosnecesarios;
			
			widgets.pbProgreso.sliderValue = prog;
		
			widgets.lbProgreso.text = Mathf.RoundToInt(prog*100) + "%";
		}
	}
}
