/*
 * Sends player-related requests to the server through ComunRed, covering skills, resources,
 * appearance, name and the shop refills. Each method fills a form from
 * ComunRed.GenerarPeticionBase with a section, a task and its arguments, or uses the shorter
 * GetDatos overload for reads that need only section and task. It then returns the enumerator,
 * with the callback decoded from JSON. The section is chosen per call, so methods here target
 * "skills", "home", "tienda" or "personalizacion".
 */
using System.Collections;
using JsonFx.Json;
using UnityEngine;

public class UtilidadesRedJugador
{
    public static IEnumerator GetHabilidades(ComunRed.CallbackGen<Jugador_Habilidades> callback)
    {
        return ComunRed.GetDatos("skills", "getUsuario", ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// The whole Jugador_Habilidades object is serialized with JsonFx and sent as one JSON string
    /// in the "puntos" field. Every field the serializer writes reaches the server, not just the
    /// ones that changed.
    /// </summary>
    public static IEnumerator SetPuntosHabilidades(Jugador_Habilidades incremento, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        string puntos = JsonWriter.Serialize(incremento);
        form.AddField("seccion", "skills");
        form.AddField("task", "setPuntos");
        form.AddField("puntos", puntos);
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator GetRecursos(ComunRed.CallbackGen<Jugador_Recursos> callback)
    {
        return ComunRed.GetDatos("home", "getRecursos", ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// AddBinaryData makes this a multipart upload: the bytes go as a file part named "contenido"
    /// with file name "contenido.png" and MIME type image/png. To match that type, the bytes have
    /// to be PNG-encoded.
    /// </summary>
    public static IEnumerator SetCapturaPersonaje(byte[] bytes, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "home");
        form.AddField("task", "setCapturaPersonaje");
        form.AddBinaryData("contenido", bytes, "contenido.png", "image/png");
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Both refills go to the "tienda" section, not to a player section.
    /// </summary>
    public static IEnumerator RecargaEnergia(ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "tienda");
        form.AddField("task", "setRecargaEnergia");
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator RecargaTickets(ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "tienda");
        form.AddField("task", "setRecargaTickets");
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator GetFisico(ComunRed.CallbackGen<Jugador_Fisico> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "home");
        form.AddField("task", "getFisico");
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator SetNombre(string nombre, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "personalizacion");
        form.AddField("task", "setCambiarNombre");
        form.AddField("nuevonombre", nombre);
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// These ints use WWWForm's int overload of AddField, which sends each value as its decimal
    /// text.
    /// </summary>
    public static IEnumerator SetCambiarAspecto(int cabeza, int pelo, int barba, int piel, int colorpelo, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "personalizacion");
        form.AddField("task", "setCambiarAspecto");
        form.AddField("cabeza", cabeza);
        form.AddField("pelo", pelo);
        form.AddField("barba", barba);
        form.AddField("piel", piel);
        form.AddField("colorpelo", colorpelo);
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// The six counts are sent as separate fields, and the reply is decoded as the resulting
    /// Jugador_Habilidades.
    /// </summary>
    public static IEnumerator RedistPuntos(int ataque, int defensa, int velocidad, int tecnica, int energia, int phabilidad, ComunRed.CallbackGen<Jugador_Habilidades> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "personalizacion");
        form.AddField("task", "setRedistribuirPuntosHabilidad");
        form.AddField("ataque", ataque);
        form.AddField("defensa", defensa);
        form.AddField("velocidad", velocidad);
        form.AddField("tecnica", tecnica);
        form.AddField("energia", energia);
        form.AddField("phabilidad", phabilidad);
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

}
