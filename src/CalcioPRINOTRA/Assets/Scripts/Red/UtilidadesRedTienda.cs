/*
 * Builds the shop requests: object and envelope lists, purchases of objects, packs and envelopes,
 * the money or shield catalogs, in-app purchase validation and cancellation, and item upgrades.
 * Calls with no extra fields use the short ComunRed.GetDatos(section, task, callback) overload.
 * The rest fill a WWWForm from ComunRed.GenerarPeticionBase. Every method returns the GetDatos
 * enumerator wrapped with a JSON callback for its answer type.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;
using System.Collections.Generic;

public class UtilidadesRedTienda {
    /// <summary>
    /// No-argument form of the object list; the paged overload below adds page and category.
    /// </summary>
    public static IEnumerator GetObjetosTienda(ComunRed.CallbackGen<Tienda> callback) {
        return ComunRed.GetDatos ("tienda", "getObjetos", ComunRed.GetJSONCallback<Tienda> (callback));
    }
    
    /// <summary>
    /// page is zero-based here and sent plus one, so page 0 asks for page 1; the slot enum goes out
    /// as its integer value.
    /// </summary>
    public static IEnumerator GetObjetosTienda(int page, EInventarioSlot idcategory, ComunRed.CallbackGen<Tienda> callback) {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "tienda");
        form.AddField ("task", "getObjetos");
        form.AddField ("page", page + 1);
		form.AddField ("categoryid", (int) idcategory);
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Tienda> (callback));
    }
    
    public static IEnumerator GetListaSobres(ComunRed.CallbackGen<Tienda> callback) {
        return ComunRed.GetDatos ("tienda", "getSobres", ComunRed.GetJSONCallback<Tienda> (callback));
    }
    
    public static IEnumerator ActualizarObjetosConEscudos(ComunRed.CallbackGen<Tienda> callback) {
        return ComunRed.GetDatos ("tienda", "setRecargarObjetos", ComunRed.GetJSONCallback<Tienda> (callback));
    }
    
    public static IEnumerator ComprarObjetoTienda(int idObjeto, ComunRed.CallbackGen<ResultadoCompraItem> callback){
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "tienda");
		form.AddField ("task", "setComprarObjeto");
        form.AddField ("idobjeto", idObjeto.ToString());
		
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<ResultadoCompraItem> (callback));
	}
    
    /// <summary>
    /// The ids go out as one JSON array, e.g. [3,5]; a null list throws at ToArray.
    /// </summary>
    public static IEnumerator ComprarObjetosBatch (List<int> idsObjeto, ComunRed.CallbackGen<Item[]> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase ();

        form.AddField ("seccion", "tienda");
        form.AddField ("task", "buyObjectsInBulk");
        form.AddField ("objects", JsonFx.Json.JsonWriter.Serialize (idsObjeto.ToArray()));

        return ComunRed.GetDatos (form, ComunRed.GetJSONCallback<Item[]> (callback));
    }
    
    /// <summary>
    /// The envelope id is sent as text; the answer is the envelope contents.
    /// </summary>
    public static IEnumerator ComprarSobre(int idSobre, ComunRed.CallbackGen<ContenidoSobre> callback){
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "tienda");
		form.AddField ("task", "setComprarSobre");
        form.AddField ("idsobre", idSobre.ToString());
		
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<ContenidoSobre> (callback));
	}
    
    /// <summary>
    /// dinero picks the credit catalog when true and the shield catalog when false; SetCompra uses
    /// the same switch for its task.
    /// </summary>
    public static IEnumerator GetCatalogo(bool dinero, ComunRed.CallbackGen<CambioPaquete[]> callback) {
        return ComunRed.GetDatos ("tienda", dinero ? "getCatalogoCreditos" : "getCatalogoEscudos", ComunRed.GetJSONCallback<CambioPaquete[]> (callback));
    }
    
    public static IEnumerator SetCompra(bool dinero, string id_producto, ComunRed.CallbackGen<Tienda.Transaccion> callback) {
		
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "tienda");
		form.AddField ("task", dinero ? "setCompraCreditos": "setCompraEscudos");
		form.AddField ("idproducto", id_producto);
        
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Tienda.Transaccion> (callback));
	}
	
	/// <summary>
	/// idtransaccion and estado go as integers, and the receipt goes both as recibo, in UTF-8, and
	/// as receiptdata, alongside the firma string.
	/// </summary>
	public static IEnumerator ValidarCompra(int idtransaccion, string recibo, string receipt, string firma, int estado, ComunRed.CallbackGen<string> callback) {
		
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "tienda");
		form.AddField ("task", "validarCompra");
		form.AddField ("idtransaccion", idtransaccion);
		form.AddField ("estado", estado);
		form.AddField ("recibo", recibo, System.Text.Encoding.UTF8);
		form.AddField ("firma", firma);
		form.AddField ("receiptdata", receipt);
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<string> (callback));
	}
	
	public static IEnumerator CancelarCompra(int idtransaccion, string errorcompra, ComunRed.CallbackGen<string> callback) {
		
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "tienda");
		form.AddField ("task", "cancelarCompra");
		form.AddField ("idtransaccion", idtransaccion);
		// A null error text is sent as an empty string.
		form.AddField ("errorcompra", errorcompra == null ? string.Empty : errorcompra);		
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<string> (callback));
	}
    
    /// <summary>
    /// The item is named by its id and the upgrade list is serialized to JSON under mejoras; a null
    /// objeto throws when its id is read.
    /// </summary>
    public static IEnumerator MejorarObjeto(Item objeto, List<DatoIncremento> lst, ComunRed.CallbackGen<Item> callback) {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "tienda");
        form.AddField("task", "mejorarObjeto");
        form.AddField("idmiobjeto", objeto.id.ToString());
        string json = JsonWriter.Serialize(lst);
        form.AddField("mejoras", json);
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Item>(callback));
    }
    
    public static IEnumerator GetPacks(ComunRed.CallbackGen<Tienda> callback) {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField ("seccion", "tienda");
        form.AddField ("task", "getPacks");
        return ComunRed.GetDatos (form, ComunRed.GetJSONCallback<Tienda> (callback));
    }

    public static IEnumerator ComprarPack(int id, float potencia, ComunRed.CallbackGen<PackTienda> callback) {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
        
		form.AddField ("seccion", "tienda");
		form.AddField ("task", "setComprarPack");
        form.AddField ("idpack", id.ToString());
		// InvariantCulture keeps a dot as the decimal mark, so 1.5 goes out as 1.5 in every
		// locale.
		form.AddField ("potencia", potencia.ToString(System.Globalization.CultureInfo.InvariantCulture));
		
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<PackTienda> (callback));
    }

}
