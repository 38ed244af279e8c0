/*
 * While enabled, makes Cam render into a new RenderTexture that this UITexture displays. On
 * disable, it restores the camera settings saved in OnEnable and destroys the texture. OnEnable
 * saves those settings before overwriting them, which is what allows OnDisable to put them back.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class UIRenderTexture : MonoBehaviour {
	public Camera Cam;
	public CameraClearFlags ClearMode;
	public Color ClearColor;
	public float SizeMultiplier = 1f;

	private UITexture _uiTexture;
	private RenderTexture _currentTexture;
	private RenderTexture _oldTexture;
	private bool _oldEnable;
	private Rect _oldClipRect;
	private CameraClearFlags _oldClearFlags;
	private Color _oldClearColor;

	private void Awake(){
		_uiTexture = GetComponent<UITexture>();
	}

	private void OnEnable() {
		_oldEnable = Cam.enabled;
		_oldTexture = Cam.targetTexture;
		_oldClipRect = Cam.rect;
		_oldClearColor = Cam.backgroundColor;
		_oldClearFlags = Cam.clearFlags;
		
		Vector3 scale = transform.localScale;
		// Size comes from the local scale; for example, a scale of 256x128 with a multiplier of 2
		// gives 512x256. The texture has a 24-bit depth buffer.
		int width = Mathf.RoundToInt(scale.x*SizeMultiplier);
		int height = Mathf.RoundToInt(scale.y*SizeMultiplier);
		_currentTexture = new RenderTexture(width, height, 24);
		Cam.targetTexture = _currentTexture;
		Cam.rect = new Rect(0, 0, 1, 1);
		Cam.clearFlags = ClearMode;
		Cam.backgroundColor = ClearColor;
		_uiTexture.mainTexture = _currentTexture;
		Cam.enabled = true;
	}
	
	private void OnDisable() {
		// Skipped outside play mode and during a level load. In those cases the camera keeps the
		// render target and this code does not destroy the texture.
		if (Application.isPlaying && !Application.isLoadingLevel) {
			if (_uiTexture != null) {
				_uiTexture.mainTexture = null;
			}
			if (Cam != null) {
				Cam.targetTexture = _oldTexture;
				Cam.enabled = _oldEnable;
				Cam.rect = _oldClipRect;
				Cam.backgroundColor = _oldClearColor;
				Cam.clearFlags = _oldClearFlags;
			}
			if (_currentTexture!=null){
				Destroy(_currentTexture);
			}
			_currentTexture = null;
		}
	}
}
