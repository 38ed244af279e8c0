/*
 * Sends coupon redemption and video reward requests, each decoding the reply into a
 * RecompensaMision through ComunRed.GetJSONCallback.
 */
using System.Security.Cryptography;
using System.Collections;

using UnityEngine;

using PRINOTRA;

public class UtilidadesRedCupones
{

    public static IEnumerator CanjearCupon(string cupon, ComunRed.CallbackGen<RecompensaMision> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();
                
        funcionForm.AddField("seccion", "cupones");
        funcionForm.AddField("task", "setComprobarCupon");

        funcionForm.AddField("cupon", cupon);

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }

    // Recompensa al recibir un video para una misión.
    public static IEnumerator SetRecompensaVideo(string clave, long timestamp, ComunRed.CallbackGen<RecompensaMision> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        // Md5Sum over "timestamp:clave:key" gives 32 lowercase hex characters. For timestamp 1000
        // and clave "abc", the hashed text is "1000:abc:" followed by CryptoManager.GlobalKey. ts
        // and clave are sent in the same text form used here.
        string firma = ComunRed.Md5Sum(timestamp + ":" + clave + ":" + CryptoManager.GlobalKey);

        funcionForm.AddField("seccion", "recompensas");
        funcionForm.AddField("task", "setRecompensaVideo");
        funcionForm.AddField("ts", timestamp.ToString());
        funcionForm.AddField("clave", clave);
        funcionForm.AddField("firma", firma);

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }


}
