/*
 * A league or cup match between two team ids, with scores r1 for the home side and r2 for the away
 * side. Preprocesar links the ids to EquipoLiga rows, either from one division or searched across
 * a whole league, and sets the state from whether the matchday is over. Finalizar then applies the
 * result to both teams' standings, in league play only, and marks the match finished.
 */
using BelreVex.DataModel;
using BelreVex.DataModel.Binding;
using UnityEngine;

public class PartidoLiga
{
	public EEstadoPartidoLiga estado;

	public int id1;

	public int id2;

	public int r1;

	public int r2;

	public EquipoLiga equipoAnfitrion;

	public EquipoLiga equipoVisitante;

	public PartidoLiga()
	{
		estado = EEstadoPartidoLiga.SinComenzar;
	}

	public PartidoLiga(int idanf, int idvis)
	{
		id1 = idanf;
		id2 = idvis;
		estado = EEstadoPartidoLiga.SinComenzar;
	}

	/// <summary>
	/// A missing team is only logged and left null; mio and Finalizar need both teams linked.
	/// </summary>
	public void Preprocesar(Liga.Division division, bool jonadaAcabada)
	{
		equipoAnfitrion = null;
		equipoVisitante = null;
		equipoAnfitrion = division.equipos.Find((EquipoLiga obj) => obj.id == id1);
		equipoVisitante = division.equipos.Find((EquipoLiga obj) => obj.id == id2);
		if (equipoAnfitrion == null)
		{
			global::UnityEngine.Debug.Log("PartidoLiga::Preprocesar - Se ha quedado un equipo sin conectar en un partido(anfitrion) : id " + id1);
		}
		if (equipoVisitante == null)
		{
			global::UnityEngine.Debug.Log("PartidoLiga::Preprocesar - Se ha quedado un equipo sin conectar en un partido(visitante) : id " + id2);
		}
		// Marking a past matchday finished here leaves standings untouched, because Finalizar
		// returns early on finished matches.
		estado = (jonadaAcabada ? EEstadoPartidoLiga.Finalizado : EEstadoPartidoLiga.SinComenzar);
	}

	/// <summary>
	/// Searches each division until both teams are found, because cup matches can cross divisions.
	/// </summary>
	public void Preprocesar(Liga liga, bool jonadaAcabada)
	{
		equipoAnfitrion = null;
		equipoVisitante = null;
		foreach (Liga.Division division in liga.divisiones)
		{
			if (equipoAnfitrion == null)
			{
				equipoAnfitrion = division.equipos.Find((EquipoLiga obj) => obj.id == id1);
			}
			if (equipoVisitante == null)
			{
				equipoVisitante = division.equipos.Find((EquipoLiga obj) => obj.id == id2);
			}
			if (equipoAnfitrion != null && equipoVisitante != null)
			{
				break;
			}
		}
		if (equipoAnfitrion == null)
		{
			global::UnityEngine.Debug.Log("PartidoLiga::Preprocesar - Se ha quedado un equipo sin conectar en un partido(anfitrion) : id " + id1);
		}
		if (equipoVisitante == null)
		{
			global::UnityEngine.Debug.Log("PartidoLiga::Preprocesar - Se ha quedado un equipo sin conectar en un partido(visitante) : id " + id2);
		}
		estado = (jonadaAcabada ? EEstadoPartidoLiga.Finalizado : EEstadoPartidoLiga.SinComenzar);
	}

	/// <summary>
	/// Returns at once if the match is already finished, so a result is not counted twice. In
	/// league play a win gives 3 points and a draw 1 each; for example, r1 2 and r2 2 add a draw
	/// and 1 point to each side. In the cup only the state changes.
	/// </summary>
	public void Finalizar()
	{
		if (estado == EEstadoPartidoLiga.Finalizado)
		{
			return;
		}
		if (equipoVisitante == null || equipoAnfitrion == null)
		{
			global::UnityEngine.Debug.LogError("Intentando terminar un partido que no tiene bien los vinculos");
			return;
		}
		if (!DatosJugador.Jugador.liga.tocacopa)
		{
			equipoVisitante.ga += r2;
			equipoVisitante.gc += r1;
			equipoAnfitrion.ga += r1;
			equipoAnfitrion.gc += r2;
			equipoVisitante.pj++;
			equipoAnfitrion.pj++;
			if (r1 > r2)
			{
				equipoAnfitrion.pg++;
				equipoVisitante.pp++;
				equipoAnfitrion.p += 3;
			}
			else if (r1 < r2)
			{
				equipoVisitante.pg++;
				equipoAnfitrion.pp++;
				equipoVisitante.p += 3;
			}
			else
			{
				equipoAnfitrion.pe++;
				equipoVisitante.pe++;
				equipoAnfitrion.p++;
				equipoVisitante.p++;
			}
		}
		estado = EEstadoPartidoLiga.Finalizado;
	}

	public bool mio => equipoAnfitrion.mio || equipoVisitante.mio;
}
