// Un objeto del vestuario (camiseta, pantalón, medias, botas, balón, amuleto), de la tienda o del jugador.

using System;

/// <summary>
/// Objeto equipable. Lo manda el servidor en el vestuario del jugador, en la tienda, en los packs y en las recompensas.
/// "id" es el identificador del objeto del jugador (su copia) e "idobjeto" el del objeto del catálogo.
/// </summary>
public class Item
{
    /// <summary>
    /// Situación del objeto para el jugador: bloqueado por nivel, a la venta, a la venta en edición limitada, comprado o puesto.
    /// </summary>
    public enum State
    {
        Locked,
        Available,
        AvailLimited,
        Bought,
        Equipped
    }

    /// <summary>
    /// Moneda en la que se paga el objeto en la tienda.
    /// </summary>
    public enum PriceType
    {
        Cash,
        Shields
    }

    public int id;
    public int idobjeto;
    /// <summary>
    /// This is cast directly to EInventarioSlot. Values outside 1..6 match no slot.
    /// </summary>
    public int idcategoria;
    public string nombre;
    public int nivel;

    public ImagenCacheable imagen;
    public ImagenCacheable textura;

    /// <summary>Valor del objeto (para ordenar y para calcular costes).</summary>
    public float vo;
    public float duracionactual;
    public float duracionmaxima;

    /// <summary>Puntos que suma el objeto a cada habilidad cuando está puesto.</summary>
    public Incremento incremento;
    /// <summary>Suma de todos los puntos que aporta el objeto.</summary>
    public int totalincrementos;

    // Datos de tienda
    public int precio;
    public PriceType tiendaprecio;
    public int costeCreditos;
    public int costeEscudos;
    public int oldcosteDinero;
    public int oldcosteEscudos;
    public int descuento;
    /// <summary>Unidades que quedan si es una edición limitada por stock (0 si no lo es).</summary>
    public int stock;
    /// <summary>Segundos que quedan de oferta si es una edición limitada por tiempo (0 si no lo es), contados desde que llegó.</summary>
    public int timeleft;
    /// <summary>Distinto de 0 si es una oferta personalizada para el jugador.</summary>
    public int personalizado;

    /// <summary>
    /// Client code sets this as objects move between wardrobe and equipment (Equipamiento, Equipo,
    /// Jugador).
    /// </summary>
    public State state;

    // Momento en que se recibió el objeto, para descontar el tiempo de oferta.
    [NonSerialized]
    private DateTime _recibido = DateTime.Now;

    /// <summary>
    /// La ranura del vestuario del objeto.
    /// </summary>
    public EInventarioSlot GetCategoria()
    {
        return (EInventarioSlot)idcategoria;
    }

    /// <summary>
    /// Se puede comprar: está a la venta (normal o limitada).
    /// </summary>
    public bool CanBuy
    {
        // Locked, Bought and Equipped objects cannot be bought.
        get { return state == State.Available || state == State.AvailLimited; }
    }

    public bool IsPersonalizado()
    {
        return personalizado != 0;
    }

    public bool IsEdicionLimitadaStock()
    {
        // Only a positive stock counts. 0 means no stock limit.
        return stock > 0;
    }

    public bool IsEdicionLimitadaTiempo()
    {
        return timeleft > 0;
    }

    /// <summary>
    /// Edición limitada: por stock, por tiempo o personalizada.
    /// </summary>
    public bool IsEdicionLimitada()
    {
        // A personalised offer counts as limited even with no stock or time limit.
        return IsEdicionLimitadaStock() || IsEdicionLimitadaTiempo() || IsPersonalizado();
    }

    /// <summary>
    /// Tiempo que le queda a la oferta (nunca negativo).
    /// </summary>
    public TimeSpan GetTimeLeft()
    {
        // The count starts from when this object was created. Example: timeleft 3600, created 10
        // minutes ago, leaves 50 minutes. It uses the local clock, so changing the device time
        // shifts it.
        TimeSpan restante = TimeSpan.FromSeconds(timeleft) - (DateTime.Now - _recibido);
        return restante > TimeSpan.Zero ? restante : TimeSpan.Zero;
    }

    /// <summary>
    /// Respuesta al mensaje de objeto obtenido (fabricado, premio...): si se acepta, se equipa el objeto.
    /// </summary>
    public void CompradoFabricadoCallback(bool aceptado)
    {
        if (aceptado)
        {
            // Declining leaves the object in the wardrobe unequipped.
            DatosJugador.EquiparObjeto(this);
        }
    }

    /// <summary>
    /// Respuesta al mensaje de objeto comprado en la tienda (ya queda puesto en el equipo): se muestra puesto en el jugador.
    /// </summary>
    public void CompradoYEquipadoCallback(bool aceptado)
    {
        // This only runs while DatosJugador exists and the player already has equipment.
        if (DatosJugador.ExisteInstancia && DatosJugador.Jugador != null && DatosJugador.Jugador.equipo != null)
        {
            DatosJugador.ObtenerDatosJugador().ObjetoEquipado(this);
        }
    }

    public override string ToString()
    {
        return nombre;
    }
}
