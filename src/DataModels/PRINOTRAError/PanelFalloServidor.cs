/*
 * Shows a server-maintenance message and an exit button label each time the panel is enabled. It
 * picks hard-coded texts by the device's system language, with English as the fallback. Apagar
 * quits the application.
 */
using UnityEngine;
using CarreraExtension;

public class PanelFalloServidor : MonoBehaviour
{
	public UILabel labelError;
	public UILabel labelBoton;
	void OnEnable ()
	{
		mostrarTextos();
	}
	void mostrarTextos()
	{
		labelError.text = obtenerTextoError();
		labelBoton.text = obtenerTextoBoton();
	}
	/// <summary>
	/// Only Spanish, Dutch, Italian, Portuguese and French have their own text; any other
	/// SystemLanguage, including Unknown, gets the English default.
	/// </summary>
	string obtenerTextoError()
	{
		SystemLanguage sl = Application.systemLanguage; 
		string cadena = string.Empty;
		
		switch (sl)
		{				
			   case SystemLanguage.Spanish:
			   {
		    	cadena = "JUEGO CERRADO POR MANTENIMIENTO DEL SERVIDOR";
		       }break;	
				
				case SystemLanguage.Dutch:
            {
		    	cadena = "SPIEL WEGEN WARTUNGSARBEITEN GESCHLOSSEN";
	       	}break;
			   case SystemLanguage.Italian:
			   {               	
		    	cadena = "GIOCO CHIUSO PER MANUTENZIONE DEL SERVER";
		       }break;
				
				case SystemLanguage.Portuguese:
				{
		    	cadena = "JOGO FECHADO PARA MANTEAMENTO DO SERVIÇO";
		       }break;
				
				case SystemLanguage.French:
			   {
		    	cadena= "JEU FERME A CAUSE DE LA MAINTENANCE DU SERVEUR";
			   }break;
				
				default:
				{
					cadena = "GAME CLOSED FOR SERVER MAINTENANCE";
				}break;

		}

		return cadena;
	}
	/// <summary>
	/// Uses the same language cases as obtenerTextoError, so a language added to one switch needs
	/// adding to the other to keep message and button in one language.
	/// </summary>
	string obtenerTextoBoton()
	{
		SystemLanguage sl = Application.systemLanguage; 
		string cadena = string.Empty;
		
		switch (sl)
		{				
			   case SystemLanguage.Spanish:
			   {
		    	cadena = "SALIR";
		       }break;	
				
				case SystemLanguage.Dutch:
            {
		    	cadena = "SCHLIEßEN";
	       	}break;
			   case SystemLanguage.Italian:
			   {               	
		    	cadena = "USCIRE";
		       }break;
				
				case SystemLanguage.Portuguese:
				{
		    	cadena = "SAIR";
		       }break;
				
				case SystemLanguage.French:
			   {
		    	cadena= "SORTIR";
			   }break;

				default:
				{
					cadena = "LEAVE";
				}break;

		}
		
		return cadena;
	}
	/// <summary>
	/// Application.Quit is ignored when running inside the Unity editor.
	/// </summary>
	public void Apagar()
	{
		Application.Quit();
	}
}
