// Efecto de un premio de liga sobre la división (ascenso, descenso o nada).

/// <summary>
/// Lo que supone un rango de posiciones de la liga: nada, ascenso directo, ascenso de promoción o descenso.
/// </summary>
public enum PremioLigaAscensoDescenso
{
	/// <summary>
	/// The integer values follow the declaration order, with nada as 0.
	/// </summary>
	nada,
	ascenso1,
	ascenso2,
	descenso
}
