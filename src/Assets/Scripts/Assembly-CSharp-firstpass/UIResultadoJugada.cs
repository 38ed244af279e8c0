/*
 * Shows the result of one play. Icons are built from the player's skill set and from a mirrored
 * set for the opponent, and the player's base points are later swapped for the bonus points.
 * Mostrar stores the values, activates the object and restarts the MostrarJugada coroutine. That
 * coroutine tweens the panel in, waits, shows the bonus, tweens out and deactivates the object.
 * ConfigurarIconos builds the opponent's play by swapping ataque and defensa. ConfigurarIcono
 * turns a skill set into a texture name under Texturas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIResultadoJugada : MonoBehaviour
{
	public UILabel labelJugador;

	public UILabel labelOponente;

	public UITexture iconoJugador;

	public UITexture iconoOponente;

	public UITweener tweenAnimacion;

	public float tiempoEspera;

	private Config.Jugada _jugada;

	private int _puntosJugadorBase;

	private int _puntosJugadorBonus;

	private int _puntosOponente;

	public void Mostrar(Config.Jugada jugada, int puntosJugadorBase, int puntosJugadorBonus, int puntosOponente)
	{
		_jugada = jugada;
		_puntosJugadorBase = puntosJugadorBase;
		_puntosJugadorBonus = puntosJugadorBonus;
		_puntosOponente = puntosOponente;
		base.gameObject.SetActive(true);
		// Stopping and starting by name means a new call cancels any sequence still running before
		// the new one starts.
		StopCoroutine("MostrarJugada");
		StartCoroutine("MostrarJugada");
	}

	private IEnumerator MostrarJugada()
	{
		ConfigurarIconos();
		labelJugador.text = _puntosJugadorBase.ToString();
		labelOponente.text = _puntosOponente.ToString();
		tweenAnimacion.enabled = true;
		tweenAnimacion.Play(true);
		tweenAnimacion.Reset();
		// Waits for the whole tween, including its delay, before the display phase begins.
		yield return new WaitForSeconds(tweenAnimacion.duration + tweenAnimacion.delay);
		// tiempoEspera is split in halves: the base score shows for the first half and the bonus
		// score for the second.
		yield return new WaitForSeconds(tiempoEspera / 2f);
		labelJugador.text = _puntosJugadorBonus.ToString();
		if (_puntosJugadorBonus > _puntosJugadorBase)
		{
			// The punch plays only when the bonus is higher than the base.
			iTween.PunchScale(labelJugador.gameObject, new Vector3(64f, 64f, 0f), tiempoEspera / 2f);
		}
		yield return new WaitForSeconds(tiempoEspera / 2f);
		tweenAnimacion.Play(false);
		tweenAnimacion.Reset();
		yield return new WaitForSeconds(tweenAnimacion.duration + tweenAnimacion.delay);
		tweenAnimacion.enabled = false;
		// The object hides itself at the end; the next Mostrar call activates it again.
		base.gameObject.SetActive(false);
	}

	private void ConfigurarIconos()
	{
		ConfigurarIcono(_jugada, iconoJugador);
		Config.Jugada jugada = new Config.Jugada();
		// The copy keeps the same length and order, with only ataque and defensa swapped. For
		// example, {"ataque","tecnica"} becomes {"defensa","tecnica"}.
		jugada.habilidades = new string[_jugada.habilidades.Length];
		for (int i = 0; i < _jugada.habilidades.Length; i++)
		{
			string text = _jugada.habilidades[i];
			switch (text)
			{
			case "ataque":
				jugada.habilidades[i] = "defensa";
				break;
			case "defensa":
				jugada.habilidades[i] = "ataque";
				break;
			default:
				jugada.habilidades[i] = text;
				break;
			}
		}
		ConfigurarIcono(jugada, iconoOponente);
	}

	private void ConfigurarIcono(Config.Jugada jugada, UITexture texturaIcono)
	{
		List<string> list = new List<string>();
		// The fixed order sets the order of parts in the name whatever the order of habilidades,
		// and a skill repeated in habilidades counts once. For example,
		// {"tecnica","ataque","ataque"} gives "at_tc" and loads "Texturas/at_tc".
		string[] array = new string[4]
		{
			"ataque",
			"defensa",
			"velocidad",
			"tecnica"
		};
		string[] array2 = array;
		foreach (string habilidad in array2)
		{
			string[] array3 = Array.FindAll(jugada.habilidades, (string obj) => obj == habilidad);
			if (array3.Length <= 0)
			{
				continue;
			}
			switch (habilidad)
			{
			case "ataque":
				list.Add("at");
				break;
			case "defensa":
				list.Add("df");
				break;
			case "velocidad":
				list.Add("vl");
				break;
			case "tecnica":
				list.Add("tc");
				break;
			}
		}
		if (list.Count > 0)
		{
			string path = string.Join("_", list.ToArray());
			texturaIcono.mainTexture = Resources.Load<Texture2D>("Texturas/" + path);
		}
		else
		{
			// A skill set with none of the four known skills clears the icon.
			texturaIcono.mainTexture = null;
		}
	}
}
