/*
 * Holds one team's standings row in a league division and its display data. A team counts as the
 * player's own when its id matches idmiequipo of the player's current league.
 */
using BelreVex.DataModel;
using BelreVex.DataModel.Binding;
using BelreVex.Network;
using UnityEngine;

public class DatosBaseEquipo
{
	public string nombreequipo;

	public InfoEscudoConfigurable jsonescudo;

	public ImagenCacheable imagenescudo;

	public ImagenCacheable imagenlow;

	public string color;

	public string secondcolor;

	public Equipo equipacionoficial;

	public Incremento bonus;
}

public class EquipoLiga
{
	public int id;

	public int posicion;

	public int p;

	public int pj;

	public int pg;

	public int pe;

	public int pp;

	public int ga;

	public int gc;

	public DatosBaseEquipo datosbaseequipo;

	public bool mio => id == DatosJugador.Jugador.liga.idmiequipo;

	/// <summary>
	/// Goals for minus goals against; Liga.CalcularPosiciones uses it as the second sort key, after
	/// points.
	/// </summary>
	public int golaverage => ga - gc;
}
