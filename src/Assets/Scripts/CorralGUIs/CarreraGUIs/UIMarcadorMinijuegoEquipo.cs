/*
 * Drives a team-minigame scoreboard. Reset greys every marker, hides the glows and shows the
 * starting score. ActivarMarcador turns one marker and its glow green or red, and ActualizarPuntos
 * formats the score and punches its label. Both return the tween duration so a caller can wait for
 * the animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMarcadorMinijuegoEquipo : MonoBehaviour
{
	public UISprite[] Marcadores;
	public UISprite[] Brillos;
	public UILabel Puntos;

	public void Reset(int puntosIniciales)
	{
		foreach (var item in Marcadores)
		{
			item.spriteName = "marcador-gris";
		}

		foreach (var item in Brillos)
		{
			NGUITools.SetActive(item.gameObject, false);
		}

		ActualizarPuntos(puntosIniciales);
	}

	/// <summary>
	/// The same index is used in Marcadores and Brillos, so the two arrays must line up and be at
	/// least marcador + 1 long.
	/// </summary>
	public float ActivarMarcador(int marcador, bool ganar)
	{
		string colorSprites = ganar ? "marcador-verde" : "marcador-rojo";

		Marcadores[marcador].spriteName = colorSprites;
		Brillos[marcador].spriteName = colorSprites + "-brillo";
		NGUITools.SetActive(Brillos[marcador].gameObject, true);

		float timer = UtilidadesNGUI.PlayAllTweens(Brillos[marcador].gameObject, true, true);

		return timer;
	}

	public float ActualizarPuntos(int puntos)
	{
		string formatted = string.Empty;
		// Falls back to the plain number both when the localized format is missing and when
		// string.Format throws on it.
		if(I18N.ExisteCadena("minijuego_equipo_formato_puntos"))
		{
			try
			{
				formatted = string.Format(I18N.GetString("minijuego_equipo_formato_puntos"), puntos);	
			}
			catch(System.Exception e)
			{
				PRINOTRADebug.LogWarning("UIMarcadorMinijuegoEquipo: Error formateando puntos " + e.Message);
				formatted = puntos.ToString();
			}
		}
		else
		{
			formatted = puntos.ToString();
		}

		Puntos.text = formatted;
		iTween.PunchPosition(Puntos.gameObject, new Vector3(0.5f ,0, 0), 1);
		float timer = UtilidadesNGUI.PlayAllTweens(Puntos.gameObject, true, true);

		return timer;
	}
}
