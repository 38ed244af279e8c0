// Paquetes de escudos o dinero del juego que se compran con dinero real, y el catálogo recibido.

/// <summary>
/// Paquete del catálogo de compra (getCatalogoEscudos / getCatalogoCreditos): cuántos escudos o créditos da y su producto en la plataforma.
/// Los datos de moneda, céntimos y precio a mostrar los rellena el cliente con lo que responde la plataforma de pago.
/// </summary>
public class CambioPaquete
{
    public int id;
    public string nombre;
    public ImagenCacheable imagen;
    /// <summary>Identificador del producto en la plataforma de pago.</summary>
    public string product;
    /// <summary>Cantidad que da el paquete (incluida la gratis).</summary>
    public int cantidad;
    /// <summary>Parte de la cantidad que es de regalo.</summary>
    public int gratis;
    /// <summary>Distinto de 0 si el paquete es de escudos gratis (por ver vídeos, ofertas...), sin producto de pago.</summary>
    public int escudosgratis;
    /// <summary>Distinto de 0 si es un paquete especial (destacado).</summary>
    public int especial;
    /// <summary>Precio de referencia (texto con punto decimal, en euros).</summary>
    public string precio;

    // Rellenado por el cliente con los datos de la plataforma
    public string moneda;
    /// <summary>
    /// These three fields are filled by the client from the payment platform's answer, not by the
    /// catalogue.
    /// </summary>
    public int centimos;
    public string precioDisplay;
    public bool noDisponible;
}

/// <summary>
/// Catálogos de compra recibidos (null hasta pedirlos).
/// </summary>
public static class Catalogo
{
    /// <summary>
    /// Both stay null until each catalogue arrives, so readers must check for null.
    /// </summary>
    public static CambioPaquete[] Dinero;
    public static CambioPaquete[] Escudos;
}
