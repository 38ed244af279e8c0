/*
 * Makes a checkbox act as a tab: checking it shows its panel, hides the panel that was active
 * before and slides a selector to the tab. The static PanelActivo is shared by every tab, so only
 * one panel stays open.
 */
using UnityEngine;

public class NGUITabControl : MonoBehaviour {

	public static UIPanel PanelActivo = null;

	public TweenPosition Selector;
	public UIPanel Panel;
	public string nombre;
	public Color ColorActivo = new Color(0.9f, 0.66f, 0.18f);
	private UICheckbox check;
	public GameObject InvocarObjeto;
	public string InvocarMetodo;

	void Awake () {
		check = this.gameObject.GetComponent<UICheckbox>();

		if(check == null) {
			PRINOTRADebug.LogError ("Soy un NGUITabControl miserable sin UICheckbox");
			return;
		}
	}

	private void Reactivar() {

		if(PlayerPrefs.HasKey("NGUITabControl_Defaulttab")) {
			// When a saved default tab exists, only the tab whose nombre matches it comes back
			// checked.
			check.isChecked = nombre.Equals(PlayerPrefs.GetString("NGUITabControl_Defaulttab"));
		}
		if(check.isChecked) {
			OnActivate();
		} else {
			NGUITools.SetActive(Panel.gameObject, false);
		}
	}
	
	void OnActivate() {
		
		if(check.isChecked){

			if(PanelActivo != null && PanelActivo != Panel) {
				NGUITools.SetActive(PanelActivo.gameObject, false);
			}
			
			if(Panel != null)
				NGUITools.SetActive(Panel.gameObject, true);

			PanelActivo = Panel;

			// Lets nested tabs inside the panel run their own Reactivar and restore their saved
			// state.
			Panel.BroadcastMessage("Reactivar", SendMessageOptions.DontRequireReceiver);
			
			MoverSelector();

			if(InvocarObjeto != null && !string.IsNullOrEmpty(InvocarMetodo)){
				InvocarObjeto.BroadcastMessage(InvocarMetodo, check.isChecked, SendMessageOptions.DontRequireReceiver);
			}
		}
	}


	void MoverSelector() {
		
		if(Selector != null) {
			// Tweens from wherever the selector is now to this tab, so moving between tabs starts
			// from the last position.
			Selector.from = this.Selector.transform.localPosition;
			Selector.to = this.transform.localPosition;
			
			Selector.Reset();
			Selector.Play(true);
		}
	}
}
