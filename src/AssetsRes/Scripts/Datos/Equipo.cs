// El equipo (lo que lleva puesto) de un jugador o de un rival.

/// <summary>
/// Objetos puestos, uno por ranura del vestuario. Lo manda el servidor (getEquipacion) y también viene en los detalles de un rival.
/// </summary>
public class Equipo
{
    public Item camiseta;
    public Item pantalon;
    public Item medias;
    public Item botas;
    public Item balon;
    public Item amuleto;

    /// <summary>Moral extra que dan las propiedades del jugador (se suma a la energía).</summary>
    public int moralextra;

    /// <summary>
    /// El objeto puesto en una ranura (null si no hay).
    /// </summary>
    public Item GetItemSlot(EInventarioSlot slot)
    {
        switch (slot)
        {
            case EInventarioSlot.Camiseta:
                return camiseta;
            case EInventarioSlot.Pantalon:
                return pantalon;
            case EInventarioSlot.Medias:
                return medias;
            case EInventarioSlot.Botas:
                return botas;
            case EInventarioSlot.Balon:
                return balon;
            case EInventarioSlot.Amuleto:
                return amuleto;
            // Values outside 1..6, such as 0, return null.
            default:
                return null;
        }
    }

    /// <summary>
    /// Pone el objeto en la ranura de su categoría.
    /// </summary>
    public void SetEquipado(Item objeto)
    {
        if (objeto == null)
        {
            return;
        }
        // An object with an unknown category is ignored, and no slot changes.
        switch (objeto.GetCategoria())
        {
            case EInventarioSlot.Camiseta:
                camiseta = objeto;
                break;
            case EInventarioSlot.Pantalon:
                pantalon = objeto;
                break;
            case EInventarioSlot.Medias:
                medias = objeto;
                break;
            case EInventarioSlot.Botas:
                botas = objeto;
                break;
            case EInventarioSlot.Balon:
                balon = objeto;
                break;
            case EInventarioSlot.Amuleto:
                amuleto = objeto;
                break;
        }
    }

    /// <summary>
    /// True si el objeto (o la copia del jugador con el mismo id) está puesto.
    /// </summary>
    public bool GetEquipado(Item objeto)
    {
        if (objeto == null)
        {
            return false;
        }
        Item puesto = GetItemSlot(objeto.GetCategoria());
        if (puesto == null)
        {
            return false;
        }
        // A zero id matches only the very same instance, so two different objects with id 0 never
        // count as the same.
        return puesto == objeto || (objeto.id != 0 && puesto.id == objeto.id);
    }

    /// <summary>
    /// Suma los incrementos de los objetos puestos, el bonus del equipo (si lo hay) y la moral extra a las habilidades dadas.
    /// </summary>
    public void AplicarIncrementos(ref Jugador_Habilidades habilidades, Incremento bonus)
    {
        // A null argument is replaced by a new instance, which is why it is passed by ref.
        if (habilidades == null)
        {
            habilidades = new Jugador_Habilidades();
        }
        foreach (Item objeto in Objetos())
        {
            if (objeto != null)
            {
                Sumar(habilidades, objeto.incremento);
            }
        }
        // A null bonus adds nothing, because Sumar skips null.
        Sumar(habilidades, bonus);
        // moralextra is added once, after items and bonus, and goes to energia like item moral.
        habilidades.energia += moralextra;
    }

    /// <summary>
    /// Total de puntos que aportan los objetos puestos.
    /// </summary>
    public int CalcularIncrementoTotalAcumulado()
    {
        int total = 0;
        foreach (Item objeto in Objetos())
        {
            if (objeto != null)
            {
                // Only totalincrementos is summed. The team bonus and moralextra are not included.
                total += objeto.totalincrementos;
            }
        }
        return total;
    }

    /// <summary>
    /// Copia del equipo (mismos objetos) para probar cambios sin tocar el original.
    /// </summary>
    public Equipo Clone()
    {
        // This is a shallow copy. Slot assignments are independent, but the Item objects are
        // shared, so changing an item's state in the clone also changes the original.
        return (Equipo)MemberwiseClone();
    }

    /// <summary>
    /// Tras recibir el equipo: los objetos puestos quedan en estado Equipped.
    /// </summary>
    public void PostProcess()
    {
        foreach (Item objeto in Objetos())
        {
            if (objeto != null)
            {
                objeto.state = Item.State.Equipped;
            }
        }
    }

    Item[] Objetos()
    {
        // This builds a new array on each call, in a fixed slot order. Empty slots appear as null
        // entries.
        return new Item[] { camiseta, pantalon, medias, botas, balon, amuleto };
    }

    static void Sumar(Jugador_Habilidades habilidades, Incremento incremento)
    {
        if (incremento == null)
        {
            return;
        }
        habilidades.ataque += incremento.ataque;
        habilidades.defensa += incremento.defensa;
        habilidades.tecnica += incremento.tecnica;
        habilidades.velocidad += incremento.velocidad;
        // Moral goes to energia, since Jugador_Habilidades is summed with no moral field.
        habilidades.energia += incremento.moral;
    }
}
