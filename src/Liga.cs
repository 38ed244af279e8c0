/*
 * Holds the client-side state of a league season and its cup: divisions with standings, a sliding
 * window of matchdays, cup rounds, the next rival and pending offers. After loading,
 * PreprocesarJornadas links each match to its teams and CalcularPosiciones sorts the standings.
 * AvanzarJornada records the player's result, applies other results and the next matchday received
 * from outside, and re-sorts. tocacopa decides whether the current step is a cup round or a league
 * matchday, and most queries branch on it. ProcesarOfertas replaces or merges the league held by
 * DatosJugador.Jugador.
 */
using System;
using System.Collections.Generic;
using BelreVex;
using BelreVex.DataModel;
using BelreVex.DataModel.Binding;
using UnityEngine;

public class Liga
{
	public class LigaInicial
	{
		public int idliga;

		public ImagenCacheable imagen;

		/// <summary>
		/// Looks up this league's id in the localized list of the current config. Returns an empty
		/// string when there is no config, no list or no match.
		/// </summary>
		public string nombre
		{
			get
			{
				if (Config.ConfigActual != null && Config.ConfigActual.localizacion.ligasdisponibles != null)
				{
					foreach (Config.DatosLigaLocalizados ligasdisponible in Config.ConfigActual.localizacion.ligasdisponibles)
					{
						if (ligasdisponible.clave == idliga)
						{
							return ligasdisponible.valor;
						}
					}
				}
				return string.Empty;
			}
		}
	}

	public class OfertaEquipo
	{
		public Config.DatosEquipoActualCuenta datosequipo;

		public int iddivision;

		public int idliga;

		public string nombredivision;

		public int puesto;

		public ImagenCacheable imagenpais;

		public int rechazable;

		public int temporadas;

		public int creditos;

		public int escudos;

		public int costeescudos;
		
		public string nuevonombreseccionligas;

		public bool isPremium => costeescudos > 0;
	}

	public class DatosAvanceJornada
	{
		public List<PartidoLiga> proximospartidos;

		public Dictionary<string, PartidoLiga[]> resultados;

		public Retos.Rival proximorival;

		public Retos.DetalleRival proximorivaldetalles;

		public List<OfertaEquipo> ofertas;

		public Retos.RecompensaPartidoBase recompensas;

		public bool tocacopa;

		public bool addproximajornada;
	}

	public class Division
	{
		public int iddivision;

		public string nombredivision;
		
		public int orden;

		public int costeticketsjornada;

		public List<EquipoLiga> equipos;

		public List<PremioLiga> premios;
		
		/// <summary>
		/// Starts true and is set again by CalcularPosiciones and ProcesarOfertas whenever the
		/// standings are re-sorted or the division changes.
		/// </summary>
		public bool flClasificacionCambiada = true;

		/// <summary>
		/// Returns the index of the first prize whose range holds posicion, or -1 if none does. A
		/// prize with posmax 0 matches any position. For example, prizes [1-1, 2-4, posmax 0] give
		/// 1 for position 3 and 2 for position 9.
		/// </summary>
		public int GetRangoPremio(int posicion)
		{
			int num = 0;
			foreach (PremioLiga premio in premios)
			{
				if (premio.posmax == 0 || (premio.posmin <= posicion && premio.posmax >= posicion))
				{
					return num;
				}
				num++;
			}
			return -1;
		}
	}

	public class Copa
	{
		public List<List<PartidoLiga>> partidos;

		public List<PremioLiga> premios;

		public int rondaactual;
		
		public int costetickets;
		
		public int rondastotales;
		
		public bool flCopaCambiada;
		
		private bool mensajeMostrado;

		/// <summary>
		/// Walks back from the final round. Each round that is missing, whose first match is not
		/// the player's, or that the player lost adds (rondastotales - round index)^2; the walk
		/// stops at the first round the player did not lose, and a draw counts as not lost. For
		/// example, with 4 rounds and a loss in round index 2: round 3 is missing (+1) and round 2
		/// is lost (+4), so the result is 6. Winning the final gives 1. This relies on the player's
		/// match being sorted first in each round.
		/// </summary>
		public int posicion
		{
			get
			{
				int num = 1;
				for (int num2 = rondastotales - 1; num2 >= 0; num2--)
				{
					PartidoLiga partidoLiga = ((partidos.Count > num2) ? partidos[num2][0] : null);
					if (partidoLiga == null || !partidoLiga.mio || (partidoLiga.equipoAnfitrion.mio && partidoLiga.r1 < partidoLiga.r2) || (partidoLiga.equipoVisitante.mio && partidoLiga.r2 < partidoLiga.r1))
					{
						num += (int)Mathf.Pow(rondastotales - num2, 2f);
						continue;
					}
					break;
				}
				return num;
			}
		}

