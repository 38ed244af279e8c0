/*
 * Wraps the server's "fans" section calls: each method builds a request naming that section and a
 * task, adds its arguments as text fields, and returns the enumerator from ComunRed.GetDatos with
 * the typed callback wrapped by ComunRed.GetJSONCallback. The two reads that send only section and
 * task use the shorter GetDatos overload, and the rest start from ComunRed.GenerarPeticionBase. No
 * method iterates the enumerator it returns, so the caller has to drive it for the request to run.
 * The reply reaches the caller only through the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UtilidadesRedFans
{
    public static IEnumerator GetInfoFans(ComunRed.CallbackGen<InfoFans> callback)
    {
        return ComunRed.GetDatos("fans", "getFans", ComunRed.GetJSONCallback(callback));
    }
    /// <summary>
    /// The friend code goes into the "codigo" field as given, and the reply is decoded into
    /// ResultadoAgregarFan.
    /// </summary>
    public static IEnumerator AgregarFan(string codigo, ComunRed.CallbackGen<ResultadoAgregarFan> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "fans");
        form.AddField("task", "setAgregarAmigo");
        form.AddField("codigo", codigo.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }
    public static IEnumerator InvitarEmail(string datos, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "fans");
        form.AddField("task", "setEnviarInvitacion");
        form.AddField("email", datos);
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }
    /// <summary>
    /// Both values go out as decimal text under "idfan" and "favorito". No range is checked here,
    /// so favorito 1 is sent as "1" and any other int is passed on unchanged.
    /// </summary>
    public static IEnumerator MarcarFavorito(int id, int favorito, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "fans");
        form.AddField("task", "setMarcarFavorito");
        form.AddField("idfan", id.ToString());
        form.AddField("favorito", favorito.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }
    public static IEnumerator BorrarFan(int id, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "fans");
        form.AddField("task", "setBorrarFan");
        form.AddField("idfan", id.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }
    public static IEnumerator GetDatosFanVisita(int id, ComunRed.CallbackGen<DatosFanVisita> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "fans");
        form.AddField("task", "getVisita");
        form.AddField("idusuario", id.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Unlike the other fields, x is a float, so it is formatted with the invariant culture: 2.5
    /// becomes "2.5" even on a device whose locale writes "2,5". The reply is decoded as an
    /// Inventario.
    /// </summary>
    public static IEnumerator EnviarRegalo(int id, float x, int idMaterial, ComunRed.CallbackGen<Inventario> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "fans");
        form.AddField("task", "setEnviarRegalo");
        form.AddField("idusuario", id.ToString());
        form.AddField("x", x.ToString(System.Globalization.CultureInfo.InvariantCulture));
        form.AddField("idinventario", idMaterial.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator GetInfoRegalos(ComunRed.CallbackGen<InfoRegalos> callback)
    {
        return ComunRed.GetDatos("fans", "getRegalos", ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator SetRecogerRegalo(int id, ComunRed.CallbackGen<ContenidoRegalo> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "fans");
        form.AddField("task", "setRecogerRegalo");
        form.AddField("idregalo", id.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

}
