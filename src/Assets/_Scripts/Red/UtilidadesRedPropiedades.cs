/*
 * Lists, buys and selects player properties in the "propiedadesgame" section. Each method fills a
 * ComunRed base form and returns GetDatos's enumerator with a JSON-decoded callback.
 */
using System.Collections;
using JsonFx.Json;
using UnityEngine;

public class UtilidadesRedPropiedades
{
    public static IEnumerator GetPropiedades(ComunRed.CallbackGen<PropiedadesJugador> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "propiedadesgame");
        form.AddField("task", "getListado");
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator ComprarPropiedad(int idPropiedad, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "propiedadesgame");
        form.AddField("task", "setComprar");
        form.AddField("idpropiedad", idPropiedad.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Sends the same "idpropiedad" field as ComprarPropiedad but under task setSkin, so the two
    /// requests differ only in the task name.
    /// </summary>
    public static IEnumerator CambiarPropiedad(int idPropiedad, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "propiedadesgame");
        form.AddField("task", "setSkin");
        form.AddField("idpropiedad", idPropiedad.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }
}
