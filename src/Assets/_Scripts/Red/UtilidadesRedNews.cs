/*
 * Requests the news list from the "noticias" section, decoded as ListaNoticias.
 */
using System.Collections;
public class UtilidadesRedNews {
    public static IEnumerator GetListaNoticias(ComunRed.CallbackGen<ListaNoticias> callback) {
        return ComunRed.GetDatos("noticias","getNoticias", ComunRed.GetJSONCallback(callback));
    }
}
