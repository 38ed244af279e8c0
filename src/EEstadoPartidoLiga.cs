// Estado de un partido de una jornada de liga.

/// <summary>
/// Estado de un partido de liga dentro de la jornada.
/// </summary>
public enum EEstadoPartidoLiga
{
	/// <summary>
	/// The values keep their declared order, and SinComenzar is 0, the default of any unset field.
	/// </summary>
	SinComenzar,
	EnJuego,
	Finalizado
}
