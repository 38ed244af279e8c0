using UnityEngine;

/// <summary>
/// Url manager. Settel en ñas escenas de carga 
/// Los parámetros de la Ur solo se reciben cuando la App no está activa por tanto aquí se metropo en lo
/// gameobject que siempre está
/// </summary>
public class URLManager : MonoBehaviour
{
  
    void Awake()
    {
        // Kept across scene loads so the object exists when the platform sends the open-URL
        // message.
        DontDestroyOnLoad(gameObject);
    }

    #region Receive Messages
    /// <summary>
    /// Received by name as a native message; it only logs the URL.
    /// </summary>
    void HandleOpenURL(string url)
    {
        //La apertura de la página de tienda tiene el parámetro ?name=
        Debug.Log("Opened WWW "  + url);
    }
    #endregion
}
