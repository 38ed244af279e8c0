/// <summary>
/// Errores del servidor que en vez de un mensaje abren una compra o recarga
/// (campo "tipoespecial" de la respuesta y de las ofertas especiales).
/// </summary>
public enum EErroresEspeciales
{
    /// <summary>
    /// Explicit values: renumbering changes which section a received tipoespecial opens.
    /// </summary>
    Mensaje_Energia = 1,
    Mensaje_Escudos = 2,
    Mensaje_Tickets = 3,
    Mensaje_Cash = 4
}
