/*
 * Shows the player's missions as a table: BeginState logs an analytics event and starts Refill.
 * Refill rebuilds one row per mission and shows an empty label when there are none.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIMisiones : GUIEstadoBase
{
    public UITweener AnimacionVentana;
    public UIDraggablePanel dgPanel;
    public UITable tbListado;
    public GameObject PrefabMision;
    public GameObject lbNingunElemento;
    public override void BeginState()
    {
        base.BeginState();

        GA.API.Design.NewEvent("VerMisiones");

        ActualizarComponentes();
    }


    public void OnCerrar()
    {
        StateManager.Instance.currentState = "GUIPrincipal";
        AnimacionVentana.Toggle();
        AnimacionVentana.eventReceiver = null;

    }

    public void ActualizarComponentes()
    {
        base.StartCoroutine(Refill());
    }

    /// <summary>
    /// Destroys the old rows and waits a frame before repositioning, then waits again before adding
    /// the new rows, so the table lays out after the destroyed rows are gone.
    /// </summary>
    private IEnumerator Refill()
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in tbListado.gameObject.transform)
        {
            children.Add(child.gameObject);
        }

        children.ForEach(child => DestroyImmediate(child.gameObject));

        yield return new WaitForEndOfFrame();

        tbListado.Reposition();

        yield return new WaitForEndOfFrame();
        // Stays false when misiones is null or its list is empty, which shows lbNingunElemento.
        bool elementos = false;
        if (DatosJugador.Jugador.misiones != null) { 
            foreach (Mision mision in DatosJugador.Jugador.misiones.listado)
            {
                GameObject item = NGUITools.AddChild(tbListado.gameObject, PrefabMision);
                item.name = mision.id.ToString();
                
                UILabel itemLabel = item.GetComponentInChildren<UILabel>();
                itemLabel.text = mision.titulo;

                MisionListada misionListada = item.GetComponent<MisionListada>();
                misionListada.Asignar(mision);
                elementos = true;
            }
        }

        NGUITools.SetActive(lbNingunElemento, !elementos);

        tbListado.Reposition();
    }
}
