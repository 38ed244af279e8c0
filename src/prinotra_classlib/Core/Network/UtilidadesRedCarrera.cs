/*
 * Builds the requests for the career section. Each method takes the common form from
 * ComunRed.GenerarPeticionBase, adds the "carrera" section, a task name and its own fields, and
 * hands the form to ComunRed.GetDatos with a GetJSONCallback that turns the reply text into the
 * typed result. The form is built when the method is called, but the request is only sent once the
 * caller runs the returned IEnumerator as a coroutine. The callback is reached only when the
 * server reports status 0 or the request fails.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRINOTRA;
using JsonFx.Json;

public class UtilidadesRedCarrera
{
	public static IEnumerator GetCarreraCompleta(List<string> lstAmigos, ComunRed.CallbackGen<Carrera> callback)
	{
		WWWForm funcionForm = ComunRed.GenerarPeticionBase();
		funcionForm.AddField("seccion", "carrera");
		funcionForm.AddField("task", "getListado");

		if (lstAmigos != null) // Si hay amigos, pasamos lista de facebook
		{
			// A null list leaves idamigos out entirely; an empty list is still serialized and sent
			// as a JSON array.
			string amigosFace = JsonFx.Json.JsonWriter.Serialize(lstAmigos);
			funcionForm.AddField("idamigos", amigosFace);
		}

		return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback<Carrera>(callback));
	}

	public static IEnumerator AsignarTrabajos(List<Carrera.TiposTrabajo> trabajos, ComunRed.CallbackGen<string> callback)
	{
		WWWForm funcionForm = ComunRed.GenerarPeticionBase();

		funcionForm.AddField("seccion", "carrera");
		funcionForm.AddField("task", "setAsignarTrabajos");

		// The whole list of work types goes out as one JSON string in the trabajos field.
		string strTrabajos = JsonFx.Json.JsonWriter.Serialize(trabajos);
		funcionForm.AddField("trabajos", strTrabajos);

		return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback<string>(callback));
	}

	public static IEnumerator IniciarTrabajo(int indice, string extra, ComunRed.CallbackGen<string> callback)
	{
		WWWForm funcionForm = ComunRed.GenerarPeticionBase();

		funcionForm.AddField("seccion", "carrera");
		funcionForm.AddField("task", "iniciarTrabajo");
		funcionForm.AddField("indice", indice.ToString());
		
		// extra is sent only when it has text, so both null and "" leave the field out.
		if ( !string.IsNullOrEmpty(extra) )
			funcionForm.AddField("extra", extra.ToString());
			
		return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback<string>(callback));
	}

	public static IEnumerator PuntuarTrabajo(int indice, int nuevaPuntuacion, int puntuacionTotal, ComunRed.CallbackGen<RecompensaTrabajo> callback)
	{
		WWWForm funcionForm = ComunRed.GenerarPeticionBase();

		funcionForm.AddField("seccion", "carrera");
		funcionForm.AddField("task", "setTrabajo");
		funcionForm.AddField("indice", indice.ToString());

		// Both scores are encrypted with the same global key before they are sent, while indice
		// stays plain text.
		string serverkey = CryptoManager.GlobalKey;
		funcionForm.AddField("puntuacion", CryptoManager.Encrypt(nuevaPuntuacion.ToString(), serverkey));
		funcionForm.AddField("puntuaciontotal", CryptoManager.Encrypt(puntuacionTotal.ToString(), serverkey));

		return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback<RecompensaTrabajo>(callback));
	}

	/// <summary>
	/// Uses the same setTrabajo task as PuntuarTrabajo, but sends acelerar=1 in place of the two
	/// encrypted scores.
	/// </summary>
	public static IEnumerator CompletarDescanso(int indice, ComunRed.CallbackGen<RecompensaTrabajo> callback)
	{
		WWWForm funcionForm = ComunRed.GenerarPeticionBase();

		funcionForm.AddField("seccion", "carrera");
		funcionForm.AddField("task", "setTrabajo");
		funcionForm.AddField("indice", indice.ToString());
		funcionForm.AddField("acelerar", "1");

		return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback<RecompensaTrabajo>(callback));
	}

	/// <summary>
	/// Sends nothing beyond the base form, the section and the task, and reads the reply as a
	/// ResolucionJornada.
	/// </summary>
	public static IEnumerator RecogerRecompensas(ComunRed.CallbackGen<ResolucionJornada> callback)
	{
		WWWForm funcionForm = ComunRed.GenerarPeticionBase();

		funcionForm.AddField("seccion", "carrera");
		funcionForm.AddField("task", "setRecogerRecompensasTrabajos");

		return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback<ResolucionJornada>(callback));
	}

	public static IEnumerator DesbloquearDia(ComunRed.CallbackGen<string> callback)
	{
		WWWForm funcionForm = ComunRed.GenerarPeticionBase();

		funcionForm.AddField("seccion", "carrera");
		funcionForm.AddField("task", "setSaltarDia");

		return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback<string>(callback));
	}

	public static IEnumerator GetTrabajoFinal(ComunRed.CallbackGen<Retos.StatusGetPartido> callback)
	{
		WWWForm funcionForm = ComunRed.GenerarPeticionBase();

		funcionForm.AddField("seccion", "carrera");
		funcionForm.AddField("task", "getTrabajoFinal");

		return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback<Retos.StatusGetPartido>(callback));
	}

	public static IEnumerator SetTrabajoFinal(string resultado, string firma, Retos.DataSetPartido partido, 
		bool balonalaolla,
		ComunRed.CallbackGen<ResolucionPartidoCarrera> callback)
	{
		WWWForm funcionForm = ComunRed.GenerarPeticionBase();

		// The match data is serialized to JSON and sent as acciones, next to the result and
		// signature strings given by the caller.
		string serializePartido = JsonFx.Json.JsonWriter.Serialize(partido);

		funcionForm.AddField("seccion", "carrera");
		funcionForm.AddField("task", "setTrabajoFinal");
		funcionForm.AddField("acciones",serializePartido);
		funcionForm.AddField("resultado", resultado);
		funcionForm.AddField("firma", firma);
		// The bool goes out as the integer 1 or 0.
		funcionForm.AddField("balonalaolla", balonalaolla?1:0);

		return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback<ResolucionPartidoCarrera>(callback));
	}
}
