/*
 * Builds the requests for rival challenges: listing rivals, reading one rival or the boss,
 * fetching and submitting a match, and loading a rival's capture image. Each form starts from
 * ComunRed.GenerarPeticionBase. The enumerator from ComunRed.GetDatos or ComunRed.GetImagen is
 * returned for the caller to run.
 */
using UnityEngine;
using System.Collections;
using PRINOTRA;
using JsonFx.Json;

public class UtilidadesRedRetos {
    
   
    
    public static IEnumerator GetRivales( ComunRed.CallbackGen<Retos.ListaRivales>  callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
			
		form.AddField ("seccion", "retos");
        form.AddField ("task", "getRivales");
        
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Retos.ListaRivales> (callback));
	}
    
    public static IEnumerator GetDetalleRival( int id_rival, int id_juego, ComunRed.CallbackGen<Retos.DetalleRival>  callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
			
		form.AddField ("seccion", "retos");
        form.AddField ("task", "getRival");
        
        form.AddField ("idrival", id_rival.ToString());
        form.AddField ("idjuego", id_juego.ToString());
   
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Retos.DetalleRival> (callback));
	}
	
	/// <summary>
	/// Sent under the carrera section, not retos, though it answers with the same DetalleRival
	/// type.
	/// </summary>
	public static IEnumerator GetDetalleBoss(ComunRed.CallbackGen<Retos.DetalleRival> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		form.AddField("seccion", "carrera");
		form.AddField ("task", "getBoss");
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Retos.DetalleRival>(callback));
	}
	
    public static IEnumerator GetPartido( string id_oponente, string id_juego, ComunRed.CallbackGen<Retos.StatusGetPartido>  callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
			
		form.AddField ("seccion", "retos");
        form.AddField ("task", "getPartido");
        form.AddField("idrival", id_oponente);
        form.AddField ("idjuego", id_juego); 

        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Retos.StatusGetPartido>(callback));
	}
    
    /// <summary>
    /// partido goes out as plain JSON in acciones and the boolean as 1 or 0; resultado and firma
    /// are passed unchanged.
    /// </summary>
    public static IEnumerator SetPartido( int idpartido, string resultado, string firma, Retos.DataSetPartido partido, bool balonalaolla, ComunRed.CallbackGen<Retos.RecompensaPartidoBase>  callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
			
        string json = JsonWriter.Serialize (partido);
        
		form.AddField ("seccion", "retos");
        form.AddField ("task", "setPartido");
        form.AddField ("idpartido", idpartido.ToString());
        form.AddField ("resultado", resultado);
        form.AddField ("firma", firma);
        form.AddField ("acciones", json);
        form.AddField ("balonalaolla", balonalaolla ? 1: 0);
        
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Retos.RecompensaPartidoBase> (callback));
	}
    
	public static IEnumerator GetImagenRival( string rival, string url_cdn, ComunRed.CallbackImagenRed callback) {
		// The image name is the Md5Sum of capturas_ plus the rival id, with .png appended; rival
		// 7, for example, hashes capturas_7.
		string file = ComunRed.Md5Sum("capturas_"+rival)+".png";
		// An empty url_cdn falls back to the configured CDN route. With no config, only a warning
		// is logged and the URL is the file name alone.
		if (string.IsNullOrEmpty(url_cdn)) {
			if (Config.ConfigActual != null) {
				url_cdn = Config.ConfigActual.config.config_cdn_ruta;
			} else {
				PRINOTRADebug.LogWarning("ComunRed:GetImagenRival: No pude obtener configuracion valida del CDN");
			}
		}
		string FinalImageUrl = url_cdn + file;
		return ComunRed.GetImagen( FinalImageUrl , callback);
	}
}
