/// <summary>
/// Pestañas de la pantalla de fans.
/// </summary>
public enum TabsFans
{
	MisFans,
	ConseguirMas,
	Premios
}
