/*
 * Builds the two tournament requests, the list and the reward claim for a finished tournament,
 * each returning the ComunRed.GetDatos enumerator with a JSON callback.
 */
using UnityEngine;
using System.Collections;
using PRINOTRA;
using JsonFx.Json;

public class UtilidadesRedTorneos {
		
	public static IEnumerator GetTorneos( ComunRed.CallbackGen<Torneos.Torneo[]>  callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "torneos");
		form.AddField ("task", "getListado");
				
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Torneos.Torneo[]> (callback));
	}
	
	/// <summary>
	/// The reward arrives in the same ContenidoSobre shape as a shop envelope.
	/// </summary>
	public static IEnumerator RecogerRecomensaTorneo(int idtorneo, ComunRed.CallbackGen<ContenidoSobre> callback) {		
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "torneos");
		form.AddField ("task", "setTorneoFinalizado");
		form.AddField("idtorneo", idtorneo.ToString());
				
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<ContenidoSobre> (callback));
	}

}
