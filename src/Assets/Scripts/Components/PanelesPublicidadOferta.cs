using UnityEngine;
using UnityEngine.UI;
using PRINOTRA;

/// <summary>
/// Controla los diferentes paneles que muestra la interacción de publicidad y ofertas
/// </summary>
public class PanelesPublicidadOferta : MonoBehaviour {
    /// <summary>
    /// This class only exposes renderers and has no behaviour of its own.
    /// </summary>
    public Renderer[] Escudos;
}
