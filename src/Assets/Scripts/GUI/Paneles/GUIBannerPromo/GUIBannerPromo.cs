using UnityEngine;
using System;
using GooglePlayGames.BasicApi;

/// <summary>
/// Fills the banner from the localized message each time it is enabled and, on click, navigates
/// using the configured target string.
/// </summary>
public class GUIBannerPromo: GUIPanelesFront {
	#region Propiedades
	///<summary>Referencia a los widgets compuestos que adminstran el BannerPromocional</summary>
	 public WidgetsBannerPromo widgetsBanner;
		
	///<summary>Icono por defecto para valoraciones</summary>
	public Texture2D IconoPorDefecto;
	#endregion
		
	#region Unity
		
	///<summary>Evento de activación del panel Banner</summary>
	void OnEnable() {
			
		ErrorRedBase mensaje = Config.Localizacion.GetMensaje("banner_promocion_home");
			
		widgetsBanner.lbTitulo.text = mensaje.titulo;
		widgetsBanner.lbMensaje.text = mensaje.mensaje;
		
		//Codigo para version vacía, siempre se manda la imagen remota
		widgetsBanner.TexturaRemotaIcono.LoadTexture(Config.CDN, mensaje.imagen);

		widgetsBanner.cadenaTarget = Config.ConfigActual.config.banner_target;
	}

	///<summary>Eveto de Ir A la Seccion</summary>
	void OnClick() {
			
		if(!string.IsNullOrEmpty(widgetsBanner.cadenaTarget)) {
			//Si hay configurado un Target obtenemos la Apuesta y los parámetros opcionales de Inicialización a partir de ÉL. El marcador - lo utilizamos
			//entre la Apuesta y los parámetros opcionales.
			//EJ: Ejemplo de target: RT-RT3-apuestasFragmentTresRT
			//Esto me devolvería una Apuesta RT junto a los parámetros RT3 y apuestasFragmentTresRT
					
			//Si solo hay que mandar a un state
			if(widgetsBanner.cadenaTarget.Split(new char[0]).Length == 1 && !widgetsBanner.cadenaTarget.Contains("-")) {
				IrA(widgetsBanner.cadenaTarget, string.Empty);
			}
			else {
				string[] arrayTarget = widgetsBanner.cadenaTarget.Split('-');
			
				// Only a target with exactly one '-' navigates, e.g. "A-B" goes to section A with
				// B as subsection; more or fewer pieces are ignored.
				if(arrayTarget.Length == 2) {
					//Mandamos Apuesta y Parámetros Opcionales
					IrA(arrayTarget[0], arrayTarget[1]);
				}
			}
		}
	}
	#endregion
		
	#region Metodos
	/// <summary>
	/// Ir A la Sección
	/// </summary>
	/// <param name="seccion"></param>
	/// <param name="subseccion"></param>
	private void IrA(string seccion, string subseccion) {
		if(!string.IsNullOrEmpty(seccion)) {
			if(seccion == "TiendaCash") {
				ColaMensajes.EncolarMensajeTiendaDinero();
			}
			else if(seccion == "TiendaCoins") {
				ColaMensajes.EncolarMensajeTiendaEscudos();
			}
			else {
				if(!string.IsNullOrEmpty(subseccion)) {
					// Written before the load, and kept even if the section cannot be loaded
					// below.
					PlayerPrefs.SetString("StateManager_InitialState", subseccion);
				}
						
				// Unknown section names are ignored without any message.
				if(Application.CanStreamedLevelBeLoaded(seccion)) {
					StateManager.Instance.LoadLevel(seccion);
				}
			}	
		}
	}

	#endregion
}

///<summary>Objeto de widgets compuestos para el BannerPromocional</summary>
[System.Serializable]
public class WidgetsBannerPromo {
	public UILabel lbMensaje;
	public UILabel lbTitulo;
	public UITexture TexturaIcono;
	public UIRemoteTexture TexturaRemotaIcono;
	public string cadenaTarget;
}
