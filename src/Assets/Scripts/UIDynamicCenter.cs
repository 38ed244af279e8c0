/*
 * Moves the transform so its widget bounds are placed relative to CenterPosition, shifted on each
 * axis that align selects.
 */
using UnityEngine;

public class UIDynamicCenter : MonoBehaviour {
	public bool _Reposition;
	public EAlign align;
	public Vector3 CenterPosition = Vector3.zero;

	private void Start(){
		Reposition(false);
	}

	/// <summary>
	/// Passing false defers the move to the next LateUpdate.
	/// </summary>
	public void Reposition(bool now){
		if (now){
			DoReposition();
		} else {
			_Reposition = true;
		}
	}

	private void DoReposition()
	{
		var bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		var target = CenterPosition;
		// For example, a CenterPosition x of 0 with bounds extents x of 50 gives x = -50. The z
		// value is always kept.
		target.x -= (align == EAlign.HorizontalAndVertical || align == EAlign.HorizontalOnly) ? bounds.extents.x : 0;
		target.y -= (align == EAlign.HorizontalAndVertical || align == EAlign.VerticalOnly) ? bounds.extents.y : 0;
		target.z = transform.localPosition.z;
		
		transform.localPosition = target;
	}

	private void LateUpdate(){
		if (_Reposition){
			DoReposition();
			_Reposition = false;
		}
	}
}
