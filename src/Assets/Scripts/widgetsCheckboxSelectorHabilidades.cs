using UnityEngine;
/// <summary>
/// Clase que representa un Checkbox para la selección de habildades con soporte para funcionar en modo disabled.
/// </summary>
public class WidgetsCheckboxSelectorHabilidades : MonoBehaviour {
	/// <summary>
	/// Icono del checkbox seleccionable
	/// </summary>	
	public UISprite background;
	/// <summary>
	/// Color del sprite mostrado en caso de ser mostrado como desactivado.
	/// </summary>
	public Color disabledcolor;
	/// <summary>
	/// Color para un checkbox no seleccionado.
	/// </summary>
	public Color uncheckedcolor;
	/// <summary>
	/// Color para un checkbox seleccionado.
	/// </summary>
	public Color checkedcolor;

    public bool isChecked { get { return checkbox.isChecked; } }	
	
	private UICheckbox checkbox;
	
	/// <summary>
	/// The checkbox is fetched lazily so that whichever of OnActivate or SetStatus runs first finds
	/// it.
	/// </summary>
	public void OnActivate() {
		if (checkbox == null) {
			checkbox = this.gameObject.GetComponent<UICheckbox>();		
		}
		
		background.color = checkbox.isChecked?checkedcolor:uncheckedcolor;
	}
	
	/// <summary>
	/// Enabling always forces the box checked. Disabling keeps the checked value but always shows
	/// disabledcolor.
	/// </summary>
	public void SetStatus(bool active) {
		if (checkbox == null) {
			checkbox = this.gameObject.GetComponent<UICheckbox>();		
		}
		
		checkbox.enabled = active;
		if (active) {
			checkbox.isChecked = true;
		}
		// Inactive shows disabledcolor. Active shows the colour for the checked state, which the
		// lines above have just set to true.
		background.color = active?checkbox.isChecked?checkedcolor:uncheckedcolor:disabledcolor;
	}
}
