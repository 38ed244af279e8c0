/// <summary>
/// Iconos del sistema que UIRemoteSystemIcon descarga del CDN.
/// </summary>
public enum SystemRemoteIcons
{
    Escudo,
    FondoPuntos,
    IconoIrAEscudos,
    IconoEscudoColor
}
