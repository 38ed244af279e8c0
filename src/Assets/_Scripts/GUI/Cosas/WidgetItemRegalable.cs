/*
 * One row in the gift list. It shows an inventory material's name, count and CDN image and
 * forwards a tap to GUIRegalar.MarcarRegalo. While the item is the chosen gift, it can show its
 * count lowered by one and later restore it. After SetVacio, taps on add are ignored.
 */
using UnityEngine;

public class WidgetItemRegalable : MonoBehaviour
{
    public UILabel lbCantidad;
    public UILabel lbNombre;
    public UIRemoteTexture spImagen;

    public GUIRegalar Controlador;

    MaterialInventario materialActual;

    public void CargarDatos(MaterialInventario item)
    {
        materialActual = item;
        // Example: a quantity of 3 shows "x3".
        lbCantidad.text = "x" + materialActual.cantidad;
        lbNombre.text = materialActual.nombre;

        if (materialActual.imagen != null)
        {
            spImagen.LoadTexture(Config.CDN, materialActual.imagen);
        }
    }

    public void SetVacio()
    {
        materialActual = null;
    }

    public void OnAgregar()
    {
        if (materialActual != null)
        {
            Controlador.MarcarRegalo(materialActual, this);
        }
    }

    public void OnComprar()
    {
        if (Controlador != null)
        {
            // Sent as a message, so nothing happens if the controller has no OnIrATienda.
            Controlador.SendMessage("OnIrATienda", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void DecrementarCuenta()
    {
        // Label only: a quantity of 3 shows "x2", and the stored quantity stays 3.
        lbCantidad.text = "x" + (materialActual.cantidad - 1);
    }

    public void RestaurarCuenta()
    {
        lbCantidad.text = "x" + materialActual.cantidad;
    }
}
