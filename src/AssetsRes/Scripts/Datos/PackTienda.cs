// Un pack de la tienda (varios objetos juntos, que se pueden comprar potenciados).

using System;
using System.Collections.Generic;

/// <summary>
/// Pack de objetos a la venta por escudos. "price" es su precio (ya con el descuento aplicado), "descuento" la fracción rebajada (0.2 = 20%).
/// Se puede comprar potenciado: cada punto de potencia suma "incrementomejora" puntos a cada objeto y cuesta como mejorarlos.
/// </summary>
public class PackTienda
{
    public int idpack;
    public string nombre;
    public int nivel;
    public List<Item> objetos = new List<Item>();
    public int price;
    public float descuento;
    public int incrementomejora;
    /// <summary>Unidades que quedan si es una edición limitada por stock (0 si no lo es).</summary>
    public int stock;
    /// <summary>Segundos que quedan de oferta si es una edición limitada por tiempo (0 si no lo es), contados desde que llegó.</summary>
    public int timeleft;

    /// <summary>
    /// Set when the object is built, so timeleft counts down from the moment the reply was turned
    /// into this pack.
    /// </summary>
    [NonSerialized]
    private DateTime _recibido = DateTime.Now;

    /// <summary>
    /// Coste en escudos del pack con la potencia dada.
    /// </summary>
    public int GetCoste(int potencia)
    {
        int sinDescuento;
        return GetCoste(potencia, out sinDescuento);
    }

    /// <summary>
    /// Coste en escudos del pack con la potencia dada, y el que tendría sin descuento.
    /// </summary>
    public int GetCoste(int potencia, out int costeSinDescuento)
    {
        // price already has the discount taken off, so dividing by (1 - descuento) recovers the
        // list price. Example: price 80, descuento 0.2 gives 100.
        double factor = 1.0 - descuento;
        // With descuento of 1 or more the factor is not positive, so price is used as is and there
        // is no division by zero or sign flip.
        double baseSinDescuento = factor > 0 ? price / factor : price;

        int numObjetos = objetos != null ? objetos.Count : 0;
        int costePunto = (Config.Configuracion != null) ? Config.Configuracion.costebasemejoraobjetos : 0;
        // Negative potencia counts as 0, and so does a missing configuration. Example: potencia 2,
        // incrementomejora 5, 3 objects, cost per point 10 gives 300.
        double extra = Math.Max(0, potencia) * incrementomejora * numObjetos * costePunto;

        costeSinDescuento = (int)Math.Round(baseSinDescuento + extra, MidpointRounding.AwayFromZero);
        // The upgrade extra gets the same discount as the base price. Example: 80 + 300 × 0.8 =
        // 320 here, against 400 without discount. Halves round away from zero.
        return (int)Math.Round(price + extra * (factor > 0 ? factor : 1.0), MidpointRounding.AwayFromZero);
    }

    public bool IsEdicionLimitadaStock()
    {
        return stock > 0;
    }

    public bool IsEdicionLimitadaTiempo()
    {
        return timeleft > 0;
    }

    /// <summary>
    /// Edición limitada por stock o por tiempo.
    /// </summary>
    public bool IsLimitado()
    {
        return IsEdicionLimitadaStock() || IsEdicionLimitadaTiempo();
    }

    /// <summary>
    /// Tiempo que le queda a la oferta (nunca negativo).
    /// </summary>
    public TimeSpan GetTiempoRestante()
    {
        TimeSpan restante = TimeSpan.FromSeconds(timeleft) - (DateTime.Now - _recibido);
        // Clamped so an offer that has expired reads as zero, not as a negative span.
        return restante > TimeSpan.Zero ? restante : TimeSpan.Zero;
    }

    /// <summary>
    /// Igual que <see cref="GetTiempoRestante"/>.
    /// </summary>
    public TimeSpan GetTimeLeft()
    {
        return GetTiempoRestante();
    }
}
