/*
 * Plays a two-stage notification effect on a mail button: the button tween blinks first, then the
 * bubble that shows the message count is animated and updated. The public start methods hide the
 * mail sprite (alpha 0) and launch a coroutine. Each coroutine waits for the blink time computed
 * by StartParpadeo, disables the button tween, runs a bubble tween and writes the count, then
 * calls PararParpadeo to turn both tweens off. AjustarSinAnimar sets the same bubble state
 * directly, without any tween or coroutine.
 */
using UnityEngine;
using System.Collections;

public class EfectosMailPrincipal : MonoBehaviour
{
    public UITweener anBoton;// Animation de parpadeo de mail
	public UITweener anBurbuja;//animation fade del numero
	public GameObject goLabelBurbuja;		

	
	/// <summary>
	/// The label is not touched here; EfectoMensaje writes the count only after the blink has
	/// finished.
	/// </summary>
	public void StartEfectoMensajes(int count)
	{
		UISprite spritemail = anBoton.gameObject.GetComponentInChildren<UISprite>();
		spritemail.alpha = 0.0f;

		
		StartCoroutine(EfectoMensaje(count));
		
	}
	
	/// <summary>
	/// The bubble is shown at full scale with the old count, so prevcount stays visible during the
	/// blink; newcount is written midway through the label tween.
	/// </summary>
	public void StartEfectoMensajesNuevos(int prevcount, int newcount)
	{
		UISprite spritemail = anBoton.gameObject.GetComponentInChildren<UISprite>();//tiene que ser sprite para tener la opacidad a 0
		spritemail.alpha = 0.0f;
		
		UILabel lbLabelBurbuja = goLabelBurbuja.GetComponentInChildren<UILabel>();
		anBurbuja.gameObject.transform.localScale = new Vector3(1,1,1);
		lbLabelBurbuja.text = prevcount.ToString();
				
		StartCoroutine(EfectoMensajeNuevos(newcount));
	}


	public void AjustarSinAnimar(int count)
	{
		UISprite spritemail = anBoton.gameObject.GetComponentInChildren<UISprite>();
		spritemail.alpha = 0.0f;
		
		UILabel lbLabelBurbuja = goLabelBurbuja.GetComponentInChildren<UILabel>();
		// A zero count shrinks the bubble to 0.001 on X and Y, which hides it while leaving it
		// active; any other count restores scale 1.
		anBurbuja.gameObject.transform.localScale = (count == 0) ? new Vector3(0.001f,0.001f,1) : new Vector3(1,1,1);
		lbLabelBurbuja.text = count.ToString();
	}


		
	IEnumerator EfectoMensaje(int count)
	{
		int numRepeticiones = 2;
		UILabel lbLabelBurbuja = goLabelBurbuja.GetComponentInChildren<UILabel>();		
		
		float dur = StartParpadeo(numRepeticiones);
		yield return new WaitForSeconds(dur);
		//parpadeo parado
		
		anBoton.enabled = false;
		// The wait after the bubble tween starts reuses the button tween's duration plus delay,
		// not the bubble tween's own timing.
		dur = anBoton.duration + anBoton.delay;
		
		//se apaga el mail y empieza el efecto del numero
		anBurbuja.enabled = true;
		// Reset comes before PlayForward so the bubble fade replays from its start even if it
		// already ran.
		anBurbuja.Reset();
		anBurbuja.PlayForward();
		lbLabelBurbuja.text = count.ToString();
				
		yield return new WaitForSeconds(dur);
		PararParpadeo();
	}
	
	IEnumerator EfectoMensajeNuevos(int count)
	{
		int numRepeticiones = 2;
		UITweener anLabelBurbuja = goLabelBurbuja.GetComponent<UITweener>();
		UILabel lbLabelBurbuja = goLabelBurbuja.GetComponentInChildren<UILabel>();
		
		float dur = StartParpadeo(numRepeticiones);
		yield return new WaitForSeconds(dur);
		//parpadeo parado
		
		anBoton.enabled = false;
		// The label tween's duration is waited twice: once before the text changes to the new
		// count and once after, so the number swaps halfway through.
		dur = anLabelBurbuja.duration;
		
		//se apaga el mail y empieza el efecto del numero
		anLabelBurbuja.enabled = true;		
		anLabelBurbuja.PlayForward();
		yield return new WaitForSeconds(dur);
		
		lbLabelBurbuja.text = count.ToString();
				
		yield return new WaitForSeconds(dur);
		anLabelBurbuja.enabled = false;
		PararParpadeo();

	}
	
	public void PararParpadeo()
	{
		anBoton.enabled = false;
		anBurbuja.enabled = false;
		StopCoroutine("EfectoMensaje");
		StopCoroutine("EfectoMensajeNuevos");
	}
	
	float StartParpadeo(int repeticiones)
	{
		// Each repetition counts two tween durations. For example, delay 0.5 s, duration 0.25 s
		// and 2 repetitions gives 0.5 + 0.25·2·2 = 1.5 s.
		float dur = anBoton.delay + anBoton.duration * 2f * repeticiones;
		
		anBoton.enabled = true;
		anBoton.PlayForward();
		
		return dur;
	}

}
