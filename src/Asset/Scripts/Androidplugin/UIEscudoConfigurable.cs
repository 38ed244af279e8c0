/*
 * Draws a team shield from one of three sources: a remote image loaded into spIcono, an image
 * named by a dictionary key, or a layered shield built from background, shape and border sprites
 * plus adornment sprites described by an InfoEscudoConfigurable. Each Configurar overload records
 * one source, clears the other two and calls Componer. Componer removes the old adornments, shows
 * only the widgets that source uses and fills them. The component also runs in edit mode, so
 * ticking reconfigurar makes the next LateUpdate recompose from whatever fields are currently set.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIEscudoConfigurable : MonoBehaviour {
	public UIAtlas Atlas;
	public UIRemoteTexture spIcono;
	public UISprite capaFondo;
	public UISprite capaForma;
	public UISprite capaBorde;
	public GameObject RootAdornos;
	
	public InfoEscudoConfigurable configActual;
	public ImagenCacheable imgEscudo;
	public string imgDiccionario;
	public bool reconfigurar;
	
	/// <summary>
	/// Counter used only to name adornment objects. ClearAdornos resets it to 3 and each
	/// CrearAdorno takes the next value, so names run adorno-3, adorno-4 and so on.
	/// </summary>
	private int depthAdorno = 3;
	
	public void Configurar( InfoEscudoConfigurable escudo ){
		configActual = escudo;
		imgEscudo = null;
		imgDiccionario = null;
		Componer();
	}
	
	public void Configurar( ImagenCacheable escudo ){
		configActual = null;
		imgEscudo = escudo;
		imgDiccionario = null;
		Componer();
	}
	
	public void Configurar( string diccionario ){
		configActual = null;
		imgEscudo = null;
		imgDiccionario = diccionario;
		Componer();
	}
	
	private void Componer(){
		ClearAdornos();
		
		NGUITools.SetActive( capaForma.gameObject, configActual != null );
		NGUITools.SetActive( capaBorde.gameObject, configActual != null );
		NGUITools.SetActive( capaFondo.gameObject, configActual != null );
		NGUITools.SetActive( RootAdornos, configActual != null );
		NGUITools.SetActive( spIcono.gameObject, imgEscudo != null || !string.IsNullOrEmpty(imgDiccionario) );
		
		// If more than one source is set, as can happen when fields are edited directly, an image
		// wins over a dictionary key, and a dictionary key wins over the layered config.
		if( imgEscudo != null ){
			spIcono.LoadTexture( Config.CDN, imgEscudo );
		} else if( !string.IsNullOrEmpty(imgDiccionario) ){
			spIcono.LoadFromDictionary( imgDiccionario );
		} else if( configActual != null ){
			// Sprite names join the shield type with the chosen variant, so tipo 2 with fondo 5
			// gives "fondo-2-5". A null color falls back to white.
			capaFondo.spriteName = "fondo-" + configActual.tipo.ToString() + "-" + configActual.fondo.ToString();
			capaFondo.color = configActual.colorfondo != null ? configActual.colorfondo.GetColor() : Color.white;
			
			capaForma.spriteName = "forma-" + configActual.tipo.ToString() + "-" + configActual.forma.ToString();
			capaForma.color = configActual.colorforma != null ? configActual.colorforma.GetColor() : Color.white;
			
			// The border only gets its sprite name here, so it keeps whatever color it already
			// had.
			capaBorde.spriteName = "borde-" + configActual.tipo.ToString() + "-" + configActual.borde.ToString();
			
			foreach( InfoEscudoConfigurable.AdornoEscudoConfigurable adorno in configActual.adornos ){
				CrearAdorno( adorno );
			}
		}
	}
	
	public void ConfigurarMiEscudo(){
		// Prefers the team's image. Otherwise it passes jsonescudo to whichever Configurar
		// overload its type selects. If both are null, the current shield stays as it is.
		if( Config.Cuenta.equipoactual.datosbaseequipo.imagenescudo != null ){
			Configurar( Config.Cuenta.equipoactual.datosbaseequipo.imagenescudo );
		} else if( Config.Cuenta.equipoactual.datosbaseequipo.jsonescudo != null ){
			Configurar( Config.Cuenta.equipoactual.datosbaseequipo.jsonescudo );
		}
	}
	
	void LateUpdate(){
		if( reconfigurar ){
			reconfigurar = false;
			Componer();
		}
	}
	
	private void CrearAdorno( InfoEscudoConfigurable.AdornoEscudoConfigurable adorno ){
		if( RootAdornos == null ){
			Debug.Log("No tengo raiz para poner adornos");
			return;
		}
		
		int numAdorno = depthAdorno++;
		
		UISprite sprite = NGUITools.AddWidget<UISprite>( RootAdornos );
		sprite.name = "adorno-" + numAdorno.ToString();
		sprite.atlas = Atlas;
		sprite.spriteName = "adorno-" + adorno.id.ToString();
		sprite.MakePixelPerfect();
		// Depth comes from the adornment data, not the counter, so stacking order follows
		// adorno.z.
		sprite.depth = adorno.z;
		
		// Worked example: with a 200x200 background scale, a 40x40 adornment after
		// MakePixelPerfect, x=0.25 and y=0.1, posX = 50+20-100 = -30 and posY = -20-20+100 = 60. y
		// is negated because the data counts downward while local y grows upward.
		Vector3 escalaFondo = capaFondo.transform.localScale;
		Vector3 escalaAdorno = sprite.transform.localScale;
		
		float posX = adorno.x * escalaFondo.x + escalaAdorno.x / 2f - escalaFondo.x / 2f;
		float posY = -(adorno.y * escalaFondo.y) - escalaAdorno.y / 2f + escalaFondo.y / 2f;
		
		sprite.transform.localPosition = new Vector3( posX, posY, 0f );
	}
	
	private void ClearAdornos(){
		if( RootAdornos != null ){
			// Children are copied out first so that destroying them does not change the
			// transform's child list while it is being enumerated. DestroyImmediate works in edit
			// mode as well as in play mode.
			List<GameObject> hijos = new List<GameObject>();
			foreach( Transform hijo in RootAdornos.gameObject.transform ){
				hijos.Add( hijo.gameObject );
			}
			hijos.ForEach( child => DestroyImmediate(child) );
		}
		depthAdorno = 3;
	}
	
	public void SetAlpha( float alpha ){
		// Assumes spIcono carries a UITexture component.
		spIcono.GetComponent<UITexture>().alpha = alpha;
		capaFondo.alpha = alpha;
		capaForma.alpha = alpha;
		capaBorde.alpha = alpha;
	}
}
