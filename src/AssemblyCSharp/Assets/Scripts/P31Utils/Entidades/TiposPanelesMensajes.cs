/// <summary>
/// Paneles de mensaje de PanelesFullscreen. Cada MensajeGUI dice qué panel necesita.
/// </summary>
public enum TiposPanelesMensajes
{
    Basico,
    Confirmacion,
    Obtenciones,
    ObtencionesEspecial,
    Recarga,
    RecompensaAnimada,
    Selector,
    Tienda,
    TiendaDinero,
    TiendaEscudos,
    EscudosGratis,
    Tutorial,
    Habilidades,
    SubidaNvl
}
