/// <summary>
/// Botones de la barra de recursos (dinero, escudos, energía, tickets) y los accesos a habilidades y subida de nivel.
/// </summary>
public enum EOpcionesBarraRecursos
{
	Dinero,
	Escudos,
	Energia,
	Tickets,
	AbrirHabilidades,
	AbrirSubidaNvl
}
