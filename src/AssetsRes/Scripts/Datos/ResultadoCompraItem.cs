// Respuesta del servidor a la compra de un objeto de la tienda.

/// <summary>
/// Respuesta de setComprarObjeto: el objeto comprado (la copia del jugador).
/// </summary>
public class ResultadoCompraItem
{
    /// <summary>
    /// Stays null unless the reply fills it in.
    /// </summary>
    public Item objeto;
}
