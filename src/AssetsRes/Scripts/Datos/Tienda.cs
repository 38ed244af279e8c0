// Datos de la tienda (objetos por categoría y página, packs) y la transacción de una compra con dinero real.

using System.Collections.Generic;

/// <summary>
/// Respuesta de la tienda del servidor (getObjetos: una página de objetos de una categoría; getPacks: los packs)
/// y, en el jugador, el catálogo de objetos ya recibido por categoría y posición.
/// </summary>
public class Tienda
{
    /// <summary>
    /// Transacción de compra con dinero real abierta en el servidor (setCompraCreditos / setCompraEscudos) antes de pagar en la plataforma.
    /// </summary>
    public class Transaccion
    {
        public int idtransaccion;
    }

    /// <summary>Objetos de la página pedida.</summary>
    public List<Item> objetos;
    /// <summary>Packs a la venta.</summary>
    public List<PackTienda> packs;
    /// <summary>Número total de objetos de la categoría pedida.</summary>
    public int totalpercategory;
    /// <summary>Objetos por página del servidor.</summary>
    public int elementsperpage;

    /// <summary>
    /// Catálogo recibido: por categoría, los objetos por su posición en la lista de la tienda.
    /// </summary>
    public Dictionary<EInventarioSlot, Dictionary<int, Item>> ItemCatalog
    {
        get { return _catalogo; }
    }

    /// <summary>
    /// Sparse per category. Pages fill in their own positions as they arrive, so gaps mean pages
    /// not yet received.
    /// </summary>
    private Dictionary<EInventarioSlot, Dictionary<int, Item>> _catalogo = new Dictionary<EInventarioSlot, Dictionary<int, Item>>();
    private Dictionary<EInventarioSlot, int> _totales = new Dictionary<EInventarioSlot, int>();

    /// <summary>
    /// Pone el estado de venta a los objetos recibidos de la tienda: bloqueado si el jugador no tiene el nivel,
    /// a la venta limitada si es una edición limitada y a la venta en otro caso.
    /// </summary>
    public static void PostProcess(List<Item> objetos)
    {
        if (objetos == null)
        {
            return;
        }
        // With no player data the level is 0, so every item above level 0 ends up locked.
        int nivelJugador = 0;
        if (DatosJugador.ExisteInstancia && DatosJugador.Jugador != null && DatosJugador.Jugador.recursos != null)
        {
            nivelJugador = DatosJugador.Jugador.recursos.nivel;
        }
        foreach (Item objeto in objetos)
        {
            // The level check comes first, so a limited edition the player cannot reach yet shows
            // as locked, not limited.
            if (objeto.nivel > nivelJugador)
            {
                objeto.state = Item.State.Locked;
            }
            else if (objeto.IsEdicionLimitada())
            {
                objeto.state = Item.State.AvailLimited;
            }
            else
            {
                objeto.state = Item.State.Available;
            }
        }
    }

    /// <summary>
    /// Guarda en el catálogo de la categoría los objetos de una página, a partir de la posición dada,
    /// y el total de objetos de la categoría (totalpercategory).
    /// </summary>
    public void UpdateItemsCatalog(EInventarioSlot categoria, List<Item> nuevos, int primeraPosicion)
    {
        Dictionary<int, Item> catalogo;
        // A category's map is created the first time one of its pages arrives.
        if (!_catalogo.TryGetValue(categoria, out catalogo))
        {
            catalogo = new Dictionary<int, Item>();
            _catalogo[categoria] = catalogo;
        }
        if (nuevos != null)
        {
            for (int i = 0; i < nuevos.Count; i++)
            {
                // Positions are absolute within the category. Example: primeraPosicion 20 with 5
                // items fills keys 20 to 24. A position received again is overwritten.
                catalogo[primeraPosicion + i] = nuevos[i];
            }
        }
        // The total comes from this instance's totalpercategory, so that field must hold the value
        // from the reply for this same page before the call.
        _totales[categoria] = totalpercategory;
    }

    /// <summary>
    /// Número total de objetos de la categoría en la tienda (0 si aún no se ha pedido).
    /// </summary>
    public int GetTotalItemsForCategory(EInventarioSlot categoria)
    {
        int total;
        // A category that has never been requested reads as 0, not as an error.
        return _totales.TryGetValue(categoria, out total) ? total : 0;
    }
}
