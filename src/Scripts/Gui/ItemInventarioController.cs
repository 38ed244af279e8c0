/*
 * Inventory row that shows a material's quantity as "x" followed by the count, its name, and its
 * remote image when one is set.
 */
using UnityEngine;

public class ItemInventarioController : MonoBehaviour {
    public UILabel lbCantidad;
    public UILabel lbNombre;
    public UIRemoteTexture spImagen;
    /// <summary>
    /// The owning window, assigned by GUIInventario when the row is created.
    /// </summary>
    public GUIInventario Controlador;

    private MaterialInventario materialActual;

    public void CargarDatos(MaterialInventario item) {
        materialActual = item;
        lbCantidad.text = "x" + materialActual.cantidad;
        lbNombre.text = materialActual.nombre;
        if (materialActual.imagen != null) {
            spImagen.LoadTexture(Config.CDN, materialActual.imagen);
        }
    }
}
