/*
 * Loads one chosen system icon from the CDN into the attached UIRemoteTexture. It retries each
 * frame until the image configuration is available, then requests the texture once.
 */
using UnityEngine;

[RequireComponent( typeof(UIRemoteTexture) )]
public class UIRemoteSystemIcon : MonoBehaviour {
	public SystemRemoteIcons icono;
	
	private UIRemoteTexture remoteTextura;
	private UITexture uiTextura;
	private bool cargaSolicitada;
	
	void Start () {
		remoteTextura = this.gameObject.GetComponent<UIRemoteTexture>();
		if( remoteTextura == null ){
			// Without the remote texture component, the whole game object is removed.
			Destroy(this.gameObject); // SUICIDIO !!
			return; 
		}
	}
	
	void Update () {
		if( !cargaSolicitada ){
			if( remoteTextura!=null && Config.Imagenes!=null ){
				if( icono == SystemRemoteIcons.Escudo ){
					remoteTextura.LoadTexture( Config.CDN, Config.Imagenes.iconoescudo );
				}
				if( icono == SystemRemoteIcons.FondoPuntos ){
					remoteTextura.LoadTexture( Config.CDN, Config.DiccionarioImagenes["fondoestadiopuntos"] );
				}
				if( icono == SystemRemoteIcons.IconoIrAEscudos ){
					remoteTextura.LoadTexture( Config.CDN, Config.Imagenes.iconoiraescudo );
				}
				if( icono == SystemRemoteIcons.IconoEscudoColor ){
					remoteTextura.LoadTexture( Config.CDN, Config.DiccionarioImagenes["iconoescudocolor"] );
				}
				// The flag is set even when icono matches none of the cases, so each component
				// issues at most one load.
				cargaSolicitada = true;
			}
		}
	}
}
