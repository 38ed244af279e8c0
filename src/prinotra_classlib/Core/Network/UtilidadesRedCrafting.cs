/*
 * Sends the crafting requests. All of them share the "crafting" section and differ by task, by the
 * tipo field and by the recipe id. The methods come in material/object pairs that are identical
 * except that the material variant sends tipo 2 and the object variant sends tipo 1. Replies are
 * decoded through ComunRed.GetJSONCallback into the type of the callback passed in.
 */
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using PRINOTRA;
using JsonFx.Json;

public class UtilidadesRedCrafting
{

    public static IEnumerator GetRecetasMateriales(ComunRed.CallbackGen<IndiceCrafting> callback )
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", "crafting");
        funcionForm.AddField("task", "getListado");
        // tipo is added with the int overload here and as the string "2" in CrearMaterial; both
        // put the same text in the form.
        funcionForm.AddField("tipo", 2);
        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator GetRecetasObjetos(ComunRed.CallbackGen<IndiceCrafting> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", "crafting");
        funcionForm.AddField("task", "getListado");
        // The same request as GetRecetasMateriales except for tipo 1.
        funcionForm.AddField("tipo", 1);
        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }
    
    public static IEnumerator CrearMaterial(int idReceta, ComunRed.CallbackGen<ResultadoCrafting> callback )
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", "crafting");
        funcionForm.AddField("task", "setUsarReceta");
        funcionForm.AddField("tipo", "2");
        // The recipe id is converted to its decimal text before it is sent.
        funcionForm.AddField("idreceta", idReceta.ToString());

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator CrearObjeto(int idReceta, ComunRed.CallbackGen<ResultadoCrafting> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", "crafting");
        funcionForm.AddField("task", "setUsarReceta");
        funcionForm.AddField("tipo", "1");
        funcionForm.AddField("idreceta", idReceta.ToString());

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Uses the setComprarMateriales task instead of setUsarReceta; the fields are otherwise the
    /// same as in CrearMaterial.
    /// </summary>
    public static IEnumerator ComprarYCrearMaterial(int idReceta, ComunRed.CallbackGen<ResultadoCrafting> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", "crafting");
        funcionForm.AddField("task", "setComprarMateriales");
        funcionForm.AddField("tipo", "2");
        funcionForm.AddField("idreceta", idReceta.ToString());

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Object counterpart of ComprarYCrearMaterial, sending tipo 1.
    /// </summary>
    public static IEnumerator ComprarYCrearObjeto(int idReceta, ComunRed.CallbackGen<ResultadoCrafting> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", "crafting");
        funcionForm.AddField("task", "setComprarMateriales");
        funcionForm.AddField("tipo", "1");
        funcionForm.AddField("idreceta", idReceta.ToString());

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// Sends no tipo field, only the recipe id.
    /// </summary>
    public static IEnumerator ComprarReceta(int idReceta, ComunRed.CallbackGen<string> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", "crafting");
        funcionForm.AddField("task", "setComprarReceta");
        funcionForm.AddField("idreceta", idReceta.ToString());

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }

    /// <summary>
    /// This method and TerminarObjetoFabricacion send no tipo, read the reply as an Item, and
    /// differ only in the task name.
    /// </summary>
    public static IEnumerator RecogerObjetoFabricado(int idReceta, ComunRed.CallbackGen<Item> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", "crafting");
        funcionForm.AddField("task", "setFinalizarFabricacion");
        funcionForm.AddField("idreceta", idReceta.ToString());

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }

    public static IEnumerator TerminarObjetoFabricacion(int idReceta, ComunRed.CallbackGen<Item> callback)
    {
        WWWForm funcionForm = ComunRed.GenerarPeticionBase();

        funcionForm.AddField("seccion", "crafting");
        funcionForm.AddField("task", "setAcelerarProduccion");
        funcionForm.AddField("idreceta", idReceta.ToString());

        return ComunRed.GetDatos(funcionForm, ComunRed.GetJSONCallback(callback));
    }
}
