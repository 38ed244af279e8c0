/// <summary>
/// Opciones (secciones) de la barra de menú inferior.
/// </summary>
public enum EOpcionesBarraMenu
{
	Home,
	Retos,
	Carrera,
	Propiedades,
	Crafting,
	Tienda,
	Opciones,
	WorldCup
}
