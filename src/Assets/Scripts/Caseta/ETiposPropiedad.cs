// Tipos de propiedad del jugador (casa, jardín, patio, vehículo).

/// <summary>
/// Tipo de una propiedad del jugador. El servidor lo manda por su nombre ("casa", "jardin", ...).
/// </summary>
public enum ETiposPropiedad
{
	/// <summary>
	/// Each name also builds a text key, "propiedades_" + name, for example "propiedades_jardin".
	/// </summary>
	casa,
	jardin,
	patio,
	vehiculo
}
