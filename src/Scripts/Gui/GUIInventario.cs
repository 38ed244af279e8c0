/*
 * Inventory window state. On entering, it requests the inventory if none is loaded, draws right
 * away and raises a flag. Update uses that flag to redraw once after pending player-data requests
 * finish. Each redraw destroys every row in the table and creates one prefab row per material, and
 * each row is linked back to this window. It also toggles the empty-state block and starts a
 * coroutine that shows the crafting button once the player's level is nonzero, crafting is
 * unlocked and items exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIInventario : GUIEstadoBase {
    public UITweener AnimacionVentana;
    public UITable grListaItems;
    public GameObject PrefabItem;
    public GameObject btnIrACrafting;
    public GameObject BloqueNinguno;

    /// <summary>
    /// Set after the first draw in BeginState. Update clears it after the single redraw.
    /// </summary>
    private bool cargaProcesandose = false;

    public override void BeginState() {
        base.BeginState();

        if (DatosJugador.Jugador.inventario == null) {
            DatosJugador.ActualizarInventario();
        }

        ActualizarInterfaz();
        cargaProcesandose = true;
    }

    public override void Update() {
        base.Update();
        if (cargaProcesandose && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones) {
            ActualizarInterfaz();
            cargaProcesandose = false;
        }
    }

    public void ActualizarInterfaz() {
        List<GameObject> children = new List<GameObject>();
        // Children are collected first because destroying them while iterating the transform would
        // change the sequence being enumerated.
        foreach (Transform child in grListaItems.gameObject.transform) children.Add(child.gameObject);
        // DestroyImmediate removes the old rows within this frame, so they are not repositioned
        // together with the new ones.
        children.ForEach(child => { DestroyImmediate(child.gameObject); });
        grListaItems.repositionNow = true;

        Inventario inventario = DatosJugador.Jugador.inventario;
        if (inventario != null) {
            MaterialInventario material;
            for (int i = 0; i < inventario.items.Count; i++) {
                material = inventario.items[i];
                GameObject prefab = NGUITools.AddChild(grListaItems.gameObject, PrefabItem);
                prefab.name = material.nombre;
                ItemInventarioController controlador = prefab.GetComponent<ItemInventarioController>();
                controlador.CargarDatos(material);
                controlador.Controlador = this;
            }

            grListaItems.Reposition();
        }
        // The empty-state block is shown when the inventory is null or has zero items.
        NGUITools.SetActive(BloqueNinguno, inventario == null || inventario.items.Count == 0);
        StartCoroutine(OcultarCrafting());
    }

    private IEnumerator OcultarCrafting() {
        // Checks once per second while the level is 0 and only then decides whether the crafting
        // button is visible.
        while (DatosJugador.Jugador.recursos.nivel == 0) {
            yield return new WaitForSeconds(1f);
        }
        Inventario inventario = DatosJugador.Jugador.inventario;
        NGUITools.SetActive(btnIrACrafting, BloqueoSubsecciones.CheckPermitido(BloqueoSubsecciones.SeccionesBloqueables.crafting) && inventario != null && inventario.items.Count > 0);
    }

    public void OnCerrar() {
        StateManager.Instance.currentState = "GUIPrincipal";
        AnimacionVentana.Toggle();
        AnimacionVentana.eventReceiver = null;
    }

    public void OnIrACrafting() {
        StateManager.Instance.LoadLevel("Crafting");
    }

    public void OnIrACarrera() {
        StateManager.Instance.LoadLevel("Carrera");
    }
}
