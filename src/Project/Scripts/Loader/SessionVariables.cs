/*
 * Holds untyped values by string key for the session in a singleton; Init must run first because
 * it creates the dictionary. Get casts to the requested type and returns default on a missing key
 * or a type mismatch.
 */
using UnityEngine;
using System.Collections.Generic;

public class SessionVariables : MonoSingleton<SessionVariables>
{
    private Dictionary<string, object> _variables;

    public override void Init()
    {
        base.Init();

        _variables = new Dictionary<string, object>();
    }

    public bool Exists(string key)
    {
        return _variables.ContainsKey(key);
    }

    public T Get<T>(string key)
    {
        T val = default(T);
        try
        {
            object aux = null;
            if (_variables.TryGetValue(key, out aux)) {
                // A wrong type throws here; the catch below logs it and default is returned.
                val = (T)aux;
            }
            
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("SessionVariable:Get: Incorrect type " + ex.Message);
        }

        return val;
    }

    public void Set(string key, object val)
    {
        // Removing first lets Set overwrite an existing key, which Add alone would reject.
        _variables.Remove(key);
        _variables.Add(key, val);
    }

    /// <summary>
    /// Remueve varibale por su clave
    /// </summary>
    /// <param name="key"></param>
    /// <returns>Si pudo ser removida</returns>
    public bool Remove(string key)
    {
        return _variables.Remove(key);
    }

    /// <summary>
    /// Returns false only on the first call for a key, then stores true so later calls return true.
    /// </summary>
    public bool CheckOnceSet(string key)
    {
        if (_variables.ContainsKey(key))
            return true;

        _variables.Add(key, true);
        return false;
    }
}
