/*
 * Runs this object's tweens through UtilidadesNGUI.PlayAllTweens when selected or deselected.
 */
using UnityEngine;

public class UIPanelPageElement : MonoBehaviour {
	
	public int PageNumber;
	
	private void Reactivar(){
	
	}
	
	public void OnDeSelect(){
		UtilidadesNGUI.PlayAllTweens( this.gameObject, false, false );
	}
	public void OnSelect(){
		UtilidadesNGUI.PlayAllTweens( this.gameObject, true, false );
	}

}
