/*
 * Shows the team bonus for ataque, defensa, tecnica and velocidad, plus the crest and name, for
 * either the player's current team or the selected rival's team. The values are refreshed every
 * time the panel is enabled. The EsJugador switch chooses the data source for the labels, the
 * crest, the team name and the skills summary alike.
 */
using UnityEngine;

public class PanelMejorasEquipoController : MonoBehaviour
{
    public UILabel lbEquipoActual;
    /// <summary>
    /// Labels de las habilidades
    /// </summary>
    public UILabel lbAtaque;
    public UILabel lbDefensa;
    public UILabel lbMoral;
    public UILabel lbTecnica;
    public UILabel lbVelocidad;

    public UIEscudoConfigurable escEquipo;

    public ResumenHabilidades resumenHabilidades;

    public bool EsJugador = true;

    private void ActualizarComponentes()
    {
        Incremento mejoraActual = null;

        if (EsJugador)
        {
            mejoraActual = Config.Cuenta.equipoactual.bonusequipo;
        }
        else
        { 
            mejoraActual = Retos.DetallesRival != null ? Retos.DetallesRival.bonusequipo : null;
        }


        // A missing bonus, for example when no rival details are loaded, is replaced by a new
        // Incremento so the labels still render.
        if (mejoraActual == null)
        {
            mejoraActual = new Incremento();
        }

        //Asignar las propiedades:
        lbAtaque.text = "+"+mejoraActual.ataque;
        lbDefensa.text = "+" + mejoraActual.defensa;
        lbTecnica.text = "+" + mejoraActual.tecnica;
        lbVelocidad.text = "+" + mejoraActual.velocidad;

        if (EsJugador)
        {
            escEquipo.ConfigurarMiEscudo();
            lbEquipoActual.text = Config.Cuenta.equipoactual.datosbaseequipo.nombreequipo;
        }
        else
        {
            // The rival crest uses the image first and the JSON data second; with neither, the
            // crest widget keeps whatever it showed before.
            if (Retos.RivalSeleccionado.datosbaseequipo.imagenescudo != null)
            {
                escEquipo.Configurar(Retos.RivalSeleccionado.datosbaseequipo.imagenescudo);
            }
            else if (Retos.RivalSeleccionado.datosbaseequipo.jsonescudo != null)
            {
                escEquipo.Configurar(Retos.RivalSeleccionado.datosbaseequipo.jsonescudo);
            }
            lbEquipoActual.text = Retos.RivalSeleccionado.datosbaseequipo.nombreequipo;
        }

        //Actualizar las habilidades totales:
        if (resumenHabilidades != null)
        {
            if (EsJugador)
            {
                resumenHabilidades.Actualizar();
            }
            else if (Retos.DetallesRival != null)
            {
                resumenHabilidades.Actualizar(Retos.DetallesRival.habilidades, Retos.DetallesRival.equipacion, Retos.DetallesRival.bonusequipo);
            }
        }
    }

    void Update()
    {

    }

    void OnEnable()
    {
        ActualizarComponentes();
    }
}
