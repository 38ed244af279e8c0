/*
 * Sends message-box requests to the "mensajes" section and recharge requests to the "amigos"
 * section through ComunRed. Each method returns GetDatos's enumerator, with the callback decoded
 * from JSON. Single messages are identified by both their id and their idmensaje.
 */
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class UtilidadesRedMail
{
    public static IEnumerator GetListaMails(ComunRed.CallbackGen<ListaMensajesMail> callback)
    {
        return ComunRed.GetDatos("mensajes", "getMensajes", ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator SetMailLeido(MensajeMail mail, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "mensajes");
        form.AddField("task", "setLeido");
        form.AddField("id", mail.id.ToString());
        form.AddField("idmensaje", mail.idmensaje.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Uses the same two identifiers as SetMailLeido; only the task differs.
    /// </summary>
    public static IEnumerator BorrarMensaje(MensajeMail mail, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "mensajes");
        form.AddField("task", "setDelMensaje");
        form.AddField("id", mail.id.ToString());
        form.AddField("idmensaje", mail.idmensaje.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// A null categoria leaves the "categoria" field out of the request entirely. A value is sent
    /// as its underlying enum integer, so a member with value 2 becomes "2".
    /// </summary>
    public static IEnumerator BorrarTodos(CategoriasMensajesMail? categoria, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "mensajes");
        form.AddField("task", "setBorrarTodos");
        if (categoria.HasValue)
        {
            form.AddField("categoria", ((int)categoria.Value).ToString());
        }
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// A null token or userid is replaced by an empty string first, so Encrypt always receives a
    /// string. Both are encrypted with CryptoManager.GlobalKey, while ids and the recharge type go
    /// as plain text.
    /// </summary>
    public static IEnumerator NuevasSolicitudesRecarga(string ids, string token, string userid, int _tiporecarga, ComunRed.CallbackGen<Config.DatosCuenta.Credencial> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        token = token == null ? string.Empty : token;
        userid = userid == null ? string.Empty : userid;
        string key = PRINOTRA.CryptoManager.GlobalKey;
        form.AddField("seccion", "amigos");
        form.AddField("task", "setNuevasSolicitudesRecarga");
        form.AddField("identificadores", ids);
        form.AddField("token_fb", PRINOTRA.CryptoManager.Encrypt(token, key));
        form.AddField("user_fb", PRINOTRA.CryptoManager.Encrypt(userid, key));
        form.AddField("tiporecarga", _tiporecarga.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Each list is serialized by JsonFx into a JSON array string, for example ["7","9"], so an
    /// empty list is sent as "[]".
    /// </summary>
    public static IEnumerator AceptarSolicitudesRecarga(List<string> idSolicitudes, List<string> idRecogidas, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "amigos");
        form.AddField("task", "setProcesarPeticiones");
        string sol = JsonWriter.Serialize(idSolicitudes);
        form.AddField("solicitudes", sol);
        string recog = JsonWriter.Serialize(idRecogidas);
        form.AddField("recogidas", recog);
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }
}
