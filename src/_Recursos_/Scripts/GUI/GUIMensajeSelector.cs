/*
 * Lists the options from a selector message as buttons in a scrollable table, highlighting the
 * default option. A tapped button's option goes to the message's selector callback, then the panel
 * closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIMensajeSelector : GUIPanelesFront
{
    public UITable tbOpciones;
    public GameObject PrefabOpcion;
    public Color colorActivo;

    private MensajeGUISelector mensajeReal;
    private Dictionary<GameObject, object> opciones;

    protected override void ConfigurarWidgets(MensajeGUI mensaje)
    {
        base.ConfigurarWidgets(mensaje);

        mensajeReal = (MensajeGUISelector) mensaje;

        GenerarListado(mensajeReal);

    }

    /// <summary>
    /// Destroys the old rows immediately so Reposition measures only the new ones. It rebuilds the
    /// map from each row's GameObject to its option, which OnSeleccionar relies on.
    /// </summary>
    void GenerarListado(MensajeGUISelector config)
    {

        //Limpiamos...
        List<GameObject> hijos = new List<GameObject>();
        foreach (Transform tr in tbOpciones.gameObject.transform)
        {
            hijos.Add(tr.gameObject);
        }
        hijos.ForEach(child =>
        {
            UnityEngine.Object.DestroyImmediate(child.gameObject);
        });

        tbOpciones.Reposition();
        tbOpciones.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();


        //Generamos...
        opciones = new Dictionary<GameObject, object>();
        config.opciones.ForEach(opcion =>
        {
            GameObject instancia = NGUITools.AddChild(tbOpciones.gameObject, PrefabOpcion);
            instancia.name = opcion.ToString();
            UILabel label = instancia.GetComponentInChildren<UILabel>();
            label.text = opcion.ToString();

            // The default option is matched with Equals, so an equal value highlights the row even
            // when it is not the same object.
            if (config.defecto != null && opcion.Equals(config.defecto))
            {
                label.color = colorActivo;
            }

            UIButtonMessage btn = instancia.GetComponent<UIButtonMessage>();
            // Each button sends its message to this panel, and OnSeleccionar receives the button's
            // GameObject.
            btn.target = this.gameObject;

            opciones.Add(instancia, opcion);
        });
        tbOpciones.Reposition();
        tbOpciones.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }

    /// <summary>
    /// Looks up the option for the tapped row. The callback runs only when both the option and the
    /// callback are non-null; the panel always closes.
    /// </summary>
    void OnSeleccionar(GameObject go)
    {
        object opcion = opciones[go];

        if (opcion != null && mensajeReal.cbSelector != null)
        {
            mensajeReal.cbSelector(opcion);

            
        }

        OnCerrar();
    }

}
