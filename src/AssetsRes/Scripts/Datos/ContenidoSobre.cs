// Contenido de un sobre (compra de un sobre de la tienda o premio de un torneo).

/// <summary>
/// Respuesta de setComprarSobre y de setTorneoFinalizado. El cliente sólo comprueba el error de la respuesta; no lee ningún campo.
/// </summary>
public class ContenidoSobre
{
}
