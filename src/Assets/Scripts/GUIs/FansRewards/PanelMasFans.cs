/*
 * Tab for gaining fans: it shows the player's fan code, sends an invite email through the Android
 * plugin's EnviarEmail with the stored body and subject, and adds a fan by a typed code.
 */
using UnityEngine;

public class PanelMasFans : MonoBehaviour 
{
	public UIPanel 	pnPanel;
	public	UILabel	lbTitulo;
	public	UILabel	lbTuCodigo;
	public	UIInput tbAgregable;
	public GUIFans 	Controlador;
	
	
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
		lbTitulo.text = I18N.GetString("conseguir mas fans").ToUpper();
		
		lbTuCodigo.text = DatosJugador.Jugador.fans.codigofan;
	}
	
	public void OnEnviar()
	{
		string mensaje 	= DatosJugador.Jugador.fans.cuerpomail;		
		string asunto 	= DatosJugador.Jugador.fans.asuntomail;
		
		AndroidJavaObject android = AndroidPluginEntry.Instance;
		android.Call("EnviarEmail", mensaje, asunto);
	}
	
	public void OnAgregar()
	{
		// Empty input is ignored; otherwise GUIFans is told to wait for the request and the box is
		// cleared.
		if(!string.IsNullOrEmpty(tbAgregable.text))
		{
			DatosJugador.AgregarFan(tbAgregable.text);
			
			Controlador.OnActualizandoDatos();
			
			tbAgregable.text = string.Empty;
		}
	}	
}
