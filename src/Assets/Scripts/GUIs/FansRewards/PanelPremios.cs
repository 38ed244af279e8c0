/*
 * Rewards tab: each reload destroys the table's rows and adds one PremioController row per reward
 * in DatosJugador, passing the current fan count for the progress display.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelPremios : MonoBehaviour 
{
	public UIPanel 	pnPanel;
	public 	UILabel	lbTitulo;
	public GameObject 	PrefabPremios;
	public 	UITable		ListaElementos;
	public GUIFans 	Controlador;
	
	static System.Action<GameObject> agt;
	public void Activar(bool on)
	{
		NGUITools.SetActive(pnPanel.gameObject, on);
		if(on)
		{
			RecargarDatos();
		}
	}
	
	public void RecargarDatos()
	{
		lbTitulo.text =  I18N.GetString("fans_premios").ToUpper();
	
		List<GameObject> lista 	= new List<GameObject>();
		// Children are gathered first so that destroying them does not disturb the transform being
		// iterated.
		foreach (Transform traHijo in ListaElementos.gameObject.transform)
		{
			lista.Add(traHijo.gameObject);
		}
		
		lista.ForEach(child => {
			GameObject.DestroyImmediate(child.gameObject);
		});
				
		ListaElementos.repositionNow = true;
		
		int fans = DatosJugador.Jugador.fans.fans.Count;
		
		foreach (PremioFans premio in DatosJugador.Jugador.fans.premios)
		{
			GameObject elemento = NGUITools.AddChild(ListaElementos.gameObject, PrefabPremios);
			
			// The row is named after the number of fans the reward needs.
			elemento.name = premio.sociosnecesarios.ToString();
			
			PremioController pc = elemento.GetComponent<PremioController>();
			pc.Controlador = this;
			pc.Asignar(premio, fans);
		}
		
		ListaElementos.repositionNow = true;
	}
}
