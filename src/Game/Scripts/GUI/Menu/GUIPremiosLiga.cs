/*
 * Popup listing league or cup prizes. AsignarPremios clears the table, adds one prefab row per
 * prize colored by its index, and sets the title; an empty or null list leaves the table empty and
 * the title unchanged. OnCerrar plays the closing tweens once and deactivates the popup when they
 * finish.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPremiosLiga : MonoBehaviour
{
    public UITable grListado;
    public GameObject PrefabPremioLiga;
    public UILabel lbTitulo;
    bool _cerrando = false;

    public void AsignarPremios(List<PremioLiga> premios, bool premioscopa)
    {
        ClearElementos();
        grListado.Reposition();

        if (premios == null || premios.Count == 0)
        {
            Debug.Log("No tenemos premios, no mostramos nada");
            return;
        }

        int i = 0;
        foreach (PremioLiga premio in premios)
        {
            GameObject go = NGUITools.AddChild(grListado.gameObject, PrefabPremioLiga);
            WidetsPremioLiga wdt = go.GetComponent<WidetsPremioLiga>();
            wdt.Asignar(premio, PremioLiga.GetColor(i));
            i++;
        }

        //Reordenamos
        grListado.repositionNow = true;
        lbTitulo.text = I18N.GetString(premioscopa?"ligas_copa_premios":"ligas_premiosliga").ToUpper();
    }

    void ClearElementos()
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in grListado.gameObject.transform)
            children.Add(child.gameObject);
        // Children are collected first so the table's hierarchy isn't changed while it is being
        // iterated.
        children.ForEach(child => GameObject.DestroyImmediate(child.gameObject));
    }

    public void OnCerrar()
    {
        // _cerrando blocks a second close while the tweens are still playing.
        if (!_cerrando)
            StartCoroutine(OnCerrarRutina());
    }


    System.Collections.IEnumerator OnCerrarRutina()
    {
        _cerrando = true;
        float fin = UtilidadesNGUI.PlayAllTweens(gameObject, false, true, 2);
        yield return new WaitForSeconds(fin);

        _cerrando = false;
        NGUITools.SetActive(gameObject, false);
    }
}
