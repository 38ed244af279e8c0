/*
 * Keeps a resource bar's labels and fame slider in step with DatosJugador.Jugador.recursos, using
 * a coroutine that is restarted on every enable and refreshes once a second. Awake asks
 * DatosJugador to reload resources when they are missing or all zero, then publishes the instance
 * in barraActual. The level label shows the sum of the current equipment's four skill values. Hide
 * and show work the same way as on the menu bar: a tween on MenuOcultable, then deactivation.
 */
using UnityEngine;
using System.Collections;

public class BarraRecursosBehavior : MonoBehaviour
{
	public UILabel ValorDinero;
	public UILabel ValorEscudos;
	public UILabel ValorEnergia;
	public UILabel ValorTiquets;
	public UILabel ValorFama;
	public UISlider ObjetoFama;
	public UILabel ValorNivel;

	public GameObject MenuOcultable;
	public float IntervaloActualizacion = 5;

	public static BarraRecursosBehavior barraActual = null;
	
	private void Awake()
	{
		if (DatosJugador.Jugador != null)
		{
			if (DatosJugador.Jugador.recursos == null || DatosJugador.Jugador.recursos.IsZero())
			{
				DatosJugador.ActualizarRecursos();
			}
		}
		barraActual = this;
	}
	
	IEnumerator ActualizaCarteles()
	{
		while (true)
		{
			// Waits frame by frame until both the player and its resources exist, so the bar can
			// be enabled before the data arrives.
			while (DatosJugador.Jugador == null)
				yield return new WaitForEndOfFrame();
			while (DatosJugador.Jugador.recursos == null)
				yield return new WaitForEndOfFrame();
			Jugador_Recursos _recursos = DatosJugador.Jugador.recursos;
			
			if (ValorDinero != null)
			{		
				ValorDinero.text = string.Format("{0:#,0}", _recursos.creditos);
			}
			
			if (ValorEscudos != null)
			{
				ValorEscudos.text = _recursos.escudos.ToString("N0");
			}
			
			if (ValorEnergia != null)
			{
				ValorEnergia.text = _recursos.energiaactual.ToString("N0") + '/' + _recursos.energia.ToString("N0");
			}
			
			if (ValorTiquets != null)
			{
				ValorTiquets.text = _recursos.ticketsactual.ToString("N0") + '/' + _recursos.ticketsmaxima.ToString("N0");
			}
			
			if (ObjetoFama != null)
			{
				// This is the progress within the current level. For example, fama 150, famanivel
				// 100 and famasnivel 200 give 50 / 100 = 0.5 on the slider.
				float q = _recursos.fama - _recursos.famanivel;
				float r = _recursos.famasnivel - _recursos.famanivel;
				ObjetoFama.sliderValue = q / r;
			}

			if (ValorFama != null)
			{		
				// The localized "nivel" word is uppercased and followed by the level with digit
				// grouping from the current culture, for example 1234 as "1,234".
				ValorFama.text = string.Format(I18N.GetStringCap("nivel").ToUpper() + " {0:#,0}", _recursos.nivel);
			}

			if (ValorNivel != null)
			{
				// ValorNivel shows the skill total, not recursos.nivel.
				int aux = GetHabilidades();
				ValorNivel.text = aux.ToString("D");
			}


			yield return new WaitForSeconds(1);
		}
	}
	
	/// <summary>
	/// Returns 0 when there is no player or no skill set. Otherwise it returns ataque + defensa +
	/// velocidad + tecnica, for example 10 + 12 + 8 + 5 = 35.
	/// </summary>
	private int GetHabilidades()
	{
		if (DatosJugador.Jugador == null)
			return 0;
		Jugador_Habilidades jHab = DatosJugador.Jugador.GetHabilidadesConEquipoActual();
		if (jHab == null)
			return 0;
		return jHab.ataque + jHab.defensa + jHab.velocidad + jHab.tecnica;
	}

	private void OnEnable()
	{
		// The coroutine is started by its name. Disabling the object stops it, and the next
		// OnEnable starts a fresh loop.
		StartCoroutine("ActualizaCarteles");
	}
	
	private IEnumerator Deactivate(GameObject obj, float s)
	{	
		yield return new WaitForSeconds(s);
		NGUITools.SetActive(obj, false);
	}
	
	public void OcultarYDesactivar()
	{
		if (this.gameObject.activeSelf && this.gameObject.activeInHierarchy)
		{
			// The returned tween duration delays deactivation until the hide animation ends.
			float tiempoTotal = UtilidadesNGUI.PlayAllTweens(MenuOcultable, false);
			StartCoroutine(Deactivate(this.gameObject, tiempoTotal));
		}
	}
	
	public void ActivarYMostrar()
	{
		NGUITools.SetActive(this.gameObject, true);
		UtilidadesNGUI.PlayAllTweens(MenuOcultable, true);
	}
};
