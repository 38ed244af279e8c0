/*
 * Uses the same clip-and-notify flow as the single-item effect, but loads several icons at once.
 * LoadTextures hands one image to each DiamanteEfectoPackObtenido slot and disables slots without
 * an image. It also counts completions, so the texture receiver hears once, after the last icon is
 * set. Each slot owns its own cached image and request id. ReleaseRemote, which also runs on
 * destroy during play, releases and cancels them slot by slot.
 */
using UnityEngine;
using System.Collections;
using System;

public class EfectoPackObtenido : MonoBehaviour {
	public Animation 		animador;
	
	private string			anim;
	
	public GameObject 		receptorEventosFinAnimacion;
	public string 			llamarAlTerminarAnimacion;

	public AudioClip 		AudioFX;

	public GameObject 		receptorEventosTextura;
	public string 			llamarAlTerminarTextura;
	
	public DiamanteEfectoPackObtenido[] elementos;
	int countToLoad;

	public void PlayEntrada() {
		anim = "entrada";
		if (AudioFX != null)
			NGUITools.PlaySound(AudioFX);
		Play(true);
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
		
		StopCoroutine("ControlEfecto");
		
		// Damos feedback cuando se acaba la animación de entrada
		if (call && !string.IsNullOrEmpty(llamarAlTerminarAnimacion) && receptorEventosFinAnimacion != null) {
			StartCoroutine("ControlEfecto");
		}
	}
	
	IEnumerator ControlEfecto() {
		float secs = animador[anim].length / animador[anim].speed;
		
		yield return new WaitForSeconds(secs);
		
		receptorEventosFinAnimacion.SendMessage(llamarAlTerminarAnimacion, this, SendMessageOptions.DontRequireReceiver);
	}

	public void LoadTextures(string cdn, ImagenCacheable[] textura) {
		if (this == null || elementos == null) {
			return;
		}
		// Only slots that get an image count: with 4 slots and 3 images, countToLoad is 3 and the
		// fourth slot is disabled.
		countToLoad = Math.Min(elementos.Length, textura.Length);
		int i = 0;
		foreach (var elemento in elementos) {
			// Saltar si no hay mas elementos
			if (textura.Length > i) {
				elemento.LoadTexture(cdn, textura[i], OnLoad);
			} else {
				elemento.Disable();
			}
			i++;
		}
	}

	void OnLoad() {
		countToLoad--;
		// Fires only on the exact step to zero, so the receiver is notified once per LoadTextures
		// call.
		if (countToLoad == 0 && receptorEventosTextura != null && !string.IsNullOrEmpty(llamarAlTerminarTextura)) {
			receptorEventosTextura.SendMessage(llamarAlTerminarTextura, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDestroy() {
		// prevenir Unregisteer cuando se aborta EDITOR play
		if (!Application.isPlaying) {
			return;
		}
		
		ReleaseRemote();
	}

	public void ReleaseRemote() {
		if (elementos == null) {
			return;
		}
		foreach (var elemento in elementos) {
			elemento.ReleaseRemote();
		}
	}
}

/// <summary>
/// One slot of the pack effect, serialized so its root and icon can be set in the Inspector. It
/// always requests images with the cache on, so ReleaseRemote hands images back to ImageManager
/// rather than destroying them.
/// </summary>
[System.Serializable]
public class DiamanteEfectoPackObtenido {

	public GameObject 		raiz;
	public MeshRenderer		Icono;

	[HideInInspector]
	public ImagenCacheable 	_remoteTexture;

	TexturaCargada 			callback;

	public delegate void TexturaCargada();

	/// <summary>
	/// A value of -1 means no request is held; ReleaseRemote cancels any id above it and resets it.
	/// </summary>
	public int 				_currentRequestId = -1;

	public void LoadTexture(string cdn, ImagenCacheable textura, TexturaCargada cb) {
		if (this == null) {
			return;
		}
		
		if (textura == null || string.IsNullOrEmpty(textura.ruta)) {
			Debug.LogWarning("EfectoObjetoObtenido:LoadTexture: null texture");
			return;
		}
		
		ReleaseRemote();
		_remoteTexture = textura;
		callback	   = cb;
		_currentRequestId = ImageManager.Instance.RequestImage(cdn, textura.ruta, textura.version, true, false, setImage);
	}
	
	void setImage(ImageManager.RequestStatus status, Texture2D texture) {
		// Si la imagen ha sido descargado/obtenida:
		if (status == ImageManager.RequestStatus.DONE || 
		    status == ImageManager.RequestStatus.DONE_CACHED) {
			if (this != null && Icono != null) {
				// Seteamos la textura acorde
				Icono.material = new Material(Icono.material);
				Icono.material.mainTexture = texture;
				
				// The callback runs only on DONE or DONE_CACHED with Icono present, so other
				// statuses never count toward the pack's total.
				if (callback != null)
					callback();
			}
		}
	}

	public void ReleaseRemote() {
		// recordar / liberar
		if (_remoteTexture != null) {
			ImageManager.Instance.ReleaseImage(_remoteTexture.ruta, _remoteTexture.version);
			_remoteTexture = null;
		}
		if (_currentRequestId > -1) {
			ImageManager.Instance.CancelRequest(_currentRequestId);
			_currentRequestId = -1;
		}
	}

	public void Disable() {
		NGUITools.SetActive(raiz, false);
	}
}
