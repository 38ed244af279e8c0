using UnityEngine;

/// <summary>
/// Consejo que el servidor manda con una respuesta (ComunRed.consejo). Se enseña como mensaje
/// y, si se acepta, lleva a la sección (escena), subsección (estado) y subsección extra que indica.
/// </summary>
public class Tip
{
    public string titulo;
    public string mensaje;
    public string seccion;
    public string subseccion;
    public string subseccionextra;

    /// <summary>
    /// Respuesta al mensaje del consejo: si se acepta, se va a su sección.
    /// </summary>
    public void OnCambiarSeccion(bool aceptado)
    {
        if (aceptado)
        {
            GotoSeccion(seccion, subseccion, subseccionextra);
        }
    }

    /// <summary>
    /// Va a la escena indicada (o se queda si ya está en ella) y al estado indicado. La subsección extra
    /// se deja en PlayerPrefs "redireccion_extra" para que el estado la atienda al empezar.
    /// </summary>
    public static void GotoSeccion(string seccion, string subseccion, string subseccionextra)
    {
        // With no section nothing happens, and redireccion_extra is not written either.
        if (string.IsNullOrEmpty(seccion))
        {
            return;
        }
        // An empty extra leaves any earlier redireccion_extra untouched.
        if (!string.IsNullOrEmpty(subseccionextra))
        {
            // Stored before the link, so it is ready when the target state starts.
            PlayerPrefs.SetString("redireccion_extra", subseccionextra);
        }
        LinkSeccion.OnLink(seccion, subseccion);
    }
}
