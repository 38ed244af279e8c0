using System.Collections;
using UnityEngine;

/// <summary>
/// Maneja la ventana de mensaje de exito del siguiente paso del reto.
/// </summary>
public class UIMensajesExitoReto : MonoBehaviour
{
	/// <summary>
	/// Referencia al texto del la ventana de exito.
	/// </summary>
	public UILabel LabelExito;

	#region propios

	/// <summary>
	/// Muestra la ventana de exito en el siguiente paso del reto.
	/// </summary>
	public float MostrarExito(string cadena, Color color)
	{
		NGUITools.SetActive(gameObject, true);

		if (LabelExito != null)
		{
			LabelExito.text = cadena;
			LabelExito.color = color;
			// Starts transparent so the tweens fade the text in.
			LabelExito.alpha = 0;
		}

		return UtilidadesNGUI.PlayAllTweens(gameObject, true, true);
	}

	/// <summary>
	/// Desactiva la ventana tras la espera indicada por parámetros.
	/// </summary>
	/// <param name="t">Tiempo a esperar hasta desactivar.</param>
	/// <returns></returns>
	public IEnumerator Desactivar(float t)
	{
		yield return new WaitForSeconds(t);
		NGUITools.SetActive(gameObject, false);
	}

	/// <summary>
	/// Rutina que espera Mostrar el texto
	/// </summary>
	/// <param name="t_anim">tiempo de espera</param>
	/// <param name="t_duracion">tiempo de visionado</param>
	/// <returns></returns>
	public IEnumerator RutinaDurante(float t_anim, float t_duracion)
	{
		// Waits for the show animation plus the display time, then for the hide animation.
		yield return new WaitForSeconds(t_anim + t_duracion);
		yield return new WaitForSeconds(OcultarExito(true));
	}

	/// <summary>
	/// Oculta la ventana de exito en el siguiente paso del reto.
	/// </summary>
	/// <param name="anim"></param>
	/// <returns></returns>
	public float OcultarExito(bool anim)
	{
		// Animates only while active. Otherwise it deactivates at once and returns 0.
		if (anim && gameObject.activeInHierarchy && gameObject.activeSelf)
		{
			float tiempo = UtilidadesNGUI.PlayAllTweens(gameObject, false, false);
			StartCoroutine(Desactivar(tiempo));
			return tiempo;
		}
		else
		{
			NGUITools.SetActive(gameObject, false);
		}
		return 0f;
	}

	/// <summary>
	/// Muestra un mensaje durante un tiempo
	/// </summary>
	/// <param name="cadena">Contenido del mensaje</param>
	/// <param name="color">Color del mensaje </param>
	/// <param name="t_duracion">tiempo de visionado</param>
	/// <returns></returns>
	public float MostrarExitoDurante(string cadena, Color color, float t_duracion)
	{
		float tiempoAnim = MostrarExito(cadena, color);

		StartCoroutine(RutinaDurante(tiempoAnim, t_duracion));

		// Assumes hiding takes as long as showing: 0.5 s × 2 + 2 s = 3 s.
		return (tiempoAnim*2.0f) + t_duracion;
	}
	#endregion
}
