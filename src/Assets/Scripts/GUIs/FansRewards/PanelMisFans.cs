/*
 * Tab that lists the player's fans in a paged MultiPageController, with one FanController per
 * element, sorted by FanComparer. FanController calls back here to challenge, visit, re-sort or
 * delete. Deletes go to DatosJugador and make GUIFans wait for the request and reload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PanelMisFans : MonoBehaviour 
{
	public UIPanel 			pnPanel;
	public	UILabel			lbTitulo;
	public	GameObject		PrefabFans;
	public GUIFans 			Controlador;	
	public MultiPageController mpControlPaginado;
	
	Fan						fanRetado;
	
		
	public void Activar(bool on)
	{
		NGUITools.SetActive(pnPanel.gameObject, on);
		if(on)
		{
			RecargarDatos();
		}
	}
	
	public void RetarFan(Fan fan)
	{
		// Kept in a field because the confirmation callback only receives a bool.
		fanRetado = fan;
		
		if(fan.lowlevel == 1)
		{
			ErrorRedBase error = Config.Localizacion.GetMensaje("fans_retarlowlevel");
			ColaMensajes.EncolarMensajeBasicoServerConfirmacion(error, RetoAceptado);
		}
		else
		{
			RetoAceptado(true);
		}
	}
	
	void RetoAceptado(bool aceptado)
	{
		if(!aceptado)
		{
			return;
		}
		
		// A null rival leaves the screen as it is. Otherwise the Retos data is reset, the rival is
		// stored, and the Retos level is loaded with GUISeleccionarRival saved under
		// StateManager_InitialState.
		Retos.Rival rival = fanRetado.GenerarRival();

		if( rival != null )
		{
			Retos.LimpiarDatos();
			Retos.RivalSeleccionado	=	rival;
			PlayerPrefs.SetString("StateManager_InitialState", "GUISeleccionarRival");
			
			StateManager.Instance.LoadLevel("Retos");
		}
	}
	public void VisitarFan(Fan fan)
	{
		// The fan id crosses the level load through PlayerPrefs under idusuario_fan_visitar.
		PlayerPrefs.SetInt("idusuario_fan_visitar", fan.idusuario);
		StateManager.Instance.LoadLevel("HomeVisita");
	}
	
	public void ReordenarLista()
	{		
		RecargarDatos();
	}
	
	
	public void RecargarDatos()
	{
		lbTitulo.text = I18N.GetString("tus fans").ToUpper();
	
		// Walking a copy lets DeleteElement run without changing the collection being iterated.
		List<MultiPageElement> fans = new List<MultiPageElement>( mpControlPaginado.Elements.ToArray() );
		
		// Si su ændice coincide con la lista de control, actualizamos y salimos
		if(fans.Count == DatosJugador.Jugador.fans.fans.Count)
		{
			mpControlPaginado.SortBy(new FanComparer());
			return;
		}
		
		// Cuitar los anteriores
		fans.ForEach(obj => 
		{
			mpControlPaginado.DeleteElement(obj);
		});
		
		// Crear los actuales
		foreach (Fan fan in DatosJugador.Jugador.fans.fans)
		{
			MultiPageElement elem = mpControlPaginado.AddElement();
			
			elem.name = fan.nombre;
			
			FanController fc = elem.GetComponent<FanController>();
			
			fc.Controlador = this;
			
			fc.Asignar(fan);
		}
		
		// Ordenar la lista
		mpControlPaginado.SortBy(new FanComparer());
		
		// Resetear a la página 0
		mpControlPaginado.CurrentPage = 0;		
	}
	
	
	public void BorrarFan(Fan fan)
	{
		if(fan != null)
		{
			DatosJugador.BorrarFan(fan);
			
			Controlador.OnActualizandoDatos();
		}
	}
	
	
	public class FanComparer : IComparer<MultiPageElement>
	{
		public int Compare( MultiPageElement a, MultiPageElement b )
		{
			FanController faA = a.GetComponent<FanController>();
			FanController faB = b.GetComponent<FanController>();
			
			// Se colocan los no instanciados (invitaciones) al final
			Fan fanA = faA._miFan;
			Fan fanB = faB._miFan;
			
			// Valid fans come before the rest, then fav 1 before 0, then ascending names among
			// valid fans; two non-valid fans compare equal. For example, valid "BEA" fav 1, valid
			// "ANA" fav 0 and a non-valid fav 1 sort as BEA, ANA, non-valid.
			if(fanA.IsValido != fanB.IsValido)
			{
				return fanB.IsValido.CompareTo(fanA.IsValido);
			}
			
			if(fanA.fav != fanB.fav)
			{
				return fanB.fav.CompareTo(fanA.fav);
			}
			
			if(fanA.IsValido && fanB.IsValido)
				return fanA.nombre.CompareTo(fanB.nombre);
			else
				return string.Empty.CompareTo(string.Empty);  // en plan plasta: todas vacias son iguales
		}
	}
}