		/// <summary>
		/// True only before the first round and while the message is unshown. Setting false marks
		/// it shown; setting true makes it showable again.
		/// </summary>
		public bool MostrarMensajeBienvenida
		{
			get
			{
				return !mensajeMostrado && rondaactual == 0;
			}
			set
			{
				mensajeMostrado = !value;
			}
		}
	}

	public int idliga;

	public string titulo;
	
	public string titulocopa;

	public string descripcion;

	public ImagenCacheable imagenpais;

	public Copa copa;

	/// <summary>
	/// When true, queries and AvanzarJornada use copa.partidos and copa.rondaactual instead of the
	/// league matchdays.
	/// </summary>
	public bool tocacopa;

	public List<Division> divisiones;

	public Retos.DetalleRival proximorivaldetalles;

	public Retos.Rival proximorival;

	/// <summary>
	/// A negative value means no division; divisionActual then returns null.
	/// </summary>
	public int idmidivision;

	public int idmiequipo;

	public int temporada;

	public int jornadaactual;

	public int totaljornadas;

	/// <summary>
	/// Matchday number of partidos[0]. Because partidos holds only a window of matchdays, a list
	/// index is the matchday minus this value.
	/// </summary>
	public int jornadaminima;

	public List<List<PartidoLiga>> partidos;

	public List<OfertaEquipo> ofertaspendientes;

	/// <summary>
	/// Cache for divisionActual. It is cleared when the divisions may have been replaced.
	/// </summary>
	private Division _divisionActual;

	public bool premiospendientes;

	public bool flJornadaCambiada = true;

	/// <summary>
	/// Index of the current matchday in partidos; for example, jornadaactual 12 with jornadaminima
	/// 8 gives 4.
	/// </summary>
	public int partidoactual => jornadaactual - jornadaminima;

	/// <summary>
	/// The getter searches again when the cache is empty or holds another division id. The setter
	/// replaces the entry with id idmidivision and clears the cache.
	/// </summary>
	public Division divisionActual
	{
		get
		{
			if (idmidivision < 0)
			{
				return null;
			}
			if (_divisionActual == null || _divisionActual.iddivision != idmidivision)
			{
				_divisionActual = divisiones.Find((Division obj) => obj.iddivision == idmidivision);
			}
			return _divisionActual;
		}
		set
		{
			divisiones[divisiones.FindIndex((Division obj) => obj.iddivision == idmidivision)] = value;
			_divisionActual = null;
		}
	}

	/// <summary>
	/// Clears the cache first so that a replaced divisiones list is searched again. Then it links
	/// every visible matchday and, if there is a cup, every cup round.
	/// </summary>
	public void PreprocesarJornadas()
	{
		_divisionActual = null;
		for (int i = 0; i < partidos.Count; i++)
		{
			PreprocesarJornadas(i);
		}
		if (copa == null)
		{
			return;
		}
		for (int j = 0; j < copa.partidos.Count; j++)
		{
			PreprocesarRondasCopa(j);
		}
	}

	/// <summary>
	/// Links the matches of one matchday to teams of the player's division only and marks matchdays
	/// before partidoactual as finished, without touching standings. The reversed comparer sorts
	/// true before false, so the player's match moves to index 0, which AvanzarJornada and
	/// Copa.posicion read.
	/// </summary>
	public void PreprocesarJornadas(int ijornada)
	{
		List<PartidoLiga> list = partidos[ijornada];
		foreach (PartidoLiga item in list)
		{
			item.Preprocesar(divisionActual, ijornada < partidoactual);
		}
		list.Sort((PartidoLiga p1, PartidoLiga p2) => p2.mio.CompareTo(p1.mio));
		flJornadaCambiada = true;
	}

