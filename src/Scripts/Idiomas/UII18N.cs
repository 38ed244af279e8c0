using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Widget para traducir los textos de la interfaz
/// </summary>
[RequireComponent(typeof(UIWidget))]
public class UII18N : MonoBehaviour
{
    public string key;
    public ECapitalizacionCadena estilo = ECapitalizacionCadena.TodoMayusculas;

	/// <summary>
	/// A static list of live instances, so LocalizeAll can refresh every label after a language
	/// change.
	/// </summary>
	static List<UII18N> _instanced = null;
    void OnLocalize(Localization loc)
    {
        Localize();
    }

    /// <summary>
    /// Forces all localized values to update. Should be called after changing the localization language.
    /// </summary>
    static public void LocalizeAll()
    {
		if (_instanced != null)
		foreach (UII18N loc in UII18N._instanced)
			loc.Localize();
    }

    void Awake()
    {
		if (UII18N._instanced == null)
			UII18N._instanced = new List<UII18N>();
		UII18N._instanced.Add(this);
    }
	void OnDestroy()
	{
		if (!Application.isPlaying)
			return;

		if (UII18N._instanced != null)
		{
			// tengo que usar una lista porque se instancian multiples LocalizationsViews (en lugar de colección por pag)
			UII18N._instanced.Remove(this);
		}
	}

    void Start()
    {
        Localize();
    }

    /// <summary>
    /// Actualiza la localización
    /// </summary>
    public void Localize()
    {
        UIWidget wid = GetComponent<UIWidget>();
        UILabel lbl = wid as UILabel;
        UISprite spr = wid as UISprite;

        // An empty key takes the label's current text and keeps it. Later calls then reuse the
        // original key rather than the translated text.
        if (string.IsNullOrEmpty(key) && lbl != null)
        {
            key = lbl.text;
        }

        // Without a key, for example on a sprite, the GameObject name is used as the key.
        string nombreCadena = string.IsNullOrEmpty(key) ? wid.name : key;
        string textoTraducido = string.Empty;


        switch (estilo)
        {
            case ECapitalizacionCadena.TodoMayusculas:
                textoTraducido = I18N.GetString(nombreCadena).ToUpper();     // GetString pasa a minúsculas la clave recibida
                break;
            case ECapitalizacionCadena.TodoMinusculas:
                textoTraducido = I18N.GetString(nombreCadena);
                break;
            case ECapitalizacionCadena.TalCual:
                textoTraducido = I18N.GetString(nombreCadena);
                break;
            default:
                textoTraducido = I18N.GetString(nombreCadena).ToUpper();
                break;
        }

        if (lbl != null)
        {
            lbl.text = textoTraducido;
        }
        else if (spr != null)
        {
            // For sprites the translated string is a sprite name, and the sprite is then resized
            // to its native pixel size.
            spr.spriteName = textoTraducido;
            spr.MakePixelPerfect();
        }
    }
}
