/*
 * Issues the server's "inventario" section requests through ComunRed. Each method maps to a single
 * task and returns ComunRed.GetDatos's enumerator, with the callback decoded from JSON. The tasks
 * cover buying slots, deleting items and handling items that are waiting to enter the inventory.
 * The caller runs the enumerator and gets the result in the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UtilidadesRedInventario
{
    public static IEnumerator GetInventario(ComunRed.CallbackGen<Inventario> callback)
    {
        return ComunRed.GetDatos("inventario", "getInventario", ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator ComprarSlots(ComunRed.CallbackGen<string> callback)
    {
        return ComunRed.GetDatos("inventario", "setComprarSlotsInventario", ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Sends the same task as ComprarSlots, plus "guardar" set to "1". The reply is decoded as a
    /// full Inventario rather than a string.
    /// </summary>
    public static IEnumerator ComprarSlotsYGuardarMateriales(ComunRed.CallbackGen<Inventario> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "inventario");
        form.AddField("task", "setComprarSlotsInventario");
        form.AddField("guardar", "1");
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Sends item.id under the field "posicion", whereas the waiting-item calls below identify the
    /// item by item.iditem.
    /// </summary>
    public static IEnumerator BorrarObjeto(MaterialInventario item, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "inventario");
        form.AddField("task", "setEliminarItem");
        form.AddField("posicion", item.id.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator EliminarItemEspera(MaterialInventario item, ComunRed.CallbackGen<string> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "inventario");
        form.AddField("task", "setEliminarItemEspera");
        form.AddField("iditem", item.iditem.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Sends only the section and the task, so the request names no item.
    /// </summary>
    public static IEnumerator DescartarRestantes(ComunRed.CallbackGen<string> callback)
    {
        return ComunRed.GetDatos("inventario", "setVaciarItemsEspera", ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator IncorporarItemsInventario(MaterialInventario item, ComunRed.CallbackGen<InventarioEnEspera> callback)
    {
        WWWForm form = ComunRed.GenerarPeticionBase();
        form.AddField("seccion", "inventario");
        form.AddField("task", "setInsertarItemEspera");
        form.AddField("iditem", item.iditem.ToString());
        return ComunRed.GetDatos(form, ComunRed.GetJSONCallback(callback));
    }

}
