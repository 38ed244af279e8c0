/*
 * Pairs a level count with a skills object after a league prize.
 */
using BelreVex.DataModel;

public class RecogidoPremioLiga
{
	public int nivelsubido;

	public Jugador_Habilidades habilidades;
}
