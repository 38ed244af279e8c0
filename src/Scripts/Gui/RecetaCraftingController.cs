using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Una receta de la lista de fabricación: el objeto que sale, los materiales (disponibles/necesarios), lo que cuesta
/// (o, sin comprar, su precio en escudos) y, si se está fabricando, lo que le falta. Sus botones pasan la receta a la
/// pantalla (GUICrafting).
/// </summary>
public class RecetaCraftingController : MonoBehaviour {
    public UILabel lbNombre;
    public UILabel lbMateriales;
    public UILabel lbCoste;
    public UILabel lbTiempo;
    public UIRemoteTexture spImagen;
    public GameObject btnFabricar;
    public GameObject btnAcelerar;
    public GameObject btnRecoger;
    public GameObject btnComprar;
    public GUICrafting Controlador;

    private RecetaObjeto recetaActual;

    public void CargarDatos(RecetaObjeto receta) {
        recetaActual = receta;
        lbNombre.text = receta.nombreResultado;
        if (receta.imagen != null) {
            spImagen.LoadTexture(Config.CDN, receta.imagen);
        }

        StringBuilder materiales = new StringBuilder();
        // One line per material, "name available/required", with no newline before the first.
        foreach (MaterialInventario material in receta.componentes) {
            if (materiales.Length > 0) {
                materiales.Append("\n");
            }
            materiales.Append(material.nombre).Append(" ").Append(material.disponibles).Append("/").Append(material.cantidad);
        }
        lbMateriales.text = materiales.ToString();

        // An unbought recipe shows its price in shields. A bought one shows the credits cost, plus
        // the shields for the missing materials if any are short, as in "100 + 20".
        lbCoste.text = !receta.comprada ? receta.costereceta.ToString() : receta.MaterialesSuficientes()
            ? receta.costefabricacion.ToString()
            : receta.costefabricacion + " + " + receta.EscudosNecesariosParaComprarSegunDisponibles();
        ActualizarTiempo();
    }

    /// <summary>
    /// Botones y tiempo según el estado de la fabricación: libre, fabricándose o terminada.
    /// </summary>
    public void ActualizarTiempo() {
        // Update can reach a row before CargarDatos has run, so a row with no recipe does nothing.
        if (recetaActual == null) {
            return;
        }
        // tiempofabricacion nulo: no se está fabricando (o ya se ha recogido)
        bool fabricando = recetaActual.tiempofabricacion != null && recetaActual.finalfabricacion != null;
        bool terminada = fabricando && recetaActual.finalfabricacion <= DateTime.Now;

        // Fabricar needs the recipe bought and not in production. Comprar shows only while it is
        // unbought.
        NGUITools.SetActive(btnFabricar, !fabricando && recetaActual.comprada);
        NGUITools.SetActive(btnComprar, !recetaActual.comprada);
        NGUITools.SetActive(btnAcelerar, fabricando && !terminada);
        NGUITools.SetActive(btnRecoger, terminada);
        NGUITools.SetActive(lbTiempo.gameObject, fabricando);
        if (fabricando) {
            TimeSpan falta = recetaActual.finalfabricacion.Value - DateTime.Now;
            // TotalHours keeps runs over a day from wrapping: 26 h 5 min 3 s shows "26:05:03". A
            // finished run shows zeros instead of a negative time.
            lbTiempo.text = terminada ? "00:00:00" : string.Format("{0:00}:{1:00}:{2:00}", (int)falta.TotalHours, falta.Minutes, falta.Seconds);
        }
    }

    public void OnFabricar() {
        Controlador.Fabricar(recetaActual);
    }

    public void OnAcelerar() {
        Controlador.Acelerar(recetaActual);
    }

    public void OnRecoger() {
        Controlador.Recoger(recetaActual);
    }

    public void OnComprar() {
        Controlador.ComprarReceta(recetaActual);
    }
}
