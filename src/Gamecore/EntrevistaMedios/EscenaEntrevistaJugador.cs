/*
 * Waits for the character to be ready, loops the "medios" clip and then reports Lista.
 * PlayAnimation plays a one-shot reaction clip before returning to the loop.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class EscenaEntrevistaJugador : MonoBehaviour {

	#region "MEMBERS"

	public Character Jugador;
	public Camera CamaraEscena;
	public Animacion AnimacionActual;
	private bool _ready = false;
	public UIAlphaFader Fader;

	#endregion

	#region "ACCESSORS"

	public bool Lista { get { return _ready; } }

	#endregion
	
	#region "INNER ENUMS"

	public enum Animacion{ ANIM_NINGUNA, ANIM_BIEN, ANIM_REGULAR, ANIM_MAL, ANIM_FATAL }

	#endregion

	#region "UNITY METHODS"

	void Start(){
		StartCoroutine(RutinaJugador());
	}

	IEnumerator RutinaJugador(){
		while(!Jugador.IsCharacterReady) yield return new WaitForEndOfFrame();
		Jugador.StopIdle();
		Jugador.PlayAnimation("medios", true);
		_ready = true;
	}

	#endregion

	#region "ANIMATIONS METHODS"

	public void PlayAnimation(Animacion anim){
		// A running reaction is only replaced by a higher enum value. For example, ANIM_MAL (3)
		// interrupts ANIM_REGULAR (2), but ANIM_BIEN (1) is ignored until the reset to
		// ANIM_NINGUNA.
		if( anim != Animacion.ANIM_NINGUNA && AnimacionActual < anim){
			AnimacionActual = anim;
			// String-based StopCoroutine only stops coroutines started by name, so both calls use
			// the string form.
			StopCoroutine("RutinaAnimacionActual");
			StartCoroutine("RutinaAnimacionActual");
		}
	}
	
	IEnumerator RutinaAnimacionActual(){
		string anim = string.Empty;
		switch(AnimacionActual){
			case Animacion.ANIM_BIEN:
				anim = "medios-bien";
				break;
			case Animacion.ANIM_REGULAR:
				anim = "medios-bienregulero";
				break;
			case Animacion.ANIM_MAL:
				anim = "medios-mal";
				break;
			case Animacion.ANIM_FATAL:
				anim = "medios-fatal";
				break;
		}
		float t = Jugador.PlayAnimation(anim, false, 0.1f);
		// Waits until 0.1 s before the returned time t, matching the 0.1 s blend back to the loop.
		yield return new WaitForSeconds(t-0.1f);
		AnimacionActual = Animacion.ANIM_NINGUNA;
		Jugador.PlayAnimation("medios", true, 0.1f);
	}

	#endregion

	#region "FUNCTIONS AND PROCEDURES"

	public float FadeIn(){
		return Fader.Fade(true, 1f, 0f, 0.3f, true);
	}

	public float FadeOut(){
		return Fader.Fade(true, 0f, 1f, 0.3f, false);
	}

	#endregion

}
