/*
 * Shows the skill values of the player or of a rival, and for the player lets unspent skill points
 * be moved into ataque, defensa, tecnica, velocidad and energia before they are submitted. Reset
 * loads a baseline (habilidadesBase) and a working set (habilidadesModificadas). The button
 * handlers edit only the working set, and ActualizarComponentes redraws the labels and enables
 * buttons by comparing the two sets. Edits are blocked while aLaEspera is true: Update clears it
 * once DatosJugador has no requests in flight (or at once for a rival) and reloads, and Aceptar
 * sets it again after submitting. Aceptar hands the changes to DatosJugador; Cancelar just
 * reloads.
 */
using System;
using UnityEngine;

/// <summary>
/// Panel que sirve para mostrar los datos de las habilidades del jugador y para redistribuir sus puntos habilidad.
/// También sirve para mostrar las habilidades de los rivales.
/// </summary>
public class PanelHabilidadesController : MonoBehaviour
{
    public UILabel lbAtaque;
    public UILabel lbDefensa;
    public UILabel lbMoral;
    public UILabel lbTecnica;
    public UILabel lbVelocidad;
    public UILabel lbEnergia;
    public UILabel lbPuntos;

    public BotonesHabilidades wdgBotones;

    public GameObject BotonesConfirmacion;
    public GameObject BotonAutoAsignar;

    public ResumenHabilidades resumenHabilidades;


    /// <summary>
    /// Indica si es el jugador (o un rival)
    /// </summary>
    public bool EsJugador = true;

    /// <summary>
    /// Habilidades antes de hacer modificaciones.
    /// </summary>
    private Jugador_Habilidades habilidadesBase;
    /// <summary>
    /// Habilidades modificadas manualmente. Se apoya/aplica sobre habilidadesBase
    /// </summary>
    private Jugador_Habilidades habilidadesModificadas;

    /// <summary>
    /// These flags make each auto-assign analytics event fire at most once per component instance,
    /// because Reset does not clear them.
    /// </summary>
    private bool _asignarMostrado;
    private bool _asignarUsado;

    /// <summary>
    /// Reloads from the data source each time the panel is shown, which discards any unconfirmed
    /// edits.
    /// </summary>
    void OnEnable()
    {
        Reset();
    }

    private void Reset()
    {
        if (EsJugador)
        {
            // For the player, the working set is a new Jugador_Habilidades built from the player's
            // skills, while the baseline stays the player's own object. Edits therefore go only to
            // the working set until Aceptar submits them.
            habilidadesModificadas = new Jugador_Habilidades(DatosJugador.Jugador.habilidades);
            habilidadesBase = DatosJugador.Jugador.habilidades;
        }
        else
        {
            if (Retos.DetallesRival != null)
            {
                // Clonar para subsanar el bug reseteo de Unity con las matrices W:
                habilidadesModificadas = new Jugador_Habilidades(Retos.DetallesRival.habilidades);
                // For a rival, baseline and working set are the same instance, so every comparison
                // in ActualizarComponentes finds no change: reduce buttons stay disabled and
                // confirmation buttons stay hidden.
                habilidadesBase = habilidadesModificadas;
            }
            else
            {
                Debug.LogWarning("PanelHabilidadesController: Detalles del rival no disponibles");
                // With no rival data loaded, an empty Jugador_Habilidades is shown so the labels
                // still have values.
                habilidadesModificadas = new Jugador_Habilidades();
                habilidadesBase = habilidadesModificadas;
            }
        }

        ActualizarComponentes();
    }

