// Torneos (listado del servidor y el torneo que se está jugando).

/// <summary>
/// Torneos: el que ha elegido el jugador para jugar sus partidos (null si juega retos, liga o carrera).
/// </summary>
public class Torneos
{
	/// <summary>
	/// Un torneo del listado del servidor (torneos/getListado).
	/// </summary>
	public class Torneo
	{
		public int idtorneo;
		public string nombre;
		public string descripcion;
		public int victorias;				// Retos ganados mientras el torneo está abierto
		public int victoriasnecesarias;		// Retos que hay que ganar para acabarlo
		/// <summary>
		/// Any negative value, not only -1, leaves the time label empty in the tournament list.
		/// </summary>
		public long segundosrestantes;		// -1 si no acaba nunca
		public bool finalizado;				// Acabado: se puede recoger el premio
		public ImagenCacheable imagen;
	}

	/// <summary>Torneo que se está jugando (null si no se juega ninguno).</summary>
	public static Torneo TorneoSeleccionado;

	/// <summary>
	/// Identificador del torneo que se está jugando, o null si no se juega ninguno.
	/// </summary>
	public static int? GetId()
	{
		// Nothing selected gives null, so callers can tell it apart from a tournament with id 0.
		if (TorneoSeleccionado == null)
		{
			return null;
		}
		return TorneoSeleccionado.idtorneo;
	}

	/// <summary>
	/// Olvida el torneo seleccionado (al volver al menú de retos).
	/// </summary>
	public static void LimpiarDatos()
	{
		TorneoSeleccionado = null;
	}
}
