// El vestuario del jugador (todos los objetos que tiene).

using System.Collections.Generic;

/// <summary>
/// Todos los objetos del jugador (los comprados, ganados o fabricados). Lo manda el servidor (getEquipamiento).
/// </summary>
public class Equipamiento
{
    public List<Item> objetos = new List<Item>();

    /// <summary>
    /// Pone el mismo estado a todos los objetos.
    /// </summary>
    public void SetState(Item.State estado)
    {
        // A null list is a no-op.
        if (objetos == null)
        {
            return;
        }
        foreach (Item objeto in objetos)
        {
            objeto.state = estado;
        }
    }

    /// <summary>
    /// Marca como puestos los objetos que lleva el equipo y como comprados los demás (todo lo del vestuario es del jugador),
    /// y hace que el equipo apunte a los objetos del vestuario.
    /// </summary>
    public void ActualizarEquipados(Equipo equipo)
    {
        if (objetos == null || equipo == null)
        {
            return;
        }
        foreach (Item objeto in objetos)
        {
            // The match goes by id, so the equipment slot is repointed at the wardrobe's instance,
            // and later state changes show in both.
            if (equipo.GetEquipado(objeto))
            {
                objeto.state = Item.State.Equipped;
                equipo.SetEquipado(objeto);
            }
            else
            {
                // Anything not worn becomes Bought, whatever state it had before.
                objeto.state = Item.State.Bought;
            }
        }
    }
}
