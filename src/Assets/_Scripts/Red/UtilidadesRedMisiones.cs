/*
 * Fetches the current missions and the finished-mission results from the "misionesgame" section,
 * each as a JSON reply decoded for the callback.
 */
using System.Collections;

public class UtilidadesRedMisiones
{
    public static IEnumerator GetListadoMisiones(ComunRed.CallbackGen<Misiones> callback)
    {
        return ComunRed.GetDatos("misionesgame", "getMisionesActuales", ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator GetMisionesAcabadas(ComunRed.CallbackGen<DatosJugador.ResultadosMisiones> callback)
    {
        return ComunRed.GetDatos("misionesgame", "getEstadoMision", ComunRed.GetJSONCallback(callback));
    }
}
