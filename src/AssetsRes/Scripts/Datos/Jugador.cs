// El jugador (todos sus datos en el cliente, una única instancia en DatosJugador).

using System;

/// <summary>
/// Datos del jugador: recursos, habilidades, aspecto, equipo y vestuario, inventario, tienda, carrera, liga, fans, misiones, correo...
/// Se rellenan con las respuestas del servidor (ver DatosJugador).
/// </summary>
public class Jugador
{
    /// <summary>Empieza a cero (IsZero: nivel 0) hasta que llega home/getRecursos; las barras y DatosJugador.AsignarRecursos cuentan con que no sea null.</summary>
    public Jugador_Recursos recursos = new Jugador_Recursos();
    public Jugador_Habilidades habilidades;
    public Jugador_Fisico fisico;

    /// <summary>Lo que lleva puesto.</summary>
    public Equipo equipo;
    /// <summary>Todos sus objetos.</summary>
    public Equipamiento equipamiento;
    public Inventario inventario;
    public IndiceCrafting recetario;
    /// <summary>Empieza vacía (sin packs) hasta que llegan los de la tienda; la oferta de la home la recorre al entrar.</summary>
    public Tienda tienda = new Tienda { packs = new System.Collections.Generic.List<PackTienda>() };

    public Carrera carrera;
    public Liga liga;
    public InfoFans fans;
    public InfoRegalos regalos;
    public PropiedadesJugador propiedades;
    public Misiones misiones;
    public ListaMensajesMail mensajesMail;

    /// <summary>True si el jugador ha pagado y no debe ver publicidad.</summary>
    public bool sinpublicidad;

    /// <summary>Periódico que se muestra al entrar.</summary>
    public ListaNoticias PrimerPeriodico;
    /// <summary>Bonus diario pendiente de mostrar al entrar (null si no hay).</summary>
    public GUIDailyBonus.DatosDailyBonus PrimerDailyBonus;
    /// <summary>Momento en que estará listo el siguiente bonus diario.</summary>
    public DateTime SiguienteDailybonus;

    /// <summary>
    /// Habilidades del jugador con lo que suma el equipo que lleva puesto y el bonus de su equipo.
    /// </summary>
    public Jugador_Habilidades GetHabilidadesConEquipoActual()
    {
        // Increments are added to this new object, not to habilidades, so calling this repeatedly
        // does not pile up bonuses.
        Jugador_Habilidades total = new Jugador_Habilidades(habilidades);
        if (equipo != null)
        {
            // A null Config.BonusEquipoActual adds nothing.
            equipo.AplicarIncrementos(ref total, Config.BonusEquipoActual);
        }
        return total;
    }

    /// <summary>
    /// Añade un objeto conseguido al vestuario, o lo sustituye si ya estaba (mismo id). Queda como comprado.
    /// </summary>
    public void ActualizarOAnyadirAEquipamiento(Item objeto)
    {
        if (objeto == null)
        {
            return;
        }
        if (equipamiento == null)
        {
            equipamiento = new Equipamiento();
        }
        if (equipamiento.objetos == null)
        {
            equipamiento.objetos = new System.Collections.Generic.List<Item>();
        }
        // The state is always set to Bought, even when the entry it replaces was Equipped.
        objeto.state = Item.State.Bought;
        // Entries are matched by id, so the first object with the same id is replaced.
        int indice = equipamiento.objetos.FindIndex(o => o.id == objeto.id);
        if (indice >= 0)
        {
            equipamiento.objetos[indice] = objeto;
        }
        else
        {
            equipamiento.objetos.Add(objeto);
        }
    }

    /// <summary>
    /// Sustituye un objeto del jugador por su nueva versión (p. ej. tras mejorarlo), en el vestuario y en el equipo si lo lleva puesto.
    /// </summary>
    public void ActualizarObjeto(Item objeto)
    {
        if (objeto == null)
        {
            return;
        }
        // This is checked before the wardrobe is touched, so it reflects what is worn before the
        // update.
        bool puesto = equipo != null && equipo.GetEquipado(objeto);
        if (equipamiento != null && equipamiento.objetos != null)
        {
            int indice = equipamiento.objetos.FindIndex(o => o.id == objeto.id);
            if (indice >= 0)
            {
                // The wardrobe entry's state is kept (e.g. Bought). If there is no entry, the
                // object keeps its own state.
                objeto.state = equipamiento.objetos[indice].state;
                equipamiento.objetos[indice] = objeto;
            }
        }
        if (puesto)
        {
            // Being worn overrides the wardrobe state, and the slot now points at the same new
            // instance as the wardrobe.
            objeto.state = Item.State.Equipped;
            equipo.SetEquipado(objeto);
        }
    }
}
