/*
 * Spawns floating text that drifts by an offset and fades out, copying a reference UILabel's font,
 * pivot, world position and depth. Each preset creates a holder object with this component and a
 * child label, then adds a TweenPosition and a TweenColor to the holder. Start plays every tweener
 * on the holder. When the effect is self-destroying, Start also makes the longest tweener call
 * Terminar, which destroys the holder.
 */
using UnityEngine;

public class UIEffect : MonoBehaviour {
	public bool isAutodestruible = false;

	private void Start(){
		UITweener uiTweenLongest = null;
		float tweenLongest = 0f;
		foreach(UITweener tween in gameObject.GetComponents<UITweener>()) {
			// Picks the tweener whose delay plus duration ends last, so the holder is destroyed
			// only after every tween has finished. For example, tweens of 0+0.4 and 0+1 select the
			// 1-second one.
			if (uiTweenLongest == null || tween.delay+tween.duration>tweenLongest){
				tweenLongest = tween.delay+tween.duration;
				uiTweenLongest = tween;
			}
			tween.Play(true);
		}

		if (isAutodestruible){
			uiTweenLongest.eventReceiver = gameObject;
			uiTweenLongest.callWhenFinished = "Terminar";
		}
	}

	/// <summary>
	/// With no parent given, both the holder and the label go under the reference label's parent.
	/// The label is then moved under the holder. Its depth is one above the reference, so it draws
	/// over the original.
	/// </summary>
	private static UIEffect CrearLabel(UILabel referencia, string texto, bool autodestruir, GameObject parent = null){
		UIEffect label = NGUITools.AddChild<UIEffect>(parent==null? referencia.transform.parent.gameObject : parent);
		label.isAutodestruible = autodestruir;
		UILabel labelc = UtilidadesNGUI.CrearLabel(parent==null? referencia.transform.parent.gameObject : parent,texto,referencia.font);
		labelc.transform.parent = label.transform;
		labelc.pivot = referencia.pivot;
		labelc.transform.position = referencia.transform.position;
		labelc.depth = referencia.depth+1;
		return label;
	}

	public static void PresetAnimacionBajando(UILabel origen, string texto, float offset){
		PresetAnimacionBajando(origen,texto,offset,true);
	}

	/// <summary>
	/// Moves by offset on y over 0.4 s, so the sign of offset sets the direction. Meanwhile a fixed
	/// red fades from opaque to clear over 1 s.
	/// </summary>
	public static void PresetAnimacionBajando(UILabel origen, string texto, float offset, bool autodestruir){
		UIEffect label = CrearLabel(origen,texto,autodestruir);

		TweenPosition tp = label.gameObject.AddComponent<TweenPosition>();
		tp.from = label.transform.position;
		tp.to = label.transform.position + new Vector3(0f,offset,0f);
		tp.duration = 0.4f;
		tp.method = UITweener.Method.EaseOut;
		
		TweenColor tc = label.gameObject.AddComponent<TweenColor>();
		tc.from = new Color(0.87f,0.21f,0.25f,1f);
		tc.to = new Color(0.87f,0.21f,0.25f,0f);
		tc.duration = 1f;
	}

	public static void PresetAnimacionSubiendo(UILabel origen, string texto, float offset, bool autodestruir){
		PresetAnimacionSubiendo(origen,texto,offset,autodestruir,new Color(0.007f,0.53f,0.93f,1f));
	}

	public static void PresetAnimacionSubiendo(UILabel origen, string texto, float offset){
		PresetAnimacionSubiendo(origen,texto,offset,true,new Color(0.007f,0.53f,0.93f,1f));
	}

	/// <summary>
	/// Uses the same timings as PresetAnimacionBajando. Only the RGB of txColor is used, since
	/// alpha is forced to go from 1 to 0.
	/// </summary>
	public static void PresetAnimacionSubiendo(UILabel origen, string texto, float offset, bool autodestruir, Color txColor){
		UIEffect label = CrearLabel(origen,texto,autodestruir);
		
		TweenPosition tp = label.gameObject.AddComponent<TweenPosition>();
		tp.from = label.transform.position;
		tp.to = label.transform.position + new Vector3(0f,offset,0f);
		tp.duration = 0.4f;
		tp.method = UITweener.Method.EaseOut;
		
		TweenColor tc = label.gameObject.AddComponent<TweenColor>();
        tc.from = new Color(txColor.r, txColor.g, txColor.b, 1f);
		tc.to = new Color(txColor.r,txColor.g,txColor.b,0f);
		tc.duration = 1f;
	}

	/// <summary>
	/// Movement takes 80% of duracion and the fade takes all of it; for example, duracion 1 gives
	/// 0.8 s and 1 s. Without txColor, the reference label's RGB is used instead.
	/// </summary>
	public static void PresetAnimacionConfigurable(UILabel lbReferencia, GameObject parent, string texto, float offset, bool autodestruir = true, float duracion = 1f, Color? txColor = null){
		UIEffect label = CrearLabel(lbReferencia,texto,autodestruir,parent);
		
		TweenPosition tp = label.gameObject.AddComponent<TweenPosition>();
		tp.from = label.transform.position;
		tp.to = label.transform.position + new Vector3(0f,offset,0f);
		tp.duration = duracion * 0.8f;
		tp.method = UITweener.Method.EaseOut;
		
		TweenColor tc = label.gameObject.AddComponent<TweenColor>();

		if (txColor.HasValue){
			tc.from = new Color(txColor.Value.r,txColor.Value.g,txColor.Value.b,1f);
			tc.to = new Color(txColor.Value.r,txColor.Value.g,txColor.Value.b,0f);
		} else {
			tc.from = new Color(lbReferencia.color.r,lbReferencia.color.g,lbReferencia.color.b,1f);
            tc.to = new Color(lbReferencia.color.r, lbReferencia.color.g, lbReferencia.color.b, 0f);
		}

		tc.duration = duracion;
	}

	/// <summary>
	/// Called by name through callWhenFinished on the longest tween.
	/// </summary>
	public void Terminar(){
		Destroy(gameObject);
	}

}
