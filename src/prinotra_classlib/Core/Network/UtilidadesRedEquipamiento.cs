/*
 * Sends the equipment requests in the "equipacion" section. Calls with no extra fields use the
 * ComunRed.GetDatos(seccion, task, cb) overload, which builds the base form and adds the section
 * and task itself. The calls that need an item id build the form by hand.
 */
using System.Security.Cryptography;
using System.Collections;

using UnityEngine;

public class UtilidadesRedEquipamiento
{

    /// <summary>
    /// GetEquipamiento and GetEquipo differ only in the task and in the type the reply is decoded
    /// into.
    /// </summary>
    public static IEnumerator GetEquipamiento(ComunRed.CallbackGen<Equipamiento> callback)
    {
        return ComunRed.GetDatos("equipacion", "getObjetos", ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator GetEquipo(ComunRed.CallbackGen<Equipo> callback)
    {
        return ComunRed.GetDatos("equipacion", "getEquipacion", ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// The item id goes out as its decimal text in the id field; RomperObjeto and RepararObjeto
    /// send it the same way.
    /// </summary>
    public static IEnumerator EquiparObjeto(int idObjeto, ComunRed.CallbackGen<string> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();
        
        funcionForm.AddField("seccion", "equipacion");
        funcionForm.AddField("task", "setObjeto");

        funcionForm.AddField("id", idObjeto.ToString() );
        
        return ComunRed.GetDatos ( funcionForm, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator RomperObjeto(int idObjeto, ComunRed.CallbackGen<string> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();
        
        funcionForm.AddField("seccion", "equipacion");
        funcionForm.AddField("task", "setRomper");
        
        funcionForm.AddField("id", idObjeto.ToString() );
        
        return ComunRed.GetDatos ( funcionForm, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Both repair calls read the reply as ActualizacionMisiones rather than a plain string.
    /// </summary>
    public static IEnumerator RepararTodo(ComunRed.CallbackGen<ActualizacionMisiones> callback)
    {
        return ComunRed.GetDatos ("equipacion", "setRepararTodo", ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator RepararObjeto(int idObjeto, ComunRed.CallbackGen<ActualizacionMisiones> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();
        
        funcionForm.AddField("seccion", "equipacion");
        funcionForm.AddField("task", "setReparar");
        funcionForm.AddField("id", idObjeto.ToString() );
        
        return ComunRed.GetDatos ( funcionForm, ComunRed.GetJSONCallback(callback));
    }

}