	/// <summary>
	/// Cup matches can pair teams from any division, so they are linked through the whole league.
	/// Rounds before rondaactual are marked finished, and the same sort puts the player's match
	/// first.
	/// </summary>
	public void PreprocesarRondasCopa(int ijornada)
	{
		List<PartidoLiga> list = copa.partidos[ijornada];
		foreach (PartidoLiga item in list)
		{
			item.Preprocesar(this, ijornada < copa.rondaactual);
		}
		list.Sort((PartidoLiga p1, PartidoLiga p2) => p2.mio.CompareTo(p1.mio));
		flJornadaCambiada = true;
	}

	/// <summary>
	/// Orders by points, then goal difference, then goals for; on a full tie the player's team goes
	/// first. Positions are then numbered from 1. For example, two teams on 20 points and +5, with
	/// 18 and 15 goals for, rank with the 18-goal team higher.
	/// </summary>
	public void CalcularPosiciones()
	{
		foreach (Division division in divisiones)
		{
			division.equipos.Sort(delegate(EquipoLiga e1, EquipoLiga e2)
			{
				if (e2.p != e1.p)
				{
					return e2.p.CompareTo(e1.p);
				}
				if (e2.golaverage != e1.golaverage)
				{
					return e2.golaverage.CompareTo(e1.golaverage);
				}
				if (e2.ga != e1.ga)
				{
					return e2.ga.CompareTo(e1.ga);
				}
				return e2.mio.CompareTo(e1.mio);
			});
			for (int i = 1; i < division.equipos.Count + 1; i++)
			{
				division.equipos[i - 1].posicion = i;
			}
			division.flClasificacionCambiada = true;
		}
	}

	/// <summary>
	/// Needs a current division. Returns null if the player's team is not in it.
	/// </summary>
	public EquipoLiga GetMio()
	{
		return divisionActual.equipos.Find((EquipoLiga eq) => eq.mio);
	}

	/// <summary>
	/// The player's match from the previous cup round or league matchday. Returns null when no
	/// round has been played, or when the window starts at the current matchday.
	/// </summary>
	public PartidoLiga ultimopartido
	{
		get
		{
			if (tocacopa)
			{
				if (copa.rondaactual == 0)
				{
					return null;
				}
				return copa.partidos[copa.rondaactual - 1].Find((PartidoLiga obj) => obj.mio);
			}
			if (partidoactual <= 0)
			{
				return null;
			}
			return partidos[partidoactual - 1].Find((PartidoLiga obj) => obj.mio);
		}
	}

	/// <summary>
	/// Finds the player's match in the current round or matchday and returns the other team, or
	/// null if the player has no match there.
	/// </summary>
	public EquipoLiga GetRivalActual()
	{
		PartidoLiga partidoLiga = (tocacopa ? copa.partidos[copa.rondaactual] : partidos[partidoactual]).Find((PartidoLiga obj) => obj.mio);
		if (partidoLiga != null)
		{
			return (!partidoLiga.equipoAnfitrion.mio) ? partidoLiga.equipoAnfitrion : partidoLiga.equipoVisitante;
		}
		return null;
	}

	/// <summary>
	/// Copies the rival's base data into proximorival. If no rival is found, proximorival is
	/// returned unchanged.
	/// </summary>
	public Retos.Rival GetRivalRetoActual()
	{
		EquipoLiga rivalActual = GetRivalActual();
		if (rivalActual == null)
		{
			global::UnityEngine.Debug.Log("GetRivalRetoActual: No encuentro al siguiente rival");
		}
		else
		{
			proximorival.datosbaseequipo = rivalActual.datosbaseequipo;
		}
		return proximorival;
	}

	/// <summary>
	/// Returns a new DetalleRival built from proximorivaldetalles, or null if there are none. When
	/// the rival's official shirt has the same object id as the account team's shirt, the new
	/// object gets the configured second kit and its images; the stored details are not assigned.
	/// </summary>
	public Retos.DetalleRival PrepararDetallesPartido()
	{
		Retos.DetalleRival detalleRival = null;
		if (proximorivaldetalles != null)
		{
			detalleRival = new Retos.DetalleRival(proximorivaldetalles);
			if (proximorivaldetalles.equipacionoficial.camiseta.idobjeto == Config.Cuenta.equipoactual.equipacionoficial.camiseta.idobjeto)
			{
				detalleRival.imagenlow = Config.Configuracion.segundaequipacionimagenlow;
				detalleRival.imagenultralow = Config.Configuracion.segundaequipacionimagenultralow;
				detalleRival.equipacionoficial = Config.Configuracion.segundaequipacionoficial;
			}
		}
		return detalleRival;
	}

