/*
 * Keeps one AppsFlyer tracking object alive across scene loads, starts the SDK in Start and
 * reports purchases as an af_purchase rich event. Callers set price, quantity and currency through
 * SetPurchaseData before calling PurchaseEvent; otherwise USD, 0 and 1 are sent.
 */
using UnityEngine;

public class AppsflyerStart : MonoBehaviour {

	public static AppsflyerStart instance;

	string currency = "USD";
	string revenue = "0";
	string quantity = "1";

	void Awake () {
		DontDestroyOnLoad (gameObject);
		// The static instance points at whichever copy ran Awake last.
		instance = this;
	}

	void Start () {

		AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID ("YOUR_APP_ID");
		AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
	}

	public void PurchaseEvent(){
		System.Collections.Generic.Dictionary<string, string> eventValue = new System.Collections.Generic.Dictionary<string, string>();
		eventValue.Add("af_currency", currency);
		eventValue.Add("af_revenue", revenue);
		eventValue.Add("af_quantity", quantity);
		AppsFlyer.trackRichEvent("af_purchase", eventValue);
	}


	public void SetPurchaseData(string precio, string cantidad, string moneda){
		revenue = precio;
		quantity = cantidad;
		currency = moneda;
	}

}
