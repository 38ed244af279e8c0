/*
 * Turns NGUI drag and double-click events into calls on an IScrollCasa controller found on
 * Controlador. It sends the negated horizontal drag every frame and lets it coast down after
 * release.
 */
using UnityEngine;

public class ScrollCasa : MonoBehaviour {
	public GameObject Controlador;
	
	private IScrollCasa _controlador = null;
	private Vector2 _scroll = Vector2.zero;
	private Vector2 _deltaScroll = Vector2.zero;
	
	void OnDrag(Vector2 delta) {
		_deltaScroll = delta;
	}
	
	void Update() {
		if (_controlador == null) {
			_controlador  = Controlador.GetComponent<GUIEstadoBase>() as IScrollCasa;
		} else {
			// A new drag wins, a touch or click stops coasting, and otherwise the last value eases
			// toward zero.
			if (_deltaScroll != Vector2.zero) {
				_scroll = _deltaScroll;
			} else if (Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
				_scroll = Vector2.zero;
			} else _scroll = Vector2.Lerp(_scroll, _deltaScroll, Time.deltaTime);
			
			_controlador.OnDrag(-_scroll.x);
			
			_deltaScroll = Vector2.zero;
		}
	}
	
	void OnDoubleClick() {
		if (_controlador != null) {
			_controlador.OnDoubleClick();
		}
	}
}
