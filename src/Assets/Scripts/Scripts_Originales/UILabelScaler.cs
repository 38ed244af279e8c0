/*
 * Shrinks a label uniformly in x and y so its printed width, scaled by the original x scale, fits
 * TargetWidth, and restores the original scale otherwise; runs in LateUpdate when the label
 * changed or UpdateNow is set, also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UILabel))]
public class UILabelScaler : MonoBehaviour 
{
	private Transform _transform;
	public float TargetWidth = 100;
	public bool UpdateNow = false;
	
	private Vector3 _originalScale;
	private UILabel _label;
	
	// Use this for initialization
	void Start () 
	{
		_transform = transform;
		_originalScale = transform.localScale;
		_label = GetComponent<UILabel>();
		UpdateNow = true;
	}
	
	private void UpdateLabel()
	{
		var printedWidth = _label.font.CalculatePrintedSize(_label.processedText, true, UIFont.SymbolStyle.Colored);
		var modifiedWidth = _originalScale.x * printedWidth.x;
		
		if (modifiedWidth > TargetWidth)
		{
			// A printed width of 200 at scale 1 with TargetWidth 100 gives ratio 0.5.
			var ratio = TargetWidth / modifiedWidth;
			_transform.localScale = new Vector3(_originalScale.x * ratio, _originalScale.y * ratio, _originalScale.z);
		}
		else
		{
			_transform.localScale = _originalScale;
		}
		
		UpdateNow = false;
	}
	
	
	void LateUpdate () 
	{
		if (_label.hasChanged && TargetWidth > 0  || UpdateNow)
		{
			UpdateLabel();
		}
	}
}
