/*
 * Builds league and cup requests through ComunRed and returns GetDatos's enumerator for the caller
 * to run. A bool argument (copa or premiocopa) picks the "copa" section instead of "ligas" for the
 * same request. Match reports carry the result text and a signature string. They also carry the
 * match actions, serialized to JSON with JsonFx.
 */
using System.Collections;
using JsonFx.Json;

public class UtilidadesRedLigas
{

    /// <summary>
    /// Uses the same getLiga task as GetLiga but also reports a finished match from datos, so
    /// fetching the league and submitting the result happen in one request. datos.idtorneo goes
    /// into the "idliga" field, and balonalaolla is sent as 1 or 0.
    /// </summary>
    public static IEnumerator GetLigaConPartidoPerdido(Retos.DatosFinPartido datos, ComunRed.CallbackGen<Liga> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
        string acciones = JsonWriter.Serialize(datos.partido);

        form.AddField("seccion", "ligas");
        form.AddField("task", "getLiga");
        form.AddField("idpartido", datos.idpartido.ToString());
        form.AddField("resultado", datos.resultado);
        form.AddField("firma", datos.firma);
        form.AddField("acciones", acciones);
        form.AddField("idliga", datos.idtorneo.ToString());
        form.AddField("tocacopa", datos.tocacopa.ToString());
        form.AddField("balonalaolla", (datos.balonalaolla) ? 1 : 0);

        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator GetLiga(ComunRed.CallbackGen<Liga> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "ligas");
        form.AddField("task", "getLiga");
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator AbandonarLiga(int idliga, ComunRed.CallbackGen<Liga> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "ligas");
        form.AddField("task", "setAbandonarLiga");
        form.AddField("idliga", idliga.ToString());

        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// With copa true the request goes to section "copa", otherwise to "ligas". The task and idliga
    /// are the same either way.
    /// </summary>
    public static IEnumerator GetPartidoLiga(int idliga, bool copa, ComunRed.CallbackGen<Retos.StatusGetPartido> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", (copa) ? "copa" : "ligas");
        form.AddField("task", "getPartido");
        form.AddField("idliga", idliga.ToString());

        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Sends the same fields as the match report in GetLigaConPartidoPerdido, minus tocacopa, under
    /// task setPartido in the section picked by copa. The reply is decoded as
    /// Liga.DatosAvanceJornada.
    /// </summary>
    public static IEnumerator SetPartido(int idpartido, int idliga, bool copa, string resultado, string firma, Retos.DataSetPartido partido, bool balonalaolla, ComunRed.CallbackGen<Liga.DatosAvanceJornada> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
        string acciones = JsonWriter.Serialize(partido);

        form.AddField("seccion", (copa) ? "copa" : "ligas");
        form.AddField("task", "setPartido");
        form.AddField("idpartido", idpartido.ToString());
        form.AddField("resultado", resultado);
        form.AddField("firma", firma);
        form.AddField("acciones", acciones);
        form.AddField("idliga", idliga.ToString());
        form.AddField("balonalaolla", (balonalaolla) ? 1 : 0);

        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Always targets the "copa" section, whatever idliga refers to.
    /// </summary>
    public static IEnumerator CompletarRonda(int idliga, ComunRed.CallbackGen<Liga.DatosAvanceJornada> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "copa");
        form.AddField("task", "confirmarVisionRondaProcesada");
        form.AddField("idliga", idliga.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// premiocopa true sends setCopaFinalizada to "copa", and false sends setLigaFinalizada to
    /// "ligas".
    /// </summary>
    public static IEnumerator RecogerRecompensas(int idliga, bool premiocopa, ComunRed.CallbackGen<RecogidoPremioLiga> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", premiocopa ? "copa" : "ligas");
        form.AddField("task", premiocopa ? "setCopaFinalizada" : "setLigaFinalizada");
        form.AddField("idliga", idliga.ToString());

        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// aceptar is sent as 1 or 0 under "aceptado", together with the team id as "idequiponuevo".
    /// </summary>
    public static IEnumerator SeleccionarOferta(int idequipo, bool aceptar, ComunRed.CallbackGen<Liga> callback)
    {
        UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "ligas");
        form.AddField("task", "seleccionarOferta");
        form.AddField("idequiponuevo", idequipo);
        form.AddField("aceptado", (aceptar) ? 1 : 0);

        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }
}
