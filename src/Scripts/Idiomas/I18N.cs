/*
 * Looks up localized strings in the shared configuration dictionary through a lazily created
 * singleton object that persists across scene loads. Keys are lower-cased before lookup. An
 * unknown key logs a warning and comes back wrapped as [*key*], so it stays visible on screen.
 */
using UnityEngine;

public class I18N : MonoBehaviour
{
    static I18N _instancia = null;

    public I18N()
    {
    }

    public static I18N ObtenerI18N()
    {
        // The first call builds the GameObject and marks it to survive scene loads; later calls
        // reuse the same instance.
        if (_instancia == null)
        {
            GameObject go = new GameObject();
            DontDestroyOnLoad(go);
            _instancia = go.AddComponent<I18N>();
            go.name = "SingletonI18N";
        }
        return _instancia;
    }

    public static string GetString(string clave)
    {
        return ObtenerI18N()._GetString(clave);
    }

    public static string GetStringCap(string clave)
    {
        return ObtenerI18N()._GetStringCap(clave);
    }

    private string _GetString(string clave)
    {
        // Because the key is lower-cased first, dictionary entries must be stored under lower-case
        // keys to be found. A null key throws here.
        clave = clave.ToLower();
        if ((Config.Diccionario != null) && (Config.Diccionario.ContainsKey(clave)))
        {
            return Config.Diccionario[clave];
        }
        else
        {
			string str = string.Empty;
			if (Config.Localizacion != null)
				str = Config.Localizacion.idioma;
            PRINOTRADebug.LogWarning("Solicitada una cadena no registrada :'" + clave + "' Idioma:" + str);
            return "[*" + clave + "*]";
        }
    }

    private string _GetStringCap(string clave)
    {
        clave = clave.ToLower();
        if ((Config.Diccionario != null) && (Config.Diccionario.ContainsKey(clave)))
        {
            string strVal = Config.Diccionario[clave];

            if (!string.IsNullOrEmpty(strVal))
            {
                // Only the first character is upper-cased; for example, "hola mundo" becomes "Hola
                // mundo". An empty value is returned unchanged.
                return char.ToUpper(strVal[0]) + strVal.Substring(1);
            }
            else
            {
                return strVal;
            }
        }
        else
        {
			string str = string.Empty;
			if (Config.Localizacion != null)
				str = Config.Localizacion.idioma;
            PRINOTRADebug.LogWarning("Solicitada una cadena no registrada :'" + clave + "' Idioma:" + str);
            return "[*" + clave + "*]";
        }
    }

	/// <summary>
	/// Uses the same lower-casing and null checks as the lookups, but logs no warning.
	/// </summary>
	public static bool ExisteCadena(string clave)
	{
     	clave = clave.ToLower();
        return ((Config.Diccionario != null) && (Config.Diccionario.ContainsKey(clave)));
	}
}
