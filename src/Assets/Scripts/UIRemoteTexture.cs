using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Shows an image fetched through ImageManager on the UITexture, tracking one request id and one
/// loaded image at a time.
/// </summary>
[RequireComponent(typeof(UITexture))]
public class UIRemoteTexture : MonoBehaviour {
	//CONSTANTES
	public GameObject receptorEventos; //objeto que recibira un evento al cargar la textura
	public String llamarAlTerminar; //N metodo que se llamara al recibir la textura
	public bool Compressed;
	public bool KeepAspectRatio; //Si esto es true, al recibir la textura ajustamos nuestra escala para mantener la proporcion de la imagen

	//VARIABLES
	public bool UseCache = true;
	private ImagenCacheable _remoteTexture;
	public string DictionaryEntry; //Tiene valor si queremos cargar la imagen a traves del diccionario en la Config, en lugar de un string concreto

    private int _currentRequestId = -1;
    private Vector3 originalScale = Vector3.zero;

    /// <summary>
    /// These loads use version 1 and record neither the request id nor _remoteTexture.
    /// </summary>
    public void LoadTextureSinVersion(string cdn, string texture) {
        ImageManager.Instance.RequestImage(cdn, texture, 1, UseCache, Compressed, setImage);
    }

    public void LoadTextureSinVersionSinCache(string cdn, string texture) {
        ImageManager.Instance.RequestImage(cdn, texture, 1, false, Compressed, true, setImage);
    }

    public UITexture Texture {
		get {
			return GetComponent<UITexture>();
		}
	}

	/// <summary>
	/// Waits frame by frame until Config is loaded before looking up the entry. A missing entry
	/// only logs a warning.
	/// </summary>
	private IEnumerator CargarTexturaDict() {
		while(Config.ConfigActual==null){
			yield return new WaitForEndOfFrame();
		}

        ImagenCacheable img = null;
        if (Config.DiccionarioImagenes.TryGetValue(DictionaryEntry, out img))
            LoadTexture(Config.CDN, img);
        else
            Debug.LogWarning("UIRemoteTexture:CargarTexturaDict: No existe entrada " + DictionaryEntry);
    }

    public void LoadFromDictionary(string entry) {
        DictionaryEntry = entry;
        StartCoroutine(CargarTexturaDict());
    }

	/// <summary>
	/// Dictionary loading starts here only if DictionaryEntry was set in the inspector or before
	/// Start.
	/// </summary>
	private void Start() {
        if (!string.IsNullOrEmpty(DictionaryEntry)) {
            StartCoroutine(CargarTexturaDict());
        }
	}

	/// <summary>
	/// With the cache, the image is handed back to ImageManager by path and version. Without it,
	/// the texture belongs to this component and is destroyed here.
	/// </summary>
	public void ReleaseRemote() {
		if (_remoteTexture != null) {
			if (UseCache){
				ImageManager.Instance.ReleaseImage(_remoteTexture.ruta, _remoteTexture.version);
			}
			else{
				UITexture uiTexture = GetComponent<UITexture>();
				Destroy(uiTexture.mainTexture);
			}
			_remoteTexture = null;
		}
	}
	
	/// <summary>
	/// this != null uses Unity's destroyed-object check, so a destroyed component does nothing. The
	/// old image is released and any pending request cancelled before the new request, keeping a
	/// single request id.
	/// </summary>
	public void LoadTexture(string cdn, ImagenCacheable textura) {
		if (this != null) {
			if (textura != null && !string.IsNullOrEmpty(textura.ruta)) {
				UITexture texture = GetComponent<UITexture>();
				texture.enabled=false;
				ReleaseRemote();
				if (_currentRequestId > -1) {
					ImageManager.Instance.CancelRequest(_currentRequestId);
					_currentRequestId = -1;
				}
				_remoteTexture = textura;
                _currentRequestId = ImageManager.Instance.RequestImage(cdn, textura.ruta, textura.version, UseCache, Compressed, setImage);
			} else {
				Debug.LogWarning("UIRemoteTexture:LoadTexture: null texture");
			}
		}
	}

	/// <summary>
	/// Only DONE and DONE_CACHED apply the image; other statuses leave the texture hidden. The
	/// reply can arrive after this component is destroyed, hence the this check. The receiver is
	/// passed this component.
	/// </summary>
	private void setImage(ImageManager.RequestStatus status, Texture2D texture) {
		if (status == ImageManager.RequestStatus.DONE || status == ImageManager.RequestStatus.DONE_CACHED) {
			if (this != null) {
                UITexture uiTexture = GetComponent<UITexture>();
				if (uiTexture!=null) {
					uiTexture.mainTexture = texture;
                    uiTexture.MarkAsChanged();
					uiTexture.enabled = true;

					if (KeepAspectRatio){
						ResizeForAspectRatio(texture);
					}

					if (receptorEventos!=null && !String.IsNullOrEmpty(llamarAlTerminar)) {
						receptorEventos.SendMessage (llamarAlTerminar,this,SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}

	/// <summary>
	/// Fits the image inside the first scale seen, keeping its proportions. For example, a 200x200
	/// scale with a 400x200 image gives ar 2; y2 is 400, which is not below 200, so the scale
	/// becomes 200x100.
	/// </summary>
	private void ResizeForAspectRatio(Texture2D texture){
		if (texture!=null){
			// Captured once so that repeated loads start from the first scale, not an already
			// adjusted one.
			if (originalScale==Vector3.zero){
				originalScale = transform.localScale;
			}

			float ar = (float)texture.width/texture.height;

			float x = originalScale.x;
			float y = originalScale.y;

			float y2 = y*ar;
			float x2 = x/ar;
			
			if (y2<x){
				transform.localScale = new Vector3(y2,y,transform.localScale.z);
			} else {
				transform.localScale = new Vector3(x,x2,transform.localScale.z);
			}
		}
	}

	/// <summary>
	/// Skipped outside play mode, so editor teardown does not reach ImageManager.
	/// </summary>
	private void OnDestroy() {
        if (!Application.isPlaying)
            return;

		ReleaseRemote();
        if (_currentRequestId > -1) {
            ImageManager.Instance.CancelRequest(_currentRequestId);
            _currentRequestId = -1;
        }
	}

    // Este metodo parece innecesario, pero probablemente sea para hacer un refresh real de la pantalla, para que se pintara bien
    // ya que a veces el material de la textura no esta listo y aparecen texturas muy grises.
    private IEnumerator Refresh(UITexture tex) {
        yield return new WaitForEndOfFrame();
        tex.enabled = true;
    }
}