    /// <summary>
    /// Actualizar el estado visible de este componente.
    /// </summary>
    private void ActualizarComponentes()
    {
        lbAtaque.text = habilidadesModificadas.ataque.ToString();
        lbDefensa.text = habilidadesModificadas.defensa.ToString();
        lbTecnica.text = habilidadesModificadas.tecnica.ToString();
        lbVelocidad.text = habilidadesModificadas.velocidad.ToString();

        if (lbPuntos != null)
        {
            // A positive balance gets a plus sign: 5 shows as "+5", while 0 shows as "0".
            lbPuntos.text = (((habilidadesModificadas.phabilidad > 0)?"+":string.Empty) + habilidadesModificadas.phabilidad.ToString());
        }

        if (BotonesConfirmacion != null)
        {
            // Only spending points counts as a change. For example, a base phabilidad of 5 and a
            // working phabilidad of 3 make esCambiado true.
            bool esCambiado = (habilidadesModificadas.phabilidad < habilidadesBase.phabilidad);
            bool hayPuntos = (habilidadesModificadas.phabilidad > 0);

            NGUITools.SetActive(BotonesConfirmacion, esCambiado);
            // Confirmation and auto-assign are never shown together; auto-assign is offered only
            // while points remain and none have been spent yet.
            NGUITools.SetActive(BotonAutoAsignar, hayPuntos && !esCambiado);

            if (hayPuntos && !esCambiado && !_asignarMostrado)
            {
                _asignarMostrado = true;
                GA.API.Design.NewEvent("AutoAsignacion:Mostrada");
            }
        }

        // Activar o desactivar botones de aumento y disminución:
        if (wdgBotones != null && wdgBotones.btnAtaqueDown != null)
        {
            // A reduce button is enabled only while its stat differs from the baseline, so points
            // already confirmed cannot be taken back. Every increase button is enabled only while
            // unspent points remain.
            wdgBotones.btnAtaqueDown.isEnabled = habilidadesModificadas.ataque != habilidadesBase.ataque;
            wdgBotones.btnAtaqueUp.isEnabled = habilidadesModificadas.phabilidad > 0;
            wdgBotones.btnDefensaDown.isEnabled = habilidadesModificadas.defensa != habilidadesBase.defensa;
            wdgBotones.btnDefensaUp.isEnabled = habilidadesModificadas.phabilidad > 0;
            wdgBotones.btnTecnicaDown.isEnabled = habilidadesModificadas.tecnica != habilidadesBase.tecnica;
            wdgBotones.btnTecnicaUp.isEnabled = habilidadesModificadas.phabilidad > 0;
            wdgBotones.btnVelocidadDown.isEnabled = habilidadesModificadas.velocidad != habilidadesBase.velocidad;
            wdgBotones.btnVelocidadUp.isEnabled = habilidadesModificadas.phabilidad > 0;
        }

        if (resumenHabilidades != null)
        {
            // The player's summary refreshes without arguments. A rival's summary needs its
            // skills, equipment and team bonus passed in, and is skipped when no rival data is
            // loaded.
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

    /// <summary>
    /// Guardar el modo "a la espera" para no machacar los datos obtenidos del servidor con los datos mientras la petición está en proceso.
    /// </summary>
    private bool aLaEspera = true;

    /// <summary>
    /// PanelPersonalizarController calls this through SendMessage when it opens the page. It puts
    /// the panel back into waiting mode, so the next Update reloads once pending requests finish.
    /// </summary>
    void Reactivar()
    {
        aLaEspera = true;
    }

    void Update()
    {
        // While waiting, Reset runs once as soon as DatosJugador reports no pending requests, so
        // server results replace local data before editing resumes. A rival panel does not wait on
        // DatosJugador at all.
        if (aLaEspera )
        {
            if (!DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones || !EsJugador)
            {
                aLaEspera = false;
                Reset();
            }
        }
    }

    private void Aceptar()
    {
        // Sends the working set to DatosJugador, then waits so that Update reloads from the
        // player's data once the request finishes.
        DatosJugador.IncrementarHabilidades(habilidadesModificadas);
        aLaEspera = true;
      }

    private void OnAsignar()
    {
        // Ignored while waiting, like every edit handler here.
        if (aLaEspera)
            return;

        if (habilidadesModificadas.phabilidad > 0)
        {
            // The auto-assignment is computed from the remaining points and the current energia.
            // Each positive part is added to the working set along with its rising animation.
            Jugador_Habilidades autoAsignar = DatosJugador.GetAutoHabilidades(habilidadesModificadas.phabilidad, habilidadesModificadas.energia);
            if (autoAsignar.ataque > 0)
            {
                habilidadesModificadas.ataque += autoAsignar.ataque;
                CrearEfectoAumento(lbAtaque, autoAsignar.ataque);
            }
            if (autoAsignar.defensa > 0)
            {
                habilidadesModificadas.defensa += autoAsignar.defensa;
                CrearEfectoAumento(lbDefensa, autoAsignar.defensa);
            }
            if (autoAsignar.velocidad > 0)
            {
                habilidadesModificadas.velocidad += autoAsignar.velocidad;
                CrearEfectoAumento(lbVelocidad, autoAsignar.velocidad);
            }
            if (autoAsignar.tecnica > 0)
            {
                habilidadesModificadas.tecnica += autoAsignar.tecnica;
                CrearEfectoAumento(lbTecnica, autoAsignar.tecnica);
            }
            if (autoAsignar.energia > 0)
            {
                habilidadesModificadas.energia += autoAsignar.energia;
                CrearEfectoAumento(lbEnergia, autoAsignar.energia);
            }
            if (!_asignarUsado)
            {
                _asignarUsado = true;
                // The event carries the points still unassigned at this moment, before they are
                // zeroed.
                GA.API.Design.NewEvent("AutoAsignacion:Usada", habilidadesModificadas.phabilidad);
            }
            // All remaining points count as spent, whatever the returned split added up to. For
            // the player, the redraw then shows the confirmation buttons because phabilidad is now
            // below the baseline.
            habilidadesModificadas.phabilidad = 0;
        }

        ActualizarComponentes();
    }

    private void Cancelar()
    {
        Reset();
    }

    /// <summary>
    /// Takes points for one increase and returns how many were taken; the caller adds that amount
    /// to its stat. With an auto-repeat component the amount comes from getCantidad, capped at the
    /// points left: 3 points and an amount of 5 take 3 and leave 0. Without one it takes exactly 1.
    /// With no points it returns 0 and changes nothing.
    /// </summary>
    private int Aumentar(UIImageButton boton, UILabel label)
    {
        int numeroPulsado = 0;

        if (habilidadesModificadas.phabilidad > 0)
        {
            numeroPulsado = 1;

            if (boton.GetComponent<UIButtonAutoRepeat>() != null)
            {
                numeroPulsado = boton.GetComponent<UIButtonAutoRepeat>().getCantidad();

                if (numeroPulsado > habilidadesModificadas.phabilidad)
                    numeroPulsado = habilidadesModificadas.phabilidad;

                habilidadesModificadas.phabilidad -= numeroPulsado;
                CrearEfectoAumento(label, numeroPulsado);
            }
            else
            {
                habilidadesModificadas.phabilidad--;
                CrearEfectoAumento(label, 1);
            }
        }

        return numeroPulsado;
    }

    public void AumentarAtaque ()
    {
        if (aLaEspera)
            return;

        // Each Aumentar handler adds Aumentar's result to its own stat, so the stat rises by
        // exactly the points removed from phabilidad.
        habilidadesModificadas.ataque += Aumentar(wdgBotones.btnAtaqueUp, lbAtaque);
        ActualizarComponentes();
    }

    public void AumentarDefensa()
    {
        if (aLaEspera)
            return;

        habilidadesModificadas.defensa += Aumentar(wdgBotones.btnDefensaUp, lbDefensa);
        ActualizarComponentes();
    }


    public void AumentarTecnica()
    {
        if (aLaEspera)
            return;

        habilidadesModificadas.tecnica += Aumentar(wdgBotones.btnTecnicaUp, lbTecnica);
        ActualizarComponentes();
    }

    public void AumentarVelocidad()
    {
        if (aLaEspera)
            return;

        habilidadesModificadas.velocidad += Aumentar(wdgBotones.btnVelocidadUp, lbVelocidad);
        ActualizarComponentes();
    }

    /// <summary>
    /// Energia rises one point at a time and never past Config.Configuracion.maxenergia. At the cap
    /// no point is spent, and the localized notice is queued only if its key exists.
    /// </summary>
    public void AumentarEnergia()
    {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.phabilidad > 0)
        {
            if (habilidadesModificadas.energia < Config.Configuracion.maxenergia)
            {
                habilidadesModificadas.energia += 1;
                habilidadesModificadas.phabilidad -= 1;
                CrearEfectoAumento(lbEnergia, 1);
            }
            else
            {
                if (Config.Localizacion.mensajes.ContainsKey("habilidades_aumentarenergia"))
                {
                    ColaMensajes.EncolarMensajeBasicoServer(Config.Localizacion.mensajes["habilidades_aumentarenergia"]);
                }
            }
        }

        ActualizarComponentes();
    }

    /// <summary>
    /// Mirror of Aumentar: returns how much to take off a stat, adds that much back to phabilidad,
    /// and never goes below the baseline. With auto-repeat, a value of 12, a baseline of 10 and an
    /// amount of 5: 12 - 5 = 7 is at or below 10, so the amount becomes 2 and the stat ends at 10.
    /// Returns 0 when the stat is not above its baseline.
    /// </summary>
    private int Reducir(UIImageButton boton, UILabel label, int habilidadConcreta, int habilidadBase)
    {
        int numeroPulsado = 0;

        if (habilidadConcreta > habilidadBase)
        {
            numeroPulsado = 1;

            if (boton.GetComponent<UIButtonAutoRepeat>() != null)
            {
                numeroPulsado = boton.GetComponent<UIButtonAutoRepeat>().getCantidad();

                if (habilidadConcreta - numeroPulsado <= habilidadBase)
                    numeroPulsado = habilidadConcreta - habilidadBase;

                habilidadesModificadas.phabilidad += numeroPulsado;
                CrearEfectoDisminucion(label, numeroPulsado);
            }
            else
            {
                habilidadesModificadas.phabilidad += 1;
                // numeroPulsado is already 1 here, so the animation shows "-1".
                CrearEfectoDisminucion(label, numeroPulsado);
            }

            return numeroPulsado;
        }

        return 0;

    }

    public void ReducirAtaque()
    {
        if (aLaEspera)
            return;

        habilidadesModificadas.ataque -= Reducir(wdgBotones.btnAtaqueDown, lbAtaque, habilidadesModificadas.ataque, habilidadesBase.ataque);
        ActualizarComponentes();
    }

    public void ReducirDefensa()
    {
        if (aLaEspera)
            return;

        habilidadesModificadas.defensa -= Reducir(wdgBotones.btnDefensaDown, lbDefensa, habilidadesModificadas.defensa, habilidadesBase.defensa);
        ActualizarComponentes();
    }

    public void ReducirTecnica()
    {
        if (aLaEspera)
            return;

        habilidadesModificadas.tecnica -= Reducir(wdgBotones.btnTecnicaDown, lbTecnica, habilidadesModificadas.tecnica, habilidadesBase.tecnica);
        ActualizarComponentes();
    }

    public void ReducirVelocidad()
    {
        if (aLaEspera)
            return;

        habilidadesModificadas.velocidad -= Reducir(wdgBotones.btnVelocidadDown, lbVelocidad, habilidadesModificadas.velocidad, habilidadesBase.velocidad);
        ActualizarComponentes();
    }

    public void ReducirEnergia()
    {
        if (aLaEspera)
            return;

        // Energia drops one point at a time and only while it is above its baseline, returning
        // that point to phabilidad.
        if (habilidadesModificadas.energia > habilidadesBase.energia)
        {
            habilidadesModificadas.energia -= 1;
            habilidadesModificadas.phabilidad += 1;
            CrearEfectoDisminucion(lbEnergia, 1);
        }

        ActualizarComponentes();
    }

    /// <summary>
    /// Both effects animate a signed amount, such as "+3" or "-2", starting from the given label.
    /// </summary>
    private void CrearEfectoAumento(UILabel clon, int cifra)
    {
        UIEffect.PresetAnimacionSubiendo(clon, "+" + cifra, 30);
    }

    private void CrearEfectoDisminucion(UILabel clon, int cifra)
    {
        UIEffect.PresetAnimacionBajando(clon, "-" + cifra, 30);
    }

}

/// <summary>
/// Serializable, so Unity shows and saves these button references as one nested group on the
/// controller. The controller enables the up and down buttons for ataque, defensa, tecnica and
/// velocidad, and reads auto-repeat amounts from the up and down buttons.
/// </summary>
[System.Serializable]
public class BotonesHabilidades
{
    public UIImageButton btnAtaqueUp;
    public UIImageButton btnDefensaUp;
    public UIImageButton btnMoralUp;
    public UIImageButton btnTecnicaUp;
    public UIImageButton btnVelocidadUp;
    public UIImageButton btnEnergiaUp;
    public UIImageButton btnAtaqueDown;
    public UIImageButton btnDefensaDown;
    public UIImageButton btnMoralDown;
    public UIImageButton btnTecnicaDown;
    public UIImageButton btnVelocidadDown;
    public UIImageButton btnEnergiaDown;
}
