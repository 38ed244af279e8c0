/*
 * Gift-choosing window shown over the visit screen. BeginState clears any selection, ends
 * placement mode on GUIPrincipalVisitas, shows the remaining gifts and fills a table with one
 * WidgetItemRegalable per inventory item, loading the inventory first if needed. The player picks
 * a surprise gift or a material; the preview and the count labels change by one, but the inventory
 * itself is not touched. OnEnviar passes the choice to GUIPrincipalVisitas and returns there,
 * where a double-click places the gift.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GUIRegalar : GUIEstadoBase
{
    public UITweener AnimacionVentana;
    public GUIPrincipalVisitas Principal;

    public UIRemoteTexture spRegaloSeleccionado;
    public UISprite spRegaloSorpresaSeleccionado;
    public GameObject spMarcoDorado;
    public UILabel lbRegalosRestantes;
    public UIImageButton btnEnviar;
    public UILabel lbTuRegalo;
    public UILabel lbCantidadRegaloActual;

    public GameObject PrefabItems;
    public UITable tbElementos;
    public UIDraggablePanel pnElementos;

    /// <summary>
    /// With this false and idItemRegalo null, nothing is selected yet.
    /// </summary>
    bool isRegaloSorpresa = false;
    private MaterialInventario idItemRegalo;
    /// <summary>
    /// The widget whose count label was lowered, kept so its count can be restored when the choice
    /// changes.
    /// </summary>
    private WidgetItemRegalable idWidgetItemRegalo;

    public GameObject BloqueNinguno;

    public override void BeginState()
    {
        base.BeginState();

        isRegaloSorpresa = false;
        idItemRegalo = null;
        
        NGUITools.SetActive(spRegaloSeleccionado.gameObject, false);
        NGUITools.SetActive(spRegaloSorpresaSeleccionado.gameObject, false);
        NGUITools.SetActive(spMarcoDorado.gameObject, false);
        NGUITools.SetActive(btnEnviar.gameObject, false);
        NGUITools.SetActive(lbCantidadRegaloActual.gameObject, false);

        lbTuRegalo.text = I18N.GetString("regalar_eligeunregalo").ToUpper();
        Principal.ResetRegalo();
        // Example: with 2 pending gifts and a daily limit of 3, the counter part reads "2/3".
        lbRegalosRestantes.text = string.Format("{0} {1}/{2}", I18N.GetString("regalar_regalosrestantes"), Principal.datosVisita.regalospendientes, Config.Configuracion.regalosdiariosfans);

        StartCoroutine(CargarInventario());
    }

    private IEnumerator CargarInventario()
    {
        // While player-data requests are still resolving, it checks every 0.2 s behind the loader
        // before reading the inventory.
        if (DatosJugador.Jugador.inventario == null)
        {
            if (DatosJugador.Jugador.inventario == null)
            {
                DatosJugador.ActualizarInventario();
            }
            pnFullScreen.ShowLoading(true);
            while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
            {
                yield return new WaitForSeconds(0.2f);
            }
            pnFullScreen.ShowLoading(false);
        }

        // Children are copied into a list first so the transform is not changed while it is being
        // enumerated. DestroyImmediate removes the old rows right away, before the new ones are
        // added.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in tbElementos.gameObject.transform)
        {
            children.Add(child.gameObject);
        }
        children.ForEach(child => GameObject.DestroyImmediate(child.gameObject));

        tbElementos.repositionNow = true;
        tbElementos.repositionNow = true;

        foreach (MaterialInventario itemactual in DatosJugador.Jugador.inventario.items)
        {
            GameObject newitem = NGUITools.AddChild(tbElementos.gameObject, PrefabItems);
            newitem.name = itemactual.nombre;

            WidgetItemRegalable widgetComponent = newitem.GetComponent<WidgetItemRegalable>();
            widgetComponent.Controlador = this;
            widgetComponent.CargarDatos(itemactual);
        }
        // The "none" block is shown only when the inventory has no items.
        NGUITools.SetActive(BloqueNinguno, DatosJugador.Jugador.inventario.items.Count == 0);
    }

    public void OnCerrar()
    {
        StateManager.Instance.currentState = "GUIPrincipalVisitas";
        AnimacionVentana.Toggle();
        AnimacionVentana.eventReceiver = null;
    }

    /// <summary>
    /// If a material was selected, its label goes back to the full count with a "+1" animation
    /// before the surprise gift is chosen.
    /// </summary>
    public void MarcarRegaloSorpresa()
    {
        if (idItemRegalo != null)
        {
            idWidgetItemRegalo.RestaurarCuenta();
            UIEffect.PresetAnimacionSubiendo(idWidgetItemRegalo.lbCantidad, "+1", 40);
        }
        isRegaloSorpresa = true;
        idItemRegalo = null;
        NGUITools.SetActive(spRegaloSeleccionado.gameObject, false);
        NGUITools.SetActive(spRegaloSorpresaSeleccionado.gameObject, true);
        NGUITools.SetActive(btnEnviar.gameObject, true);
        NGUITools.SetActive(spMarcoDorado.gameObject, true);
        NGUITools.SetActive(lbCantidadRegaloActual.gameObject, false);
        lbTuRegalo.text = I18N.GetString("regalar_turegalo").ToUpper();
    }

    public void MarcarRegalo(MaterialInventario mat, WidgetItemRegalable boton)
    {
        // Choosing the same material again does nothing, so its count is not lowered twice.
        if (mat == idItemRegalo)
        {
            return;
        }
        if (idItemRegalo != null)
        {
            idWidgetItemRegalo.RestaurarCuenta();
            UIEffect.PresetAnimacionSubiendo(idWidgetItemRegalo.lbCantidad, "+1", 40);
        }
        else
        {
            // When the previous choice was not a material, the "+1" animation plays on the
            // current-gift counter.
            UIEffect.PresetAnimacionSubiendo(lbCantidadRegaloActual, "+1", 40);
        }

        isRegaloSorpresa = false;
        idItemRegalo = mat;
        idWidgetItemRegalo = boton;
        // Only the label changes: a quantity of 3 shows "x2".
        boton.DecrementarCuenta();

        NGUITools.SetActive(spRegaloSeleccionado.gameObject, true);
        NGUITools.SetActive(spRegaloSorpresaSeleccionado.gameObject, false);
        NGUITools.SetActive(btnEnviar.gameObject, true);
        // Loads the chosen material's image from the CDN into the preview.
        spRegaloSeleccionado.LoadTexture(Config.CDN, mat.imagen);
        NGUITools.SetActive(spMarcoDorado.gameObject, true);
        NGUITools.SetActive(lbCantidadRegaloActual.gameObject, true);
        lbTuRegalo.text = I18N.GetString("regalar_turegalo").ToUpper();
        UIEffect.PresetAnimacionBajando(boton.lbCantidad, "-1", -40);
    }

    public void OnEnviar()
    {
        if (isRegaloSorpresa)
        {
            Principal.ColocarRegaloSorpresa();
        }
        else if (idItemRegalo != null)
        {
            Principal.ColocarRegaloMaterial(idItemRegalo);
        }
        // Cerrar la animación de regalar
        AnimacionVentana.Toggle();

        // Cerrar la pantalla
        OnCerrar();
    }

    public void OnIrACarrera()
    {
        StateManager.Instance.LoadLevel("Carrera");
    }
}
