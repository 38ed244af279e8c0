/*
 * Plays a reward effect's entrada, bucle and salida clips on one Animation and, for entrada and
 * salida, notifies a receiver by SendMessage once the clip's playing time has passed. LoadTexture
 * separately asks ImageManager for a remote icon image. setImage applies it to a copied material
 * on Icono and notifies a second receiver. The cached image or the owned texture is released when
 * a new one loads or the object is destroyed, and a pending request is cancelled on destroy.
 */
using UnityEngine;
using System.Collections;
using Object=UnityEngine.Object;

public class EfectoObjetoObtenido : MonoBehaviour {
	public GameObject 		raizEfectosParticulas;
	public Animation 		animador;
	public AudioClip 		SonidoGet;
	
	private string			anim;
	
	public GameObject 		receptorEventosFinAnimacion;
	public string 			llamarAlTerminarAnimacion;

	public GameObject 		receptorEventosTextura;
	public string 			llamarAlTerminarTextura;

	public MeshRenderer		Icono;
	
	ImagenCacheable _remoteTexture;
	public bool UseCache = true;
	/// <summary>
	/// A value of -1 means no request id is held; OnDestroy only cancels ids above it.
	/// </summary>
	private int _currentRequestId = -1;
	
	public void PlayEntrada() {
		anim = "entrada";
		Play(true);
		
		if (SonidoGet != null) 
			NGUITools.PlaySound(SonidoGet);

		if(raizEfectosParticulas != null){
			NGUITools.SetActive(raizEfectosParticulas, true);
		}
	}
	
	public void PlayBucle() {
		anim = "bucle";
		Play(false);
	}

	public void PlaySalida() {
		anim = "salida";
		Play(true);
	}
	
	void Play(bool call = true) {
		animador.Play(anim);
		
		// Stopping by name only works because ControlEfecto is also started by name. This keeps at
		// most one end-of-clip notification pending, so switching clips drops the old one.
		StopCoroutine("ControlEfecto");
		
		// Damos feedback cuando se acaba la animación de entrada
		if (call && !string.IsNullOrEmpty(llamarAlTerminarAnimacion) && receptorEventosFinAnimacion != null) {
			StartCoroutine("ControlEfecto");
		}
	}
	
	IEnumerator ControlEfecto() {
		// Real playing time is clip length divided by speed: a 1.5 s clip at speed 0.5 waits 3 s.
		float secs = animador[anim].length / animador[anim].speed;
		
		yield return new WaitForSeconds(secs);

		receptorEventosFinAnimacion.SendMessage(llamarAlTerminarAnimacion, this, SendMessageOptions.DontRequireReceiver);
	}

	public void LoadTexture(string cdn, ImagenCacheable textura) {
		if (this == null) {
			return;
		}

		if (textura == null || string.IsNullOrEmpty(textura.ruta)) {
			Debug.LogWarning("EfectoObjetoObtenido:LoadTexture: null texture");
			return;
		}

		ReleaseRemote();
		_remoteTexture = textura;
		_currentRequestId = ImageManager.Instance.RequestImage(cdn, textura.ruta, textura.version, UseCache, false, setImage);
	}
	
	void setImage(ImageManager.RequestStatus status, Texture2D texture) {
		// Si la imagen ha sido descargado/obtenida:
		if (status == ImageManager.RequestStatus.DONE || 
		    status == ImageManager.RequestStatus.DONE_CACHED) {
			if (this != null && Icono != null) {
				// Seteamos la textura acorde
				Icono.material = new Material(Icono.material);
				Icono.material.mainTexture = texture;
				if (gameObject.activeInHierarchy) {
					StartCoroutine(Refresh(Icono));
				}
				
				if (receptorEventosTextura != null && !string.IsNullOrEmpty(llamarAlTerminarTextura)) {
					receptorEventosTextura.SendMessage(llamarAlTerminarTextura, this, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	void OnDestroy() {
		// prevenir Unregisteer cuando se aborta EDITOR play
		if (!Application.isPlaying) {
			return;
		}
		
		ReleaseRemote();
		
		if (_currentRequestId > -1) {
			ImageManager.Instance.CancelRequest(_currentRequestId);
			_currentRequestId = -1;
		}
	}
	
	public void ReleaseRemote() {
		// recordar / liberar
		if (_remoteTexture != null) {
			if (UseCache) {
				ImageManager.Instance.ReleaseImage(_remoteTexture.ruta, _remoteTexture.version);
			} else {
				Destroy(Icono.material.mainTexture);
			}
			_remoteTexture = null;
		}
	}

	IEnumerator Refresh(MeshRenderer Icono) {
		yield return new WaitForEndOfFrame();
		Icono.enabled = true;
	}

}
