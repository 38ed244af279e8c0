/*
 * Drives one fan row: Asignar stores the Fan, and Instanciate builds the row once from one of two
 * prefabs. Setting WidgetFan.Master to this object routes WidgetFan's handlers to the On methods
 * here, which hand favourite, visit, challenge and delete actions to PanelMisFans.
 */
using UnityEngine;

public class FanController : MonoBehaviour 
{
	public PanelMisFans 	Controlador;
	public Fan				_miFan; 	
	public GameObject 		PrefabCompleto;
	public GameObject		PrefabNulo;
	
	bool 					instanciado;
	WidgetFan 				widgets;
	
	
	public void Asignar (Fan fan)
	{
		_miFan = fan;
	}

	public void Instanciate()
	{
		// The flag makes repeat calls do nothing, so the child prefab is added at most once.
		if(instanciado)
		{
			return;
		}
		instanciado = true;
		
		// A fan with no name gets PrefabNulo with only Master wired, and its WidgetFan fields are
		// not filled here.
		if(_miFan.nombre != null)
		{
			GameObject go = NGUITools.AddChild(gameObject, PrefabCompleto);
			widgets = go.GetComponent<WidgetFan>();
			
			if(widgets != null)
			{
				widgets.Master = gameObject;
				
				widgets.nombre.text = _miFan.nombre.ToUpper();
				widgets.nivel.text = (I18N.GetStringCap("nivel")+_miFan.nivel.ToString()).ToUpper();
				
				// The image crest wins over the JSON one; with neither set, the crest is left as
				// it is.
				if(_miFan.datosbaseequipo.imagenescudo != null)
				{
					widgets.escudo.Configurar(_miFan.datosbaseequipo.imagenescudo);
				}
				else if(_miFan.datosbaseequipo.jsonescudo != null)
				{
					widgets.escudo.Configurar(_miFan.datosbaseequipo.jsonescudo);
				}
					
				NGUITools.SetActive(widgets.btnInvitar, false);
				
				PonerImagenFavorito();
			}
		}
		else
		{
			GameObject go = NGUITools.AddChild(gameObject, PrefabNulo);
			widgets = go.GetComponent<WidgetFan>();
			
			if(widgets != null)
			{
				widgets.Master = gameObject;
			}
		}
	}

	public void PonerImagenFavorito()
	{
		widgets.estrella.spriteName = (_miFan.fav == 1) ? "star_on" : "star_off";
	}
	
	
	void OnFavorito()
	{
		// Toggles between 1 and 0 and saves it to the server with no callback. It then redraws the
		// star and has the panel re-sort so favourites move up.
		_miFan.fav = (_miFan.fav == 1) ? 0 : 1;
		
		StartCoroutine( UtilidadesRedFans.MarcarFavorito(_miFan.idusuario, _miFan.fav, null));
		
		PonerImagenFavorito();
		
		Controlador.ReordenarLista();
	}
	
	void OnVisitar()
	{
		Controlador.VisitarFan(_miFan);
	}
	
	void OnRetar()
	{
		Controlador.RetarFan(_miFan);
	}
	
	void OnBorrar()
	{
		ColaMensajes.EncolarMensajeBasicoServerConfirmacion( Config.Localizacion.GetMensaje("fans_confirmacionborrado"), OnRealmenteBorrar );
	}
	
	void OnRealmenteBorrar(bool aceptar)
	{
		if(aceptar)
		{
			Controlador.BorrarFan(_miFan);
		}
	}
}
