/*
 * Drives a menu bar that highlights the button matching opcionActual, dims the others and hides
 * the properties button when BloqueoSubsecciones does not permit that section. Each time the bar
 * is enabled, a coroutine waits until the player's level is nonzero and then styles every button.
 * The instance that woke most recently is published in barraActual. OcultarYDesactivar and
 * ActivarYMostrar pair a tween on MenuOcultable with deactivating or activating the whole bar.
 */
using UnityEngine;
using System.Collections;

public class BarraMenuBehavior : MonoBehaviour
{
	public EOpcionesBarraMenu opcionActual;
	public GameObject btnHome;
	public GameObject btnRetos;
	public GameObject btnCarrera;
	public GameObject btnPropiedades;
	public GameObject btnTienda;
	public GameObject btnOpciones;
	public GameObject btnWorldCup;

	public GameObject MenuOcultable;

	public UIFont fuenteActual;
	public UIFont fuenteResto;


	/// <summary>
	/// Set in Awake, so it points at whichever bar woke last, and nothing here clears it.
	/// </summary>
	public static BarraMenuBehavior barraActual = null;
	
	public void Awake()
	{
		barraActual = this;
	}

	private void OnEnable()
	{
		StartCoroutine(ActualizarBarra());
	}
	
	public IEnumerator ActualizarBarra()
	{
		yield return new WaitForEndOfFrame();
		// A level of 0 is read as resources not yet loaded, and the check repeats once per second
		// until the level changes.
		while (DatosJugador.Jugador.recursos.nivel == 0)
			yield return new WaitForSeconds(1);

		AplicarEstado(opcionActual == EOpcionesBarraMenu.Home, btnHome, true);
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Retos, btnRetos, true);
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Carrera, btnCarrera, true);
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Propiedades, btnPropiedades, BloqueoSubsecciones.CheckPermitido(BloqueoSubsecciones.SeccionesBloqueables.propiedades));
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Tienda, btnTienda, true);
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Opciones, btnOpciones, true);
		AplicarEstado(opcionActual == EOpcionesBarraMenu.WorldCup, btnWorldCup, true);
	}
	
	/// <summary>
	/// estado picks highlighted (fuenteActual, alpha 1) or dimmed (fuenteResto, alpha 0.5), while
	/// accesible false hides the button instead. Only the first UILabel and first UISprite found
	/// among the children are styled.
	/// </summary>
	private void AplicarEstado(bool estado, GameObject boton, bool accesible)
	{
		if (boton == null)
			return;
		if (!accesible)
		{
			// Hiding is deferred to the end of the frame instead of being done here.
			StartCoroutine(DisableBotones(boton));
			return;
		}
		NGUITools.SetActive(boton, true);
		UILabel label = boton.GetComponentInChildren<UILabel>();
		UISprite sprite = boton.GetComponentInChildren<UISprite>();
		if (label != null)
		{
			label.font = estado ? fuenteActual : fuenteResto;
			label.alpha = estado ? 1f : 0.5f;
		}
		if (sprite != null)
		{
			sprite.alpha = estado ? 1f : 0.5f;
		}

	}
	
	private IEnumerator DisableBotones(GameObject boton)
	{
		yield return new WaitForEndOfFrame();
		NGUITools.SetActive(boton, false);
	}


	private IEnumerator Deactivate(GameObject obj, float s)
	{	
		yield return new WaitForSeconds(s);
		NGUITools.SetActive(obj, false);
	}
	
	public void OcultarYDesactivar()
	{
		// The hide runs only while the bar is active, because Unity does not run a coroutine
		// started on an inactive object.
		if (this.gameObject.activeInHierarchy && this.gameObject.activeSelf)
		{
			// false plays the tweens in their hide direction, and the returned total duration
			// becomes the delay, so the bar deactivates only after they finish.
			float tiempoTotal = UtilidadesNGUI.PlayAllTweens(MenuOcultable, false);
			StartCoroutine(Deactivate(this.gameObject, tiempoTotal));
		}
	}
	
	public void ActivarYMostrar()
	{
		NGUITools.SetActive(this.gameObject, true);
		UtilidadesNGUI.PlayAllTweens(MenuOcultable, true);
	}

	public void OnMoreGames()
	{
		ChartBoostWrapper.ShowMoreApps();
	}
};
