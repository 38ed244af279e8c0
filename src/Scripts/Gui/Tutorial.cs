using System;
using UnityEngine;

/// <summary>
/// Avisos de tutorial que se enseñan una sola vez por jugador (se recuerda en PlayerPrefs).
/// El texto es el mensaje localizado "tutorial_" + evento.
/// </summary>
public class Tutorial
{
    static string Clave(string evento)
    {
        return "Tutorial_" + evento;
    }

    /// <summary>
    /// Si el aviso del evento no se ha enseñado aún, encola un mensaje de confirmación con él y lo marca como visto.
    /// El callback recibe si el jugador ha aceptado.
    /// </summary>
    public static void ShowEventOnceConfirm(string evento, Action<bool> callback)
    {
        // A null or empty event is ignored. Any stored value other than 0 means the notice was
        // already shown.
        if (string.IsNullOrEmpty(evento) || PlayerPrefs.GetInt(Clave(evento), 0) != 0)
        {
            return;
        }
        // It is marked as seen before being queued, so it never shows again even if the message
        // goes unanswered.
        PlayerPrefs.SetInt(Clave(evento), 1);

        // Without Localizacion the title comes from I18N and the body stays null.
        ErrorRedBase mensaje = Config.Localizacion != null
            ? Config.Localizacion.GetMensaje("tutorial_" + evento)
            : new ErrorRedBase { titulo = I18N.GetString("tutorial_" + evento) };

        ColaMensajes.EncolarMensajeConfirmacion(mensaje.titulo, mensaje.mensaje, (aceptado) =>
        {
            if (callback != null)
            {
                callback(aceptado);
            }
        });
    }
}
