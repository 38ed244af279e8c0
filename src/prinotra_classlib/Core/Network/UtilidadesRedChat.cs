/*
 * Wraps the chat requests. Every method sends the section held in the shared section field plus
 * its own task, and decodes the reply through ComunRed.GetJSONCallback, whose type argument is
 * inferred from the callback passed in.
 */
using System.Security.Cryptography;
using System.Collections;

using UnityEngine;

using PRINOTRA;
using JsonFx.Json;

public class UtilidadesRedChat : MonoBehaviour
{

    /// <summary>
    /// One value shared by all four requests; changing it moves every chat call to another section.
    /// </summary>
    private static string section = "WorldCup";

    public static IEnumerator SetChatMessage(string mensaje, ComunRed.CallbackGen<string> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", section);
        funcionForm.AddField("task", "addChatMessage");

        funcionForm.AddField("text", mensaje);
        
        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator GetChatMessages(int id, ComunRed.CallbackGen<WorldCupChatViewController.Chat> callback )
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", section);
        funcionForm.AddField("task", "getChatMessages");

        // The id is added with the int overload of AddField, which sends its decimal text.
        funcionForm.AddField("lastIdChatMessage", id);

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// This and GetChatRefreshTimeConfig send nothing beyond the section and the task.
    /// </summary>
    public static IEnumerator GetChatMessageTimeConfig(ComunRed.CallbackGen<WorldCupChatViewController.ChatMensajeTime> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", section);
        funcionForm.AddField("task", "getChatMessageTimeConfig");

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback) );
    }

    public static IEnumerator GetChatRefreshTimeConfig(ComunRed.CallbackGen<WorldCupChatViewController.ChatMensajeRefreshTime> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", section);
        funcionForm.AddField("task", "getChatRefreshTimeConfig");

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback) );
    }

}
