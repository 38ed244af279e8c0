/*
 * Drives the results screen after a career minigame: the rows of statistic labels and a totals
 * row, a header for the current job, the reward block, and a friends ranking panel. UpdateRanking
 * stores a positive score as a record, then either fills the ranking from the career data or shows
 * the Facebook login panel with the player's own record. Each panel method enables one of the
 * Facebook, Ranking and LoadingRanking objects and disables the others. The LoginFacebook
 * coroutine logs in, fetches user info and friends, links the account on the server, and calls
 * UpdateRanking again to redraw. The play and back buttons forward to the current state object by
 * message.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class ResultadosMinijuego : MonoBehaviour
{
	[Serializable]
	public class EstadisticasResultadosMinijuego
	{
		public GameObject go;
		public UILabel lbTitulo;
		public UILabel lbCantidad;
		public UILabel lbValor;
	}

	[Serializable]
	public class EntradaRankingResultadosMinijuego
	{
		public GameObject go;
		public UILabel lbPuesto;
		public UIRemoteTexture txFoto;
		public UILabel lbNombre;
		public UILabel lbPuntuacion;
	}

	public UILabel lbTitulo;
	public UISprite spIconoTrabajo;
	public UILabel lbCosteEnergia;
	public UIBloqueRecompensas blRecompensas;

	public GameObject Ranking;
	public GameObject Facebook;
	public GameObject LoadingRanking;
	private bool pantallaLoginMostrada;

	public UILabel lbMiPuntuacion;
	public EntradaRankingResultadosMinijuego[] EntradasRanking;
	public Color cMiColorRanking;
	public Texture2D imgDefaultFacebook;

	public EstadisticasResultadosMinijuego[] Estadisticas;
	public EstadisticasResultadosMinijuego EstadisticasTotales;

	/// <summary>
	/// Sets alpha to the start value at once, so the widget stays at that alpha during the delay.
	/// iTween then tweens a plain number from start to end on the widget's GameObject, and the
	/// onupdate callback writes each value into alpha.
	/// </summary>
	private void FadeInWidget(UIWidget widget, float delay, float from, float to, float duration)
	{
		widget.alpha = from;

		Hashtable ht = new Hashtable();
		ht["from"] = from;
		ht["to"] = to;
		ht["delay"] = delay;
		ht["time"] = duration;
		ht["onupdate"] = new Action<object>((x)=> { widget.alpha = (float)x; });
		iTween.ValueTo(widget.gameObject, ht);
	}

	/// <summary>
	/// The totals title is never cleared, and row titles are cleared only when full is true, so by
	/// default the labels keep their titles and lose their values.
	/// </summary>
	public void Clear(bool full = false)
	{
		EstadisticasTotales.lbCantidad.text = string.Empty;
		EstadisticasTotales.lbValor.text = string.Empty;
		foreach (var est in Estadisticas)
		{
			if (full)
			{
				est.lbTitulo.text = string.Empty;
			}
			est.lbCantidad.text = string.Empty;
			est.lbValor.text = string.Empty;
		}
	}

	public void SetCabeceraActual()
	{
		var t = DatosJugador.Jugador.carrera.getTrabajoActual();
		lbTitulo.text = I18N.GetString("carrera_tipo_" + Carrera.GetTipoString(t.tipo)).ToUpper();
		spIconoTrabajo.spriteName = "ico-" + Carrera.GetTipoString(t.tipo);
	}

	/// <summary>
	/// An index past the end of Estadisticas is ignored. A null quantity is shown as empty text.
	/// The fade runs only when animDelay is above zero; at zero the labels keep whatever alpha they
	/// already had.
	/// </summary>
	public void UpdateMarcador(int indice, string titulo, string valor, string cantidad, float animDelay = 0f, float animDuration = 1f)
	{
		if (indice >= Estadisticas.Length) { return; }
		Estadisticas[indice].lbTitulo.text = titulo;
		Estadisticas[indice].lbValor.text = valor;
		Estadisticas[indice].lbCantidad.text = (cantidad==null)?string.Empty:cantidad;
		if (animDelay > 0f)
		{
			FadeInWidget(Estadisticas[indice].lbTitulo, animDelay, 0f, 1f, animDuration);
			FadeInWidget(Estadisticas[indice].lbValor, animDelay, 0f, 1f, animDuration);
			FadeInWidget(Estadisticas[indice].lbCantidad, animDelay, 0f, 1f, animDuration);
		}
	}

	/// <summary>
	/// Keeps the row's existing title but still fades it in together with the new value and
	/// quantity.
	/// </summary>
	public void UpdateMarcador(int indice, string nuevoValor, string nuevaCantidad = null, float animDelay = 0f, float animDuration = 1f)
	{
		if (indice >= Estadisticas.Length) { return; }
		Estadisticas[indice].lbValor.text = nuevoValor;
		Estadisticas[indice].lbCantidad.text = (nuevaCantidad == null) ? string.Empty : nuevaCantidad;
		if (animDelay > 0f)
		{
			FadeInWidget(Estadisticas[indice].lbTitulo, animDelay, 0f, 1f, animDuration);
			FadeInWidget(Estadisticas[indice].lbValor, animDelay, 0f, 1f, animDuration);
			FadeInWidget(Estadisticas[indice].lbCantidad, animDelay, 0f, 1f, animDuration);
		}
	}

	public void SetTotales(string totalValor, string totalCantidad = null, float animDelay = 0f, float animDuration = 1f)
	{
		EstadisticasTotales.lbCantidad.text = (totalCantidad == null)?string.Empty:totalCantidad;
		EstadisticasTotales.lbValor.text = totalValor;
		if (animDelay > 0f)
		{
			FadeInWidget(EstadisticasTotales.lbTitulo, animDelay, 0f, 1f, animDuration);
			FadeInWidget(EstadisticasTotales.lbCantidad, animDelay, 0f, 1f, animDuration);
			FadeInWidget(EstadisticasTotales.lbValor, animDelay, 0f, 1f, animDuration);
		}
	}

	/// <summary>
	/// A score of zero or less is not stored, so LoginFacebook calls this with 0 only to redraw the
	/// panel.
	/// </summary>
	public void UpdateRanking(int nuevoValor)
	{
		if (nuevoValor > 0)
		{
			DatosJugador.Jugador.carrera.AlmacenarRecords(nuevoValor);
		}

		if (Config.Cuenta.hasCredencial(Config.DatosCuenta.CredencialesConocidas.facebook))
		{
			ShowRankingAmigos();
		}
		else
		{
			ShowLoginFacebook();
		}
	}

	/// <summary>
	/// A ranking entry with an empty idfacebook is the player's own. Slots are filled in list
	/// order. When the last slot is reached before the player has appeared, a friend is not placed
	/// there, so that slot is kept for the player. Example: with 5 slots and the player at list
	/// index 7, slots 0 to 3 hold friends, the loop stops at slot 4, and slot 4 shows the player
	/// with rank 8.
	/// </summary>
	public void ShowRankingAmigos()
	{
		NGUITools.SetActive(Facebook, false);
		NGUITools.SetActive(Ranking, true);
		NGUITools.SetActive(LoadingRanking, false);

		var lu = DatosJugador.Jugador.carrera.GetRanking();
		int pos = 0;
		bool yoenlista = false;
		var tipoActual = DatosJugador.Jugador.carrera.getTrabajoActual().tipo;
		if (lu != null)
		{
			foreach (var user in lu)
			{
				if (pos >= EntradasRanking.Length) { break; }

				if (pos == EntradasRanking.Length - 1 && !yoenlista && !string.IsNullOrEmpty(user.idfacebook)) { break; }
				if (string.IsNullOrEmpty(user.idfacebook)) { yoenlista = true; }
				RellenarRanking(pos, user, user.GetRecord(tipoActual));
				++pos;
			}
		}

		if (!yoenlista && pos < EntradasRanking.Length)
		{
			var propio = (lu != null)? lu.Find(obj => { return string.IsNullOrEmpty(obj.idfacebook); }) : null;
			if (propio != null)
			{
				int posicion = lu.IndexOf(propio);
				RellenarRanking(pos, posicion, propio.GetRecord(tipoActual));
			}
			else
			{
				// The player is not in the list, so the row shows rank Count+1 with 0 points. With
				// no list it shows rank pos+1.
				RellenarRanking(pos, (lu != null)?lu.Count:pos, 0);
			}
			++pos;
		}

		// Hides the slots that are left over, so short lists do not show stale rows.
		for (int i = pos; i < EntradasRanking.Length; i++)
		{
			NGUITools.SetActive(EntradasRanking[i].go, false);
		}
	}

	/// <summary>
	/// The rank label is the slot number plus one, which matches list order because the caller
	/// fills slots in sequence. The default texture and an empty name are set first, so a
	/// placeholder shows until the remote picture and the asynchronous name arrive. The name
	/// callback captures pos and writes into that slot later.
	/// </summary>
	void RellenarRanking(int pos, AmigoCarrera amigo, int puntuacion)
	{
		NGUITools.SetActive(EntradasRanking[pos].go, true);
		EntradasRanking[pos].lbPuesto.text = (pos + 1).ToString();
		EntradasRanking[pos].lbPuntuacion.text = ToPuntos(puntuacion);
		EntradasRanking[pos].lbNombre.text = string.Empty;

		EntradasRanking[pos].txFoto.GetComponent<UITexture>().mainTexture = imgDefaultFacebook;

		if (!string.IsNullOrEmpty(amigo.idfacebook))
		{
			MonoSingleton<PRINOTRAFacebookManager>.Instance.GetFullName(amigo.idfacebook,
				(nombre) =>
				{
					EntradasRanking[pos].lbNombre.text = nombre;
				});
			EntradasRanking[pos].txFoto.LoadTextureSinVersionSinCache(amigo.GetProfileURL(), amigo.GetImageURL());
			ColorearLabels(pos, false);
		}
		else
		{
			// The player's own entry has no Facebook id, so a temporary AmigoCarrera is built from
			// the stored Facebook credential to get the name and the picture URLs.
			var credfb = Config.Cuenta.GetCredencial(Config.DatosCuenta.CredencialesConocidas.facebook);
			var amigoYo = new AmigoCarrera { idfacebook = credfb.id };
			MonoSingleton<PRINOTRAFacebookManager>.Instance.GetFullName(amigoYo.idfacebook,
			(nombre) =>
			{
				EntradasRanking[pos].lbNombre.text = nombre;
			});
			EntradasRanking[pos].txFoto.LoadTextureSinVersionSinCache(amigoYo.GetProfileURL(), amigoYo.GetImageURL());
			ColorearLabels(pos, true);
		}
	}

	/// <summary>
	/// Used for the player's row when it sits past the visible slots, so the rank shown is the real
	/// list position plus one, not the slot number.
	/// </summary>
	void RellenarRanking(int pos, int posicion, int puntuacion)
	{
		NGUITools.SetActive(EntradasRanking[pos].go, true);
		EntradasRanking[pos].lbPuesto.text = (posicion + 1).ToString();
		EntradasRanking[pos].lbPuntuacion.text = ToPuntos(puntuacion);
		EntradasRanking[pos].lbNombre.text = string.Empty;

		EntradasRanking[pos].txFoto.GetComponent<UITexture>().mainTexture = imgDefaultFacebook;

		var credfb = Config.Cuenta.GetCredencial(Config.DatosCuenta.CredencialesConocidas.facebook);
		var amigoYo = new AmigoCarrera { idfacebook = credfb.id };
		EntradasRanking[pos].txFoto.LoadTextureSinVersionSinCache(amigoYo.GetProfileURL(), amigoYo.GetImageURL());
		MonoSingleton<PRINOTRAFacebookManager>.Instance.GetFullName(amigoYo.idfacebook,
		(nombre) =>
		{
			EntradasRanking[pos].lbNombre.text = nombre;
		});
		ColorearLabels(pos, true);
	}

	/// <summary>
	/// Highlights the player's row with cMiColorRanking and resets every other row to white, since
	/// slots are reused between redraws.
	/// </summary>
	void ColorearLabels(int pos, bool mio)
	{
		EntradasRanking[pos].lbPuesto.color = (mio)?cMiColorRanking:Color.white;
		EntradasRanking[pos].lbPuntuacion.color = (mio) ? cMiColorRanking : Color.white;
		EntradasRanking[pos].lbNombre.color = (mio) ? cMiColorRanking : Color.white;
	}

	public void ShowLoginFacebook()
	{
		NGUITools.SetActive(Facebook, true);
		NGUITools.SetActive(Ranking, false);
		NGUITools.SetActive(LoadingRanking, false);

		// Uses the record without a job type, unlike the ranking, which reads each user's record
		// for the current job type.
		var puntuacion = DatosJugador.Jugador.carrera.GetRecord();
		lbMiPuntuacion.text = ToPuntos(puntuacion);
	}

	public void ShowRecompensas(RecompensaTrabajo recompensa)
	{
		blRecompensas.Configurar(recompensa, true, 0f, 0f);
	}

	public void ShowRecompensas(RecompensaTrabajo recompensa, bool forceHide, float animDelay, float interDelay)
	{
		blRecompensas.Configurar(recompensa, forceHide, animDelay, interDelay);
	}

	private string ToPuntos(int valor)
	{
		// The N0 format adds thousands separators for the current culture, e.g. 12345 becomes
		// "12,345" under en-US, and the result is placed into the localized points template.
		return string.Format(I18N.GetString("minijuego_equipo_formato_puntos"), valor.ToString("N0"));
	}

	public void OnJugar()
	{
		StateManager.Instance.GetStateObject(StateManager.Instance.currentState).SendMessage("OnJugar");
	}

	public void OnVolver()
	{
		StateManager.Instance.GetStateObject(StateManager.Instance.currentState).SendMessage("OnVolver");
	}

	/// <summary>
	/// Resets the flag so each button press may open the login screen again.
	/// </summary>
	public void OnFacebookLogin()
	{
		pantallaLoginMostrada = false;
		StartCoroutine(LoginFacebook());
	}

	IEnumerator LoginFacebook()
	{
		NGUITools.SetActive(Facebook, false);
		NGUITools.SetActive(Ranking, false);
		NGUITools.SetActive(LoadingRanking, true);

		var datosfacebook = Config.Cuenta.GetCredencial(Config.DatosCuenta.CredencialesConocidas.facebook);

		// The login flow runs only when no Facebook credential is stored, the platform supports
		// Facebook, and the login screen has not been shown in this attempt; otherwise the
		// coroutine goes straight to the final redraw.
		if (datosfacebook == null
			&& PRINOTRAFacebookManager.Supported
			&& !pantallaLoginMostrada)
		{
			var fb = PRINOTRAFacebookManager.Instance;
			pantallaLoginMostrada = true;

			if (!fb.IsSessionValid)
			{
				// StartLogin returns an enumerator that is stepped by hand, yielding each of its
				// values, so this coroutine waits for the whole login.
				var fb_login = fb.StartLogin(false, true);
				if (fb_login != null)
				{
					while (fb_login.MoveNext())
					{
						yield return fb_login.Current;
					}
				}

				if (fb.Status != PRINOTRAFacebookManager.AuthStatus.LOGGED_IN)
				{
					// ERROR! No le puedes hacer login
					NGUITools.SetActive(LoadingRanking, false);
					NGUITools.SetActive(Facebook, true);
					yield break;
				}
			}

			if (!fb.UserInfoAvailable)
			{
				fb.RequestUserInfo();
			}

			// Polls once per frame until the user info arrives or the request reports failure.
			while (!fb.UserInfoAvailable && !fb.UserInfoFailed)
			{
				yield return new WaitForEndOfFrame();
			}

			if (!fb.UserInfoAvailable)
			{
				NGUITools.SetActive(LoadingRanking, false);
				NGUITools.SetActive(Facebook, true);
				yield break;
			}

			List<string> lstAmigos = null;
			bool obtenidoAmigos = false;
			// The callback sets the flag even on failure, so the wait below always ends; on
			// failure lstAmigos stays null and is passed on as is.
			fb.GetFriendInfo(
				(bool sucess, PRINOTRAFacebookManager.FriendInfo[] friends) =>
				{
					if (sucess)
					{
						lstAmigos = new List<string>();
						foreach (var friend in friends)
						{
							Debug.Log("Tienes un amigo llamado " + friend.name);
							lstAmigos.Add(friend.id);
						}
					}
					obtenidoAmigos = true;
				});
			while (!obtenidoAmigos)
			{
				yield return new WaitForEndOfFrame();
			}
			// The linking runs as its own coroutine and is not awaited, so this coroutine goes on
			// to the redraw at the end at once, and the callback redraws again when the server
			// answers.
			StartCoroutine(
					UtilidadesRedRegistro.EnlazarCuentaFacebookCarrera(fb.AuthToken,
					lstAmigos,
					fb.UserId,
					(ErrorRedBase error, UtilidadesRedRegistro.CredencialesFacebookDesdeCarrera nuevaCredencial) =>
				{
					if (!error.isOK)
					{
						ColaMensajes.EncolarMensajeBasicoServer(error);
						// On error code -11 the Facebook session is also closed.
						if (error.codigo == -11)
						{
							fb.Logout();
						}
					}
					else
					{
						if (nuevaCredencial != null
							&& nuevaCredencial.credenciales != null)
						{
							// The stored credential is replaced only when the server returns one.
							Config.Cuenta.ActualizarCredencial(nuevaCredencial.credenciales);
						}

						DatosJugador.Jugador.carrera.amigos = nuevaCredencial.amigos;
					}
					// Redraws the panel after the link attempt, whether it succeeded or failed.
					UpdateRanking(0);
				}));
		}
		UpdateRanking(0);
	}
}
