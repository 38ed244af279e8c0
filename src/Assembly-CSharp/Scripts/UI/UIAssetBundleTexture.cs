/*
 * Loads a named texture from an asset bundle through the shared AssetBundleManager and shows it on
 * this object's UITexture. The loaded texture is unloaded before a different one is loaded and
 * when the object is destroyed during play.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIAssetBundleTexture : MonoBehaviour {
	private Texture2D _loadedTexture;
	private string _lastBundle;
	private string _lastTexture;
	public string BundleName;
	public string TextureName;

	// Use this for initialization
	void Start () {
		// Loads at start only when both names are set in the inspector.
		if(!String.IsNullOrEmpty(BundleName) && !String.IsNullOrEmpty(TextureName)) {
			Load (BundleName, TextureName);
		}
	}

	public void Load(string assetbundle, string texture) {

		Debug.Log("Texture; "+texture);
		Debug.Log("Bundle; "+assetbundle);
		
		// Frees the previous texture first, unless the same bundle and texture are asked for
		// again.
		Release(assetbundle, texture);
		
		AssetBundle b = PRINOTRA.AssetBundleManager.Instance.GetAssetBundle(assetbundle);
		
		if(b != null) {
			_loadedTexture = (Texture2D)b.LoadAsset(texture, typeof(Texture2D));
			
			if(_loadedTexture != null) {
				UITexture sprite = GetComponent<UITexture>();
				sprite.mainTexture = _loadedTexture;
				// The names are stored only after a successful load, so Release can compare the
				// next request against them.
				_lastBundle = assetbundle;
				_lastTexture = texture;
			} else {
				PRINOTRADebug.LogWarning("UIAssetBundleTexture: Could not load texture "+texture);
			}
		} else {
			PRINOTRADebug.LogWarning("UIAssetBundleTexture: Could not load bundle "+assetbundle);
		}
	}

	private void Release(string bundle, string texture) {
		// Si la textura actual es igual que la que quiero activar, no hago nada
		if(_loadedTexture) {
			
			// Unloads only when the bundle or texture differs from the last successful load.
			if(_lastBundle != bundle || _lastTexture != texture) {
				Resources.UnloadAsset(_loadedTexture);
				_loadedTexture = null;
				_lastBundle = null;
				_lastTexture = null;
			}
		}
	}

	void OnDestroy() {

		// Outside play mode nothing is released.
		if(!Application.isPlaying)
			return;

		Release(String.Empty, String.Empty);
	}

	IEnumerator Refresh(UITexture tex)
	{
		tex.enabled = false;
		yield return new WaitForEndOfFrame();
		tex.enabled = true;
	}
}
