using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pantalla de fabricación (escena "Crafting", a la que van el inventario y la barra de menú): las recetas de objetos
/// con los materiales que tiene de cada una. Desde cada receta se compra (si aún no es del jugador), se fabrica (con los
/// materiales y créditos, o comprando con escudos los materiales que faltan), se acaba ya la fabricación con escudos o
/// se recoge lo fabricado.
/// </summary>
public class GUICrafting : GUIEstadoBase {
    public UITable grListaRecetas;
    public GameObject PrefabReceta;
    public GameObject BloqueNinguno;

    /// <summary>Cada cuántos segundos se refresca el tiempo que les queda a las fabricaciones.</summary>
    public float IntervaloActualizacion = 1f;

    private bool cargaProcesandose = false;
    private float siguienteActualizacion;

    /// <summary>
    /// Every entry reloads the recipes, because the inventory may have changed. The list is built
    /// in Update once those requests have been answered.
    /// </summary>
    public override void BeginState() {
        base.BeginState();

        // Las recetas (y lo que hay de cada material) se piden siempre al entrar: el inventario puede haber cambiado
        DatosJugador.ActualizarRecetas();
        if (DatosJugador.Jugador.inventario == null) {
            DatosJugador.ActualizarInventario();
        }
        cargaProcesandose = true;
    }

    public override void Update() {
        base.Update();
        // The list is rebuilt only once DatosJugador has no requests pending, so it shows the
        // server's answer. Clearing the flag first makes it rebuild once per batch of requests.
        if (cargaProcesandose && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones) {
            cargaProcesandose = false;
            ActualizarInterfaz();
        }
        // The countdowns refresh every IntervaloActualizacion seconds whether or not a load is
        // pending. siguienteActualizacion starts at 0, so the first frame already refreshes them.
        if (Time.time >= siguienteActualizacion) {
            siguienteActualizacion = Time.time + IntervaloActualizacion;
            foreach (RecetaCraftingController receta in grListaRecetas.GetComponentsInChildren<RecetaCraftingController>()) {
                receta.ActualizarTiempo();
            }
        }
    }

    public void ActualizarInterfaz() {
        // The children are copied to a list before destroying them, so the transform is not
        // changed while it is being walked. DestroyImmediate removes them at once, so Reposition
        // lays out only the new rows.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in grListaRecetas.gameObject.transform) children.Add(child.gameObject);
        children.ForEach(child => { DestroyImmediate(child.gameObject); });

        IndiceCrafting recetario = DatosJugador.Jugador.recetario;
        if (recetario != null && recetario.recetasObjetos != null) {
            foreach (RecetaObjeto receta in recetario.recetasObjetos) {
                GameObject prefab = NGUITools.AddChild(grListaRecetas.gameObject, PrefabReceta);
                prefab.name = "Receta_" + receta.idReceta;
                RecetaCraftingController controlador = prefab.GetComponent<RecetaCraftingController>();
                controlador.Controlador = this;
                controlador.CargarDatos(receta);
            }
            grListaRecetas.Reposition();
        }
        // The empty-state block shows when the recipe book is null, has no list, or has no
        // recipes.
        NGUITools.SetActive(BloqueNinguno, recetario == null || recetario.recetasObjetos == null || recetario.recetasObjetos.Count == 0);
    }

