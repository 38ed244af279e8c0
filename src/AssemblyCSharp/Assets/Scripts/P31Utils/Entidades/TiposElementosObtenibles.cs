/// <summary>
/// Qué se ha obtenido en un mensaje de obtención (MensajeGUIObtencion).
/// </summary>
public enum TiposElementosObtenibles
{
    ItemIndividual,
    ItemMejorado,
    ItemCashVender,
    MaterialIndividual,
    VariosMateriales,
    PremioPorFans,
    MisionRecibida,
    MisionCompletada,
    Otros
}
