/*
 * Serializable formatted text as a list of fragments, each tagged with a heading or paragraph
 * format, plus a url. CargarTabla rebuilds a UITable by destroying its children, mapping each
 * format to a prefab, adding one prefab per fragment in order with its label text set, then asking
 * the table to reposition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TextoFormateado
{
	[System.Serializable]
	public enum EFormatosTexto
		{
		h1, h2, h3, p
		}

	[System.Serializable]
	public class FragmentoTextoFormateado
	{
		public EFormatosTexto formato;
		public string texto;
	}

	public List<FragmentoTextoFormateado> fragmentos;
	public string url;

	public void CargarTabla(UITable tTabla, List<ReferenciasFormato> refFormatos)
	{
		List<GameObject> borrar = new List<GameObject>();
		foreach (Transform child in tTabla.gameObject.transform)
		{
			borrar.Add(child.gameObject);
		}
		borrar.ForEach((child) => UnityEngine.Object.DestroyImmediate(child.gameObject));

		int num = 0;

		Dictionary<TextoFormateado.EFormatosTexto, GameObject> dict = new Dictionary<EFormatosTexto, GameObject>();

		foreach(ReferenciasFormato rf in refFormatos)
		{
			// Dictionary.Add throws if two references share a format.
			dict.Add(rf.formato, rf.Prefab);
		}


		foreach(TextoFormateado.FragmentoTextoFormateado ftf in fragmentos)
		{
			// A fragment whose format has no prefab throws KeyNotFoundException.
			GameObject text = NGUITools.AddChild(tTabla.gameObject, dict[ftf.formato]);
			text.name = (num++) + " - " + ftf.formato.ToString();
			text.GetComponentInChildren<UILabel>().text = ftf.texto;
		}
		
		tTabla.repositionNow = true;
	}

}

[System.Serializable]
public class ReferenciasFormato
{
	public TextoFormateado.EFormatosTexto formato;
	public GameObject Prefab;
}