	/// <summary>
	/// A league with no matchday list counts as finished.
	/// </summary>
	public bool LigaAcabada
	{
		get
		{
			if (partidos != null)
			{
				return jornadaactual >= totaljornadas;
			}
			return true;
		}
	}

	/// <summary>
	/// Returns false with no cup; a cup with no rounds list counts as finished.
	/// </summary>
	public bool CopaAcabada
	{
		get
		{
			if (copa == null)
			{
				return false;
			}
			if (copa.partidos != null)
			{
				return copa.rondaactual >= copa.rondastotales;
			}
			return true;
		}
	}

	/// <summary>
	/// Null until the league is finished. Otherwise it returns the first prize of the current
	/// division whose range holds the player's position, where posmax 0 matches any position.
	/// </summary>
	public PremioLiga PremioGanado
	{
		get
		{
			if (!LigaAcabada)
			{
				return null;
			}
			int num = GetMio().posicion;
			foreach (PremioLiga premio in divisionActual.premios)
			{
				if (premio.posmax == 0 || (premio.posmin <= num && premio.posmax >= num))
				{
					return premio;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Same lookup for the cup, using the position from Copa.posicion.
	/// </summary>
	public PremioLiga PremioCopaGanado
	{
		get
		{
			if (!CopaAcabada)
			{
				return null;
			}
			int posicion = copa.posicion;
			foreach (PremioLiga premio in copa.premios)
			{
				if (premio.posmax == 0 || (premio.posmin <= posicion && premio.posmax >= posicion))
				{
					return premio;
				}
			}
			return null;
		}
	}

	public void AvanzarJornada(int rFavor, int rContra, DatosAvanceJornada datosjornada)
	{
		// Index 0 is the player's match when there is one, because of the preprocessing sort. In
		// the cup, a finished cup gives null and the method goes on, so the round counter still
		// advances.
		PartidoLiga partidoLiga = (tocacopa ? (CopaAcabada ? null : copa.partidos[copa.rondaactual][0]) : partidos[partidoactual][0]);
		if (!tocacopa && partidoLiga == null)
		{
			global::UnityEngine.Debug.Log("¿No tengo partido esta jornada? ¿que ha pasado?");
			return;
		}
		if (partidoLiga != null && partidoLiga.mio)
		{
			// Scores are stored as home and away, so rFavor goes to whichever side is the
			// player's. For example, a 2-1 away win stores r1 1 and r2 2.
			partidoLiga.r1 = (partidoLiga.equipoAnfitrion.mio ? rFavor : rContra);
			partidoLiga.r2 = (partidoLiga.equipoAnfitrion.mio ? rContra : rFavor);
			partidoLiga.Finalizar();
		}
		if (tocacopa)
		{
			copa.rondaactual++;
		}
		else
		{
			jornadaactual++;
		}
		// In the cup, prizes are pending only when the last round has just been passed with the
		// player's match in it. In the league, they are pending once the last matchday is reached.
		premiospendientes = (tocacopa ? (copa.rondaactual >= copa.rondastotales && partidoLiga != null && partidoLiga.mio) : (jornadaactual >= totaljornadas));
		if (datosjornada != null)
		{
			ofertaspendientes = datosjornada.ofertas;
			if (datosjornada.proximorival != null)
			{
				proximorival = datosjornada.proximorival;
			}
			if (datosjornada.proximorivaldetalles != null)
			{
				proximorivaldetalles = datosjornada.proximorivaldetalles;
			}
			// Other league results arrive keyed by division id as a string. Each one is linked
			// with false, which sets it unstarted, so that Finalizar then adds it to the
			// standings.
			if (!tocacopa && datosjornada.resultados != null)
			{
				foreach (KeyValuePair<string, PartidoLiga[]> resultado in datosjornada.resultados)
				{
					Division division = divisiones.Find((Division d) => d.iddivision.ToString() == resultado.Key);
					if (division == null)
					{
						global::UnityEngine.Debug.LogError("No he encontrado la division con id " + resultado.Key);
						continue;
					}
					PartidoLiga[] value = resultado.Value;
					foreach (PartidoLiga partidoLiga2 in value)
					{
						partidoLiga2.Preprocesar(division, false);
						partidoLiga2.Finalizar();
					}
				}
			}
		}
		// No new matches are added while prizes are pending.
		if (datosjornada != null && datosjornada.proximospartidos != null && !premiospendientes)
		{
			if (tocacopa)
			{
				// The appended round has to land at index rondaactual, which was just incremented,
				// for it to be linked as the current round.
				copa.partidos.Add(new List<PartidoLiga>(datosjornada.proximospartidos));
				PreprocesarRondasCopa(copa.rondaactual);
			}
			else
			{
				// If an added matchday pushes the list past maxjornadasvisibles, the oldest is
				// dropped and jornadaminima rises, so partidoactual still points at the same
				// matchday. The current matchday is relinked even when nothing was added.
				if (datosjornada.addproximajornada)
				{
					partidos.Add(new List<PartidoLiga>(datosjornada.proximospartidos));
					if (partidos.Count > Config.Configuracion.maxjornadasvisibles)
					{
						jornadaminima++;
						partidos.RemoveAt(0);
					}
					PreprocesarJornadas(partidos.Count - 1);
				}
				PreprocesarJornadas(partidoactual);
			}
		}
		if (!tocacopa)
		{
			CalcularPosiciones();
		}
		// The next step is a cup round if the received data says so, or it stays one while cup
		// prizes are pending.
		tocacopa = (datosjornada != null && datosjornada.tocacopa) || (tocacopa && premiospendientes);
	}

	public void AvanzarCopaNoParticipada()
	{
		// Acts only on the last cup round: it moves past it without recording a match and clears
		// pending prizes.
		if (tocacopa && copa.rondaactual == copa.rondastotales - 1)
		{
			copa.rondaactual++;
			premiospendientes = false;
		}
	}

	/// <summary>
	/// True while any non-player match of the current matchday or cup round is unfinished. Returns
	/// false once the league or cup has run out of rounds.
	/// </summary>
	public bool FaltanEquiposPorJugar()
	{
		if (!tocacopa)
		{
			if (jornadaactual < totaljornadas)
			{
				foreach (PartidoLiga item in partidos[partidoactual])
				{
					if (item.estado != EEstadoPartidoLiga.Finalizado && !item.mio)
					{
						return true;
					}
				}
			}
		}
		else if (copa.rondaactual < copa.rondastotales)
		{
			foreach (PartidoLiga item2 in copa.partidos[copa.rondaactual])
			{
				if (item2.estado != EEstadoPartidoLiga.Finalizado && !item2.mio)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A different league or season replaces the stored league outright. The same league gets its
	/// progress fields copied over, and takes the new matchdays only when the player's division
	/// changed. In both cases it is relinked and re-sorted. Pending offers are always cleared; a
	/// null argument only clears them.
	/// </summary>
	public static void ProcesarOfertas(Liga liga)
	{
		if (DatosJugador.Jugador.liga == null)
		{
			global::UnityEngine.Debug.LogError("¿No tengo liga y estoy aceptando una oferta?");
			return;
		}
		Liga liga2 = DatosJugador.Jugador.liga;
		if (liga != null)
		{
			if (liga.idliga != liga2.idliga || liga.temporada != liga2.temporada)
			{
				DatosJugador.Jugador.liga = liga;
				DatosJugador.Jugador.liga.PreprocesarJornadas();
				DatosJugador.Jugador.liga.CalcularPosiciones();
			}
			else
			{
				liga2.proximorival = liga.proximorival;
				liga2.proximorivaldetalles = liga.proximorivaldetalles;
				liga2.jornadaactual = liga.jornadaactual;
				liga2.totaljornadas = liga.totaljornadas;
				liga2.jornadaminima = liga.jornadaminima;
				liga2.idmiequipo = liga.idmiequipo;
				if (liga.idmidivision != liga2.idmidivision)
				{
					// divisiones is not copied, so divisionActual looks up the new id in the
					// existing list.
					liga2.partidos = liga.partidos;
					liga2.idmidivision = liga.idmidivision;
					liga2.divisionActual.flClasificacionCambiada = true;
					liga2.flJornadaCambiada = true;
				}
				DatosJugador.Jugador.liga.PreprocesarJornadas();
				DatosJugador.Jugador.liga.CalcularPosiciones();
			}
		}
		DatosJugador.Jugador.liga.ofertaspendientes = null;
	}
}
