// El estado GUISeleccionarTorneo (GUIRetos.GoTorneos, GUIMenuRival y GUIExtrasFinalReto van a él).
using System.Collections;
using UnityEngine;

/// <summary>
/// Listado de torneos (torneos/getListado): elegir uno para jugar sus retos (pasa a GUIMenuRival con
/// Torneos.TorneoSeleccionado puesto) o recoger el premio de uno acabado (torneos/setTorneoFinalizado).
/// </summary>
public class GUISeleccionarTorneo : GUIEstadoBase
{
	// Celdas de los torneos: cada una con LabelNombre, LabelDescripcion, LabelProgreso, LabelTiempo,
	// BotonJugar y BotonRecoger (sus botones mandan JugarTorneoN / RecogerTorneoN)
	public GameObject[] CeldasTorneos;
	// Etiqueta de "no hay torneos"
	public GameObject LabelSinTorneos;
	// Spinner mientras se pide la lista
	public GameObject Spinner;

	private Torneos.Torneo[] _torneos;
	/// <summary>
	/// One flag guards both the list request and prize collection, so while either is pending the
	/// other is ignored.
	/// </summary>
	private bool _pidiendo = false;

	public override void BeginState()
	{
		base.BeginState();

		// Al volver aquí no se juega ningún torneo hasta elegirlo
		Torneos.LimpiarDatos();
		Retos.LimpiarDatos();

		PedirTorneos();
	}

	private void PedirTorneos()
	{
		if (_pidiendo)
		{
			return;
		}
		_pidiendo = true;
		// With the list cleared, ObtenerTorneo returns null, so play and collect buttons do
		// nothing until the new list arrives.
		_torneos = null;
		NGUITools.SetActive(Spinner, true);
		NGUITools.SetActive(LabelSinTorneos, false);
		foreach (GameObject celda in CeldasTorneos)
		{
			NGUITools.SetActive(celda, false);
		}
		StartCoroutine(UtilidadesRedTorneos.GetTorneos(RecibirTorneos));
	}

	private void RecibirTorneos(ErrorRedBase error, Torneos.Torneo[] torneos)
	{
		_pidiendo = false;
		NGUITools.SetActive(Spinner, false);
		// On error or a null list, the cells stay hidden and _torneos stays null, so no button
		// acts.
		if (error.isOK && torneos != null)
		{
			_torneos = torneos;
			ActualizarCeldas();
		}
		else
		{
			ColaMensajes.EncolarMensajeBasicoServer(error);
		}
	}

	private void ActualizarCeldas()
	{
		// Only the first CeldasTorneos.Length tournaments are shown. Further ones from the server
		// get no cell.
		NGUITools.SetActive(LabelSinTorneos, _torneos.Length == 0);
		for (int i = 0; i < CeldasTorneos.Length; i++)
		{
			GameObject celda = CeldasTorneos[i];
			if (i >= _torneos.Length)
			{
				NGUITools.SetActive(celda, false);
				continue;
			}

			Torneos.Torneo t = _torneos[i];
			NGUITools.SetActive(celda, true);
			foreach (UILabel label in celda.GetComponentsInChildren<UILabel>(true))
			{
				switch (label.name)
				{
					case "LabelNombre":
						label.text = (t.nombre ?? string.Empty).ToUpper();
						break;
					case "LabelDescripcion":
						label.text = t.descripcion ?? string.Empty;
						break;
					case "LabelProgreso":
						label.text = string.Format("{0}/{1}", t.victorias, t.victoriasnecesarias);
						break;
					case "LabelTiempo":
						// Example: 3725 seconds shows "1h 02m". Leftover seconds are dropped.
						label.text = t.segundosrestantes < 0 ? string.Empty : TextoTiempo(t.segundosrestantes);
						break;
				}
			}

			// Acabado: sólo se recoge; abierto: sólo se juega
			Transform jugar = celda.transform.Find("BotonJugar");
			Transform recoger = celda.transform.Find("BotonRecoger");
			if (jugar != null)
			{
				NGUITools.SetActive(jugar.gameObject, !t.finalizado);
			}
			if (recoger != null)
			{
				NGUITools.SetActive(recoger.gameObject, t.finalizado);
			}
		}
	}

	private static string TextoTiempo(long segundos)
	{
		long horas = segundos / 3600;
		long minutos = (segundos % 3600) / 60;
		return string.Format("{0}h {1:00}m", horas, minutos);
	}

	private Torneos.Torneo ObtenerTorneo(int indice)
	{
		if (_torneos != null && indice < _torneos.Length)
		{
			return _torneos[indice];
		}
		return null;
	}

	// Jugar los retos de un torneo: se eligen rivales en GUIMenuRival
	private void JugarTorneo(int indice)
	{
		Torneos.Torneo t = ObtenerTorneo(indice);
		// A finished tournament can only be collected, never played.
		if (t == null || t.finalizado)
		{
			return;
		}
		// Challenge data is cleared before selecting, so the rival menu starts clean for this
		// tournament.
		Retos.LimpiarDatos();
		Torneos.TorneoSeleccionado = t;
		StateManager.Instance.currentState = "GUIMenuRival";
	}

	/// <summary>
	/// These names must match what the buttons send (JugarTorneoN). N counts from 1, the index from
	/// 0.
	/// </summary>
	private void JugarTorneo1() { JugarTorneo(0); }
	private void JugarTorneo2() { JugarTorneo(1); }
	private void JugarTorneo3() { JugarTorneo(2); }

	// Recoger el premio de un torneo acabado
	private void RecogerTorneo(int indice)
	{
		Torneos.Torneo t = ObtenerTorneo(indice);
		// The _pidiendo check stops a second collect request while one is pending.
		if (t == null || !t.finalizado || _pidiendo)
		{
			return;
		}
		_pidiendo = true;
		pnFullScreen.ShowLoading(true);
		StartCoroutine(UtilidadesRedTorneos.RecogerRecomensaTorneo(t.idtorneo, (ErrorRedBase error, ContenidoSobre contenido) =>
		{
			// This must be reset before PedirTorneos, which returns early while _pidiendo is true.
			_pidiendo = false;
			pnFullScreen.ShowLoading(false);
			if (error.isOK)
			{
				ColaMensajes.EncolarMensajeBasico(I18N.GetString("torneo_premio_titulo"), I18N.GetString("torneo_premio_recogido"));
				// The list is reloaded so the collected tournament shows its new state from the
				// server.
				PedirTorneos();
			}
			else
			{
				ColaMensajes.EncolarMensajeBasicoServer(error);
			}
		}));
	}

	private void RecogerTorneo1() { RecogerTorneo(0); }
	private void RecogerTorneo2() { RecogerTorneo(1); }
	private void RecogerTorneo3() { RecogerTorneo(2); }

	private void OnVolver()
	{
		StateManager.Instance.currentState = "GUIRetos";
	}
}
