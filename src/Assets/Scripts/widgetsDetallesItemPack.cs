/*
 * Shows one row of a pack's details: either an item with its icon and an alternating background,
 * or a totals row without the item background.
 */
using UnityEngine;

public class WidgetsDetallesItemPack : MonoBehaviour {
	public UIRemoteTexture txIcono;
	public UILabel lbAtaque;
	public UILabel lbDefensa;
	public UILabel lbMoral;
	public UILabel lbTecnica;
	public UILabel lbVelocidad;
	public GameObject txTotalBackground;
	public UITexture txFondo;
	public GameObject twAnimacionesAumento;
	private Item _item;
	private Incremento _incrementosTotales;

	private float ultimoIncremento;
	
	public void Asignar(Item data, bool par) {
		this._item = data;
		CalcularValores(0);
		txIcono.LoadTexture(Config.CDN, this._item.imagen);
		NGUITools.SetActive(txFondo.gameObject, true);
		// par selects between two shades of blue so adjacent rows differ.
		if (par) {
			txFondo.color = new Color(.2f, .52f, .86f);
		} else {
			txFondo.color = new Color(.08f, .44f, .77f);
		}
	}
	
	public void Asignar(Incremento totales) {
		this._incrementosTotales = totales;
		CalcularValores(0);
		NGUITools.SetActive(txFondo.gameObject, false);
	}
	
	public void CalcularValores(float incremento) {
		if (this._item != null ) {
			NGUITools.SetActive(txTotalBackground, false);
		} else {
			NGUITools.SetActive(txTotalBackground, true);
		}
		
		// Tweens play only when the value rises: starting at 0, calls with 3, 3 and 1 play once,
		// for the first 3.
		if (incremento > ultimoIncremento) {
			UtilidadesNGUI.PlayAllTweens(twAnimacionesAumento,true, true, 2);
		}
		ultimoIncremento = incremento;
	}
}