    /// <summary>
    /// Fabricar con lo que hay; si faltan materiales se ofrece comprarlos con escudos y fabricar en un paso.
    /// </summary>
    public void Fabricar(RecetaObjeto receta) {
        Jugador_Recursos recursos = DatosJugador.Jugador.recursos;
        // With every material at hand, only the credits are checked.
        if (receta.MaterialesSuficientes()) {
            if (recursos.creditos < receta.costefabricacion) {
                ColaMensajes.EncolarMensajeCompraCreditos();
                return;
            }
            DatosJugador.CrearObjeto(receta);
            cargaProcesandose = true;
            return;
        }

        // When materials are missing, shields are checked before credits. A player short of both
        // is sent to buy shields first.
        int escudos = receta.EscudosNecesariosParaComprarSegunDisponibles();
        if (recursos.escudos < escudos) {
            ColaMensajes.EncolarMensajeCompraEscudos();
        } else if (recursos.creditos < receta.costefabricacion) {
            ColaMensajes.EncolarMensajeCompraCreditos();
        } else {
            ErrorRedBase mensaje = Config.Localizacion.GetMensaje("confirmar_comprar_materiales");
            // The "?? string.Empty" keeps Format from receiving null. {0} takes the shield count.
            mensaje.mensaje = string.Format(mensaje.mensaje ?? string.Empty, escudos);
            // The request and the reload happen only if the player accepts.
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(mensaje, (acept) => {
                if (acept) {
                    DatosJugador.ComprarYCrearObjeto(receta);
                    cargaProcesandose = true;
                }
            });
        }
    }

    /// <summary>
    /// Terminar ya la fabricación pagando sus escudos (sin escudos: a la tienda de escudos).
    /// </summary>
    public void Acelerar(RecetaObjeto receta) {
        int escudos = receta.EscudosNecesariosParaTermnarFabricacionYa();
        if (DatosJugador.Jugador.recursos.escudos < escudos) {
            ColaMensajes.EncolarMensajeCompraEscudos();
            return;
        }
        ErrorRedBase mensaje = Config.Localizacion.GetMensaje("confirmar_acelerar_fabricacion");
        mensaje.mensaje = string.Format(mensaje.mensaje ?? string.Empty, escudos);
        ColaMensajes.EncolarMensajeBasicoServerConfirmacion(mensaje, (acept) => {
            if (acept) {
                DatosJugador.TerminarObjetoFabricacion(ref receta);
                cargaProcesandose = true;
            }
        });
    }

    /// <summary>
    /// Recoger un objeto ya fabricado: sale el mensaje de obtención (aceptarlo lo equipa).
    /// </summary>
    public void Recoger(RecetaObjeto receta) {
        // Collecting goes ahead only when the production end has passed by the local clock.
        // Otherwise the call does nothing.
        if (receta.tiempofabricacion != null && receta.finalfabricacion != null && receta.finalfabricacion <= DateTime.Now) {
            DatosJugador.RecogerObjetoFabricado(ref receta);
            cargaProcesandose = true;
        }
    }

    /// <summary>
    /// Comprar una receta aún no comprada por sus escudos (sin escudos: a la tienda de escudos); comprada, se puede fabricar.
    /// </summary>
    public void ComprarReceta(RecetaObjeto receta) {
        if (DatosJugador.Jugador.recursos.escudos < receta.costereceta) {
            ColaMensajes.EncolarMensajeCompraEscudos();
            return;
        }
        ErrorRedBase mensaje = Config.Localizacion.GetMensaje("tienda_confirmacioncompra");
        mensaje.titulo = string.Format(mensaje.titulo ?? string.Empty, receta.nombreResultado);
        mensaje.mensaje = string.Format(mensaje.mensaje ?? string.Empty, receta.nombreResultado);
        ColaMensajes.EncolarMensajeBasicoServerConfirmacion(mensaje, (acept) => {
            if (acept) {
                StartCoroutine(UtilidadesRedCrafting.ComprarReceta(receta.idReceta, (error, respuesta) => {
                    // On error the message is queued and the flag stays unset, so the list is not
                    // rebuilt.
                    if (!error.isOK) {
                        ColaMensajes.EncolarMensajeBasicoServer(error);
                        return;
                    }
                    DatosJugador.ActualizarRecetas();
                    cargaProcesandose = true;
                }));
            }
        });
    }

    public void OnIrAInventario() {
        // This is written before LoadLevel, so the value is already in PlayerPrefs when Home
        // loads. OnCerrar leaves the key as it is.
        PlayerPrefs.SetString("StateManager_InitialState", "GUIInventario");
        StateManager.Instance.LoadLevel("Home");
    }

    public void OnCerrar() {
        StateManager.Instance.LoadLevel("Home");
    }
}
