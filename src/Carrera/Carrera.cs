/*
 * Holds the client-side state of a career mode and the rules that move it forward. The career is a
 * list of countries, each with an ordered list of cities, and the current city is tracked by a
 * global index. A day counter drives a schedule of matches and daily assigned jobs. Server updates
 * are merged in with AmpliarDatos, and RevincularPaises must then run to rebuild the
 * back-references and indices that the progress queries read. The file also holds per-job record
 * tables used for friend rankings, reward sums, and factory methods that build GUI message
 * descriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static Retos;

public class Carrera
{
	public enum TiposTrabajo
	{
		descanso,
		entrenar,
		medios,
		equipo,
		jackpot,
		vida
	}
	
	/// <summary>
	/// Maps jackpot to the same label as vida; every other value returns its enum name unchanged.
	/// </summary>
	public static String GetTipoString(Carrera.TiposTrabajo t){
		if(t == Carrera.TiposTrabajo.jackpot)
			return "vida";
		return t.ToString();
	}

	public List<DatosPaisCarrera> paises;
	public int countavailableworks;

	public int idciudadactual;
	public bool primeracceso;

	public TiemposCarrera tiempos;
	public List<AmigoCarrera> amigos;
	public List<TipoTrabajoCarrera> infotrabajos;

	public List<TrabajoCarreraAsignado> trabajosasignados;
	
	public List<TrabajoCarreraAsignado> trabajosasignadosprevios;

	public static RecompensaTrabajo ultimaRealizacion;

	/// <summary>
	/// Builds a new total on each read by chaining the + operator over every assigned job's reward,
	/// skipping jobs with no reward. It returns an empty reward when there is no job list.
	/// </summary>
	public RecompensaTrabajo recompensaAcumulada
	{
		get{
			RecompensaTrabajo ret  = new RecompensaTrabajo();
			
			if( trabajosasignados == null )
				return ret;
			
			foreach( TrabajoCarreraAsignado t in trabajosasignados )
			{
				if( t.recompensa == null )
					continue;
				
				ret += t.recompensa;
			}
			
			return ret;
		}
	}

	/// <summary>
	/// Cleared to false whenever the day counter advances, in both CambiarDia and SaltarDia.
	/// </summary>
	public bool jornadaresuelta;

	public DetallesEnfrentamientoCarrera proximoenfrentamiento;

	

	//Cache

	public int indiceCiudadActual;
	public DatosPaisCarrera _ultimoPaisZoom;

	/// <summary>
	/// Returns the first config whose tipo matches, or null when there is no match or no config
	/// list.
	/// </summary>
	public TipoTrabajoCarrera GetInfoTrabajo(Carrera.TiposTrabajo tipo)
	{
		return infotrabajos == null?null:infotrabajos.Find(delegate(TipoTrabajoCarrera trabajo) {
			return trabajo.tipo == tipo;
		});
	}

	/// <summary>
	/// Uses the config of the first unfinished assigned job, or returns null when none is pending.
	/// </summary>
	public TipoTrabajoCarrera GetInfoTrabajo()
	{
		TrabajoCarreraAsignado t = getTrabajoActual();
		return t==null?null:GetInfoTrabajo(t.tipo);
	}

	/// <summary>
	/// Overwrites in place every entry with that tipo. If no entry matches, nothing is added.
	/// </summary>
	public void SetInfoTrabajo(Carrera.TiposTrabajo tipo, TipoTrabajoCarrera nuevaConfig)
	{
		if( infotrabajos == null )
			return;

		for( int i=0; i<infotrabajos.Count; i++ )
		{
			if( infotrabajos[i].tipo == tipo )
				infotrabajos[i] = nuevaConfig;
		}
	}

	/// <summary>
	/// Passes the update to each country, and each country replaces its city with the same
	/// idciudad.
	/// </summary>
	public void ActualizarCiudad(DatosCiudadCarrera nuevosDatos){
		if(paises == null)
			return;

		foreach(DatosPaisCarrera c in paises){
			c.ActualizarCiudad(nuevosDatos);
		}
	}
	
	/// <summary>
	/// Country indices restart at 0, but city indices run on across countries. With three cities in
	/// the first country, the second country's first city gets index 3. If no city matches
	/// idciudadactual, indiceCiudadActual keeps its old value. Timing is set up only on the first
	/// call because of its init flag. Each job's pending rest timer is pushed to the rest minigame
	/// once.
	/// </summary>
	public void RevincularPaises(){
		if(paises == null)
			return;
		
		int i = 0;
		int j = 0;
		foreach(DatosPaisCarrera p in paises){
			p.carrera = this;
			p.indice = j++;
			if(p.ciudades == null)
				continue;
			
			foreach(DatosCiudadCarrera c in p.ciudades){
				c.indice = i++;
				c.pais = p;
				
				if(c.idciudad == idciudadactual)
					indiceCiudadActual = c.indice;
			}
		}
		
		tiempos.ProcesarTiempos();
		
		if(trabajosasignados != null){
			foreach(TrabajoCarreraAsignado t in trabajosasignados){
				t.PreprocesarDatos();
			}
		}
	}

	/// <summary>
	/// Returns null for the last country. Neighbours are found by position in paises.
	/// </summary>
	public DatosPaisCarrera GetSiguientePais(DatosPaisCarrera pais)
	{
		int indice = paises.IndexOf(pais);
		if( indice == paises.Count-1 )
			return null;

		return paises[indice+1];
	}

	/// <summary>
	/// Returns null for the first country.
	/// </summary>
	public DatosPaisCarrera GetAnteriorPais(DatosPaisCarrera pais)
	{
		int indice = paises.IndexOf(pais);
		if( indice == 0 )
			return null;
		
		return paises[indice-1];
	}

	/// <summary>
	/// Scans the countries in order and stops at the first city whose idciudad matches. With no
	/// match anywhere, it falls back to the last city of the last country.
	/// </summary>
	public DatosCiudadCarrera GetCiudadActual()
	{
		DatosCiudadCarrera ret = null;
		foreach( DatosPaisCarrera p in paises )
		{
			if( p.ciudades == null )
				continue;

			ret = p.ciudades.Find(delegate(DatosCiudadCarrera ciudad) {
				return ciudad.idciudad == idciudadactual;
			});
			
			if( ret != null )
				break;
		}

		if(ret == null)
			ret = paises[paises.Count - 1].ciudades[paises[paises.Count - 1].ciudades.Count - 1];

		return ret;
	}

	/// <summary>
	/// The counters are always taken from the update. The next opponent is replaced only after a
	/// won match. Known countries only get lists that are missing or empty, so lists that already
	/// have entries are never overwritten. Unknown countries are appended in the order received,
	/// and all indices are then rebuilt.
	/// </summary>
	public void AmpliarDatos(Carrera nuevosDatos, bool partidoGanado)
	{
		countavailableworks = nuevosDatos.countavailableworks;
		jornadaresuelta = nuevosDatos.jornadaresuelta;
		if(partidoGanado)
			proximoenfrentamiento = nuevosDatos.proximoenfrentamiento;

		if(nuevosDatos.paises == null)
			return;
	
		//Añadir posibles caminos y países nuevos
		foreach(DatosPaisCarrera pais in nuevosDatos.paises){
			DatosPaisCarrera p = paises.Find(delegate(DatosPaisCarrera obj) {
				return obj.idpais == pais.idpais;
			});

			if(p != null){
				if(p.ciudades == null || p.ciudades.Count == 0)
					p.ciudades = pais.ciudades;
				
				if(p.caminociudad == null || p.caminociudad.Count == 0)
					p.caminociudad = pais.caminociudad;
				
				if(p.caminopais == null || p.caminopais.Count == 0)
					p.caminopais = pais.caminopais;
			}else{
				paises.Add(pais);
			}
		}
		
		RevincularPaises();
	}

	/// <summary>
	/// Returns false for a null or empty list, so "no jobs" never counts as "all done".
	/// </summary>
	public bool TrabajosCompletados(){
		return trabajosasignados != null && trabajosasignados.Count > 0 && trabajosasignados.TrueForAll(delegate(TrabajoCarreraAsignado t) {
			return t.terminado;
		});
	}

	public bool TenemosAsignacion(){
		return trabajosasignados != null && trabajosasignados.Count > 0;
	}

	/// <summary>
	/// Returns 0 once every job is finished. Otherwise it returns the position of the first
	/// unfinished job.
	/// </summary>
	public int getIndiceTrabajoActual()
	{
		return TrabajosCompletados()?0:trabajosasignados.FindIndex(delegate(TrabajoCarreraAsignado t) {
			return !t.terminado;
		});
	}

	public TrabajoCarreraAsignado getTrabajoActual()
	{
		return TrabajosCompletados()?null:trabajosasignados.Find(delegate(TrabajoCarreraAsignado t) {
			return !t.terminado;
		});
	}

	/// <summary>
	/// tiempos.CambiarDia advances the counter only after the stored end of day has passed, so the
	/// job lists are reset only on a real rollover. The old previous list is emptied first. Today's
	/// jobs are kept as yesterday's only when exactly one day passed. After a longer gap the
	/// previous list stays empty.
	/// </summary>
	public void CambiarDia()
	{
		int diaPrevio = tiempos.diaTotal;

		tiempos.CambiarDia();
		int diaNuevo = tiempos.diaTotal;
		if(diaPrevio < diaNuevo){
			if(trabajosasignadosprevios != null)
				trabajosasignadosprevios.Clear();
			if(trabajosasignados != null){
				if(diaPrevio + 1 == diaNuevo){
					trabajosasignadosprevios = new List<TrabajoCarreraAsignado>();
					trabajosasignadosprevios.AddRange(trabajosasignados);
				}
				trabajosasignados.Clear();
			}


			jornadaresuelta = false;
		}
	}

	/// <summary>
	/// Forces a one-day advance. Unlike CambiarDia, it always moves today's jobs into the previous
	/// list, even when that list starts empty or null.
	/// </summary>
	public void SaltarDia()
	{
		tiempos.SaltarDia();

		if(trabajosasignadosprevios != null)
			trabajosasignadosprevios.Clear();
		else
			trabajosasignadosprevios = new List<TrabajoCarreraAsignado>();
		
		if(trabajosasignados != null){
			trabajosasignadosprevios.AddRange(trabajosasignados);
			trabajosasignados.Clear();
		}

		jornadaresuelta = false;
	}	

	public bool TocaPartido()
	{
		return proximoenfrentamiento != null && tiempos.TocaPartido();
	}

	public bool MananaTocaPartido()
	{
		return proximoenfrentamiento != null && tiempos.MananaTocaPartido();
	}

	/// <summary>
	/// Needs a day other than the first and an empty or missing list of yesterday's jobs, in
	/// addition to the schedule check.
	/// </summary>
	public bool AyerTocaPartido()
	{
		return tiempos.diaTotal != 1 && ( trabajosasignadosprevios == null || trabajosasignadosprevios.Count == 0 ) && tiempos.AyerTocaPartido();
	}

	//Rankings
	public int GetRecord(TiposTrabajo? tipo = null)
	{
		if(tipo == null)
		{
			TrabajoCarreraAsignado t = getTrabajoActual();
			if(t == null)
				return 0;

			tipo = t.tipo;
		}

		if(amigos == null)
			return 0;
		AmigoCarrera a = amigos.Find(obj => string.IsNullOrEmpty(obj.idfacebook));
		
		if( a == null )
			return 0;

		if( a.records == null )
			return 0;
		
		return a.GetRecord(tipo.Value);
	}

	/// <summary>
	/// Creates the player's entry, record list or per-type record as needed, storing the score as
	/// given. An existing record is replaced only by a strictly higher score, so 80 after 100 keeps
	/// 100.
	/// </summary>
	public void AlmacenarRecords(int nuevosPuntos, TiposTrabajo? tipo = null)
	{
		if(tipo == null)
		{
			TrabajoCarreraAsignado t = getTrabajoActual();
			if(t == null)
				return;
			
			tipo = t.tipo;
		}

		if(amigos == null)
			amigos = new List<AmigoCarrera>();
		AmigoCarrera a = amigos.Find(obj => string.IsNullOrEmpty(obj.idfacebook));
		
		if( a == null ){

			List<DatosRanking> dato = new List<DatosRanking>();
			dato.Add(new DatosRanking(){minijuego = tipo.Value, record = nuevosPuntos});

			amigos.Add(new AmigoCarrera(){ records = dato	});

			return;
		}
		
		if( a.records == null ){

			a.records = new List<DatosRanking>();
			a.records.Add(new DatosRanking(){minijuego = tipo.Value, record = nuevosPuntos});
			return;
		}
		
		DatosRanking r = a.records.Find(obj => obj.minijuego == tipo);
		if( r == null ){
			a.records.Add(new DatosRanking(){minijuego = tipo.Value, record = nuevosPuntos});
			return;
		}

		if(nuevosPuntos > r.record){
			r.record = nuevosPuntos;
		}
	}

	/// <summary>
	/// Only friends with a record above zero are kept, so every kept entry has a matching record
	/// and the Find calls in the comparer find one. Entries are sorted by record, highest first.
	/// </summary>
	public List<AmigoCarrera> GetRanking(TiposTrabajo? tipo = null)
	{
		if(tipo == null)
		{
			TrabajoCarreraAsignado t = getTrabajoActual();
			if(t == null)
				return null;

			tipo = t.tipo;
		}
		
		if(amigos == null)
			return null;

		List<AmigoCarrera> ret = new List<AmigoCarrera>();

		foreach(AmigoCarrera a in amigos)
			if(a.GetRecord(tipo.Value) > 0)
				ret.Add(a);

		ret.Sort(delegate (AmigoCarrera x, AmigoCarrera y) {
			DatosRanking valX = x.records.Find(obj => obj.minijuego == tipo.Value);
			DatosRanking valY = y.records.Find(obj => obj.minijuego == tipo.Value);
			return valY.record.CompareTo(valX.record);
		});

		return ret;
	}
}

/// <summary>
/// One country on the career map. RevincularPaises sets indice and carrera, and the navigation and
/// completion checks depend on them.
/// </summary>
public class DatosPaisCarrera
{
	public int idpais;
	public int indice;

	public string clave;
	public string nombre;
	public List<DatosCiudadCarrera> ciudades;

	public Carrera carrera;
	public Coordenada coordenadas;
	public List<Coordenada> caminopais;
	public List<Coordenada> caminociudad;

	/// <summary>
	/// Replaces only the first city with the same idciudad and ignores updates for cities it does
	/// not hold.
	/// </summary>
	public void ActualizarCiudad(DatosCiudadCarrera nuevosDatos){
		for(int i = 0; ciudades != null && i < ciudades.Count; i++){
			if(ciudades[i].idciudad == nuevosDatos.idciudad){
				ciudades[i] = nuevosDatos;
				break;
			}
		}
	}

	/// <summary>
	/// From a country's last city, this continues to the first city of the next country. It returns
	/// null when there is no next country or that country has no cities.
	/// </summary>
	public DatosCiudadCarrera GetSiguienteCiudad(DatosCiudadCarrera ciudad){
		int indice = ciudades.IndexOf(ciudad);
		if(indice == ciudades.Count - 1){
			DatosPaisCarrera p = carrera.GetSiguientePais(this);
			if(p != null && p.ciudades != null && p.ciudades.Count > 0)
				return p.ciudades[0];
			return null;
		}
		return ciudades[indice+1];
	}

	/// <summary>
	/// A country with no cities counts as completed. Otherwise it is completed once the current
	/// global city index has moved past its last city's index.
	/// </summary>
	public bool IsCompletada()
	{
		if(this.ciudades == null || this.ciudades.Count == 0)
			return true;

		return this.ciudades[this.ciudades.Count-1].indice < this.carrera.indiceCiudadActual;
	}
}

public class TipoTrabajoCarrera
{
	public Carrera.TiposTrabajo tipo;
	public int energia;
	public string datosextra;

	/// <summary>
	/// Parses the datosextra JSON into T. If parsing throws, the error is logged and a
	/// default-constructed T is returned in place of an exception.
	/// </summary>
	public T DatosExtraToObject<T>() where T : new()
	{
		T res;
		try{
			res = JsonFx.Json.JsonReader.Deserialize<T>( datosextra );
		}catch(Exception ex){
			PRINOTRADebug.LogError( "Problema convirtiendo datosextra: " + ex.Message + " con tipo " + typeof(T) );
			return new T();
		}

		return res;
	}
}

/// <summary>
/// One job assigned for the current day. Finished jobs have terminado set, and the first unfinished
/// one in the list is the current job.
/// </summary>
public class TrabajoCarreraAsignado
{
	public bool terminado;
	public Carrera.TiposTrabajo tipo;
	public RecompensaTrabajo recompensa;
	public bool recompensaProcesada = true;
	public int? segundosesperaactualdescanso;
	public int indiceactualdescanso;


	/// <summary>
	/// Copies the remaining rest wait into the rest minigame's static state as an absolute end time
	/// from now. It then clears the seconds so a later call does not restart the timer.
	/// </summary>
	public void PreprocesarDatos()
	{
		int? aux = this.segundosesperaactualdescanso;
		if(aux != null){
			GUIMinijuegoDescanso.horafinal = DateTime.Now.AddSeconds(this.segundosesperaactualdescanso.Value);
			GUIMinijuegoDescanso.indiceElegido = this.indiceactualdescanso;
			this.segundosesperaactualdescanso = null;
		}
	}
}

/// <summary>
/// Tracks the career calendar as a weekday from 1 to 7 and a week number, with a match every
/// diasentrepartidos days.
/// </summary>
public class TiemposCarrera
{
	public int dia;
	public int semana;

	/// <summary>
	/// Counts days from 1. Week 2, day 3 gives 3 + 7 = 10.
	/// </summary>
	public int diaTotal{
		get{
			return dia + (semana-1)*7;
		}
	}
	public int segundosfindia;

	public int diasentrepartidos;
	private bool init;
	
	//Cache
	public DateTime findia;
	public DateTime proximopartido;

	/// <summary>
	/// Runs once per instance. The end of day is set from the seconds left. For diasentrepartidos 3
	/// and diaTotal 4, there are 3 - 1 = 2 days to the match, and proximopartido is findia plus 1
	/// day, which is the start of match day 6.
	/// </summary>
	public void ProcesarTiempos()
	{
		if(init)
			return;
		init = true;
		
		findia = DateTime.Now.AddSeconds( segundosfindia );
		
		int diasHastaProximoPartido = this.diasentrepartidos-(this.diaTotal%this.diasentrepartidos);
		
		proximopartido = findia.AddDays(diasHastaProximoPartido-1);
	}

	/// <summary>
	/// Match days are the multiples of diasentrepartidos, such as 3, 6 and 9 for a gap of 3.
	/// </summary>
	public bool TocaPartido()
	{
		return diaTotal % diasentrepartidos == 0;
	}

	public bool MananaTocaPartido()
	{
		return diaTotal % diasentrepartidos == diasentrepartidos - 1;
	}

	public bool AyerTocaPartido()
	{
		return diaTotal % diasentrepartidos == 1;
	}

	/// <summary>
	/// Returns 0 on a match day. For a gap of 3, day 4 gives 3 - (0 + 1) = 2 and day 5 gives 1.
	/// </summary>
	public int DiasParaPartido()
	{
		return diasentrepartidos - ( ( diaTotal - 1 ) % diasentrepartidos  + 1);
	}
	
	/// <summary>
	/// Does nothing until the end of day has passed. Being 3 hours late gives 1 day passed and a
	/// new end 21 hours from now. Being 25 hours late gives 2 days passed and a new end 23 hours
	/// from now. The weekday then wraps into the week count: day 7 plus 1 becomes week + 1, day 1.
	/// </summary>
	public void CambiarDia()
	{
		TimeSpan tiempoRestante = findia - DateTime.Now;

		if( tiempoRestante >= TimeSpan.Zero )
			return;

		int diasPasados = -tiempoRestante.Days+1;
		findia = DateTime.Now + tiempoRestante.Add( new TimeSpan( diasPasados,0,0,0 ) );
		
		dia += diasPasados;
		semana += (dia-1)/7;
		dia = ((dia-1)%7)+1;
		
		int diasHastaProximoPartido = this.diasentrepartidos-(this.diaTotal%this.diasentrepartidos);
		
		proximopartido = findia.AddDays(diasHastaProximoPartido-1);
	}

	/// <summary>
	/// Advances exactly one day and sets the end of day 12 hours from now, wrapping the weekday the
	/// same way as CambiarDia.
	/// </summary>
	public void SaltarDia()
	{
		findia = DateTime.Now.AddHours(12);
		dia++;
		semana += (dia-1)/7;
		dia = ((dia-1)%7)+1;
	}
}

/// <summary>
/// Ranking entry for a friend or, when idfacebook is empty, for the player.
/// </summary>
public class AmigoCarrera
{
	public string idfacebook;
	public int idciudad;
	public List<DatosRanking> records;
	
	public string GetProfileURL()
	{
		return "http://graph.facebook.com/" + idfacebook;
	}
	
	public string GetImageURL()
	{
		return "picture";
	}

	/// <summary>
	/// Returns 0 when there are no records or no record for that type.
	/// </summary>
	public int GetRecord(Carrera.TiposTrabajo tipo){
		if(records == null)
			return 0;

		DatosRanking r = records.Find(obj => obj.minijuego == tipo);

		return r == null ? 0 : r.record;
	}
}


public class DatosRanking{
	public Carrera.TiposTrabajo minijuego;
	public int record;
}

public class DetallesEnfrentamientoCarrera
{
	public Retos.Rival rival;
	public int costeenergia;
}

public class Coordenada{
	public float x;
	public float y;

	public Coordenada(){ }

	public Coordenada(float _x, float _y){
		this.x = _x;
		this.y = _y;
	}

	public override string ToString ()
	{
		return "(" + this.x + ", " + this.y + ")";
	}

	/// <summary>
	/// Subtracts each coordinate separately, giving the offset from a2 to a1.
	/// </summary>
	public static Coordenada operator - (Coordenada a1, Coordenada a2){
		return new Coordenada(a1.x - a2.x, a1.y - a2.y);
	}
}

public class DatosCiudadCarrera
{
	public int idciudad;
	public int indice;
	public string nombre;
	public Coordenada coordenadas;

	public DatosPaisCarrera pais;
	public List<Coordenada> camino;
	

	public DatosCiudadCarrera(){}

	public DatosCiudadCarrera(int _idciudad){
		idciudad = _idciudad;
	}

	//Cache
	public string clave{ get{ return (pais!=null?pais.clave:string.Empty) + "_" + idciudad ; } }

	/// <summary>
	/// Requires pais and pais.carrera to be linked by RevincularPaises.
	/// </summary>
	public bool IsCompletada()
	{
		return this.indice < this.pais.carrera.indiceCiudadActual;
	}

	public bool IsActual()
	{
		return this.indice == this.pais.carrera.indiceCiudadActual;
	}

	public DatosCiudadCarrera GetSiguienteCiudad()
	{
		return this.pais.GetSiguienteCiudad(this);
	}

}

public class ResolucionJornada{
	public List<MaterialInventario> inventario;
	public int nivelsubido;
	public int nivelPrevio;
	public Jugador_Habilidades habilidades;
}

/// <summary>
/// Reward totals. Summing with + always yields a new object whose items are clones, so changing the
/// sum does not change the operands' items. nuevaconfig is not carried into a sum.
/// </summary>
public class RecompensaTrabajo
{
	public int creditos;
	public int fama;
	public int phabilidad;
	public int tickets;
	public int energia;
	public List<ObjetoRecompensaTrabajo> items;
	public TipoTrabajoCarrera nuevaconfig;

	/// <summary>
	/// The result starts with clones of p1's items. Each p2 item is added to a clone with the same
	/// id, or appended as a clone. Two entries with the same id that are both in p1 are not merged
	/// with each other.
	/// </summary>
	public static RecompensaTrabajo operator +(RecompensaTrabajo p1, RecompensaTrabajo p2)	{

		RecompensaTrabajo r = new RecompensaTrabajo();
		r.creditos = p1.creditos + p2.creditos;
		r.fama = p1.fama + p2.fama;
		r.phabilidad = p1.phabilidad + p2.phabilidad;
		r.tickets = p1.tickets + p2.tickets;
		r.energia = p1.energia + p2.energia;
		r.items = new List<ObjetoRecompensaTrabajo>();
		if(p1.items != null){
			foreach(ObjetoRecompensaTrabajo item in p1.items){
				r.items.Add(item.Clone());
			}
			if(p2.items != null){
				foreach(ObjetoRecompensaTrabajo itm in p2.items){
					ObjetoRecompensaTrabajo e = r.items.Find(delegate(ObjetoRecompensaTrabajo obj) {
						return obj.id == itm.id;
					});
					if(e != null)
						e.cantidad += itm.cantidad;
					else
						r.items.Add(itm.Clone());
				}
			}
		}else if(p2.items != null){
			foreach(ObjetoRecompensaTrabajo item in p2.items){
				r.items.Add(item.Clone());
			}
		}
		return r;
	}
	
	/// <summary>
	/// Creates the list even when item is null. A new id stores the passed instance itself, so
	/// later quantity merges change the caller's object.
	/// </summary>
	public void AddItem(ObjetoRecompensaTrabajo item)
	{
		if(items == null)
			items = new List<ObjetoRecompensaTrabajo>();

		if(item != null){
			ObjetoRecompensaTrabajo o = items.Find(delegate(ObjetoRecompensaTrabajo obj) {
				return obj.id == item.id;
			});

			if(o != null)
				o.cantidad+=item.cantidad;
			else
				items.Add(item);
		}
	}
}

public class ObjetoRecompensaTrabajo
{
	public int id;
	public ImagenCacheable imagen;
	public int cantidad;
	
	public ObjetoRecompensaTrabajo Clone()
	{
		return new ObjetoRecompensaTrabajo(){id = id, cantidad = cantidad, imagen = imagen};
	}
}

#region CLASES DE RETROCOMPATIBILIDAD


public class ResolucionPartidoCarrera : RecompensaPartidoBase{
	public ImagenCacheable imagenciudaddesbloqueada;
	public ImagenCacheable imagenciudadcompletada;
	public ImagenCacheable imagenpais;
	public Carrera nuevosdatoscarrera;
	public Item objetorecompensa;
	public List<TipoTrabajoCarrera> nuevainfotrabajos;
}

//*****************************************************************************
// CLASES PARA CONFIG DE LOS MINIJUEGOS DE TRABAJO
//*****************************************************************************
//ENTRENAMIENTO
public class ConfigMinijuegoDescanso
{
	public int costecorto;			//Coste del trabajo corto segun nivel
	public int costemedio;			//Coste del trabajo medio segun nivel
	public int costelargo;			//Coste del trabajo largo segun nivel
	public int segundoscorto;		//Tiempo para trabajo corto
	public int segundosmedio;		//Tiempo para trabajo medio
	public int segundoslargo;		//Tiempo para trabajo largo
	
	/// <summary>
	/// Indices for the short, medium and long rest options.
	/// </summary>
	public int indicecorto;		
	public int indicemedio;		
	public int indicelargo;
	
	public int puntoshabilidadcorto;
	public int puntoshabilidadmedio;
	public int puntoshabilidadlargo;
	
	public int costeacabarcorto;			//Coste de terminar el trabajo corto segun nivel
	public int costeacabarmedio;			//Coste de terminar el trabajo medio segun nivel
	public int costeacabarlargo;			//Coste de terminar el trabajo largo segun nivel
}

// EQUIPO

public class ConfigMinijuegoEquipoBase
{
	/// <summary>
	/// Per-type settings for the team minigame, with the types that are currently active listed
	/// separately.
	/// </summary>
	public int[] tipos_activos;
	public ConfigMinijuegoEquipo[] configs;
}

public class ConfigMinijuegoEquipo
{
	public int tipo;
	public int tiempointento;
	public float[] tiemposbase;
	public int precisionbase;
	public int aciertobase;
	public int bonusacierto;
	public int bonusfallo;
	public int bonuscombo;
}

public class ConfigMinijuegoEntrenamiento
{
	public int bonustoque; 
	public int bonuscombo;	
	public int toquescombo; 	
	public int toquesnivel;
	public float fuerzainicial;		
	public float fuerzabase;
	public float fuerzamaxima;
	public float fuerzanivel;
	public float gravedadinicial;
	public float gravedadnivel;
}

#endregion

/// <summary>
/// Describes a message or panel request for the GUI. The protected constructor means instances come
/// from the Crear factory methods, and each factory sets the panel type.
/// </summary>
public class MensajeGUI
{
	public int codigo;
	public string titulo = string.Empty;
	public string mensaje = string.Empty;
	public Texture2D IconoDirecto;
	public ImagenCacheable IconoRemoto;
	public string DictIconoRemoto;
	public bool SalirAlAceptar;
	public TiposPanelesMensajes tipoPanelNecesario;
	public int CosteEscudos;
	public int EscudosGanados;
	public Jugador_Recursos.NewObjects DesbloqTienda;
	
	/// <summary>
	/// Receives true or false for the player's answer to a confirmation panel.
	/// </summary>
	public delegate void CallBackMensajeConfirmacion(bool aceptado);
	public CallBackMensajeConfirmacion callback;
	
	
	protected MensajeGUI(){}
	
	public static MensajeGUI CrearMensajeBasico(string _titulo, string _mensaje)
	{
		MensajeGUI msj = new MensajeGUI();
		msj.titulo = _titulo;
		msj.mensaje = _mensaje;
		msj.tipoPanelNecesario = TiposPanelesMensajes.Basico;
		
		return msj;
	}
	
	public static MensajeGUI CrearMensajeBasico(string _mensaje)
	{
		MensajeGUI msj = new MensajeGUI();
		msj.titulo = string.Empty;
		msj.mensaje = _mensaje;
		msj.tipoPanelNecesario = TiposPanelesMensajes.Basico;
		
		return msj;
	}
	
	public static MensajeGUI CrearMensajeBasico(string _titulo, string _mensaje, ImagenCacheable img)
	{
		MensajeGUI msj = new MensajeGUI();
		msj.titulo = _titulo;
		msj.mensaje = _mensaje;
		msj.IconoRemoto = img;
		msj.tipoPanelNecesario = TiposPanelesMensajes.Basico;
		
		return msj;
	}
	
	
	public static MensajeGUI CrearMensajeConfirmacion(string _titulo, string _mensaje, CallBackMensajeConfirmacion cb)
	{
		MensajeGUI msj = new MensajeGUI();
		msj.titulo = _titulo;
		msj.mensaje = _mensaje;
		msj.tipoPanelNecesario = TiposPanelesMensajes.Confirmacion;
		msj.callback = cb;
		
		return msj;
	}
	
	public static MensajeGUI CrearMensajeConfirmacion(string _titulo, string _mensaje, Texture2D _icono, CallBackMensajeConfirmacion cb)
	{
		MensajeGUI msj = new MensajeGUI();
		msj.titulo = _titulo;
		msj.mensaje = _mensaje;
		msj.tipoPanelNecesario = TiposPanelesMensajes.Confirmacion;
		msj.callback = cb;
		msj.IconoDirecto = _icono;
		
		return msj;
	}
	
	public static MensajeGUI CrearMensajeConfirmacion(string _titulo, string _mensaje, ImagenCacheable _icono, CallBackMensajeConfirmacion cb)
	{
		MensajeGUI msj = new MensajeGUI();
		msj.titulo = _titulo;
		msj.mensaje = _mensaje;
		msj.tipoPanelNecesario = TiposPanelesMensajes.Confirmacion;
		msj.callback = cb;
		msj.IconoRemoto = _icono;
		
		return msj;
	}
	
	/// <summary>
	/// In this overload the icon is a string stored in DictIconoRemoto, not an image object.
	/// </summary>
	public static MensajeGUI CrearMensajeConfirmacion(string _titulo, string _mensaje, string _icono, CallBackMensajeConfirmacion cb)
	{
		MensajeGUI msj = new MensajeGUI();
		msj.titulo = _titulo;
		msj.mensaje = _mensaje;
		msj.tipoPanelNecesario = TiposPanelesMensajes.Confirmacion;
		msj.callback = cb;
		msj.DictIconoRemoto = _icono;
		
		return msj;
	}
	
	
	public static MensajeGUI CrearMensajeTiendaEscudos()
	{
		MensajeGUI msj = new MensajeGUI();
		msj.tipoPanelNecesario = TiposPanelesMensajes.TiendaEscudos;
		
		return msj;
	}
	
	public static MensajeGUI CrearMensajeTiendaDinero()
	{
		MensajeGUI msj = new MensajeGUI();
		msj.tipoPanelNecesario = TiposPanelesMensajes.TiendaDinero;
		
		return msj;
	}
	
	public static MensajeGUI CrearMensajeEscudosGratis()
	{
		MensajeGUI msj = new MensajeGUI();
		msj.tipoPanelNecesario = TiposPanelesMensajes.EscudosGratis;
		
		return msj;
	}
	
	public static MensajeGUI CrearMensajeTienda()
	{
		MensajeGUI msj = new MensajeGUI();
		msj.tipoPanelNecesario = TiposPanelesMensajes.Tienda;
		return msj;
	}
	
	/// <summary>
	/// The background name is stored in DictIconoRemoto, the same field that confirmation messages
	/// use for icon names.
	/// </summary>
	public static MensajeGUI CrearMensajeTutorial(string _titulo, string _mensaje, string _fondo)
	{
		MensajeGUI msj = new MensajeGUI();
		msj.titulo = _titulo;
		msj.mensaje = _mensaje;
		msj.tipoPanelNecesario = TiposPanelesMensajes.Tutorial;
		msj.DictIconoRemoto = _fondo;
		return msj;
	}
	
	public static MensajeGUI CrearMensajeHabilidades()
	{
		MensajeGUI msj = new MensajeGUI();
		msj.tipoPanelNecesario = TiposPanelesMensajes.Habilidades;
		return msj;
	}





	public static MensajeGUI CrearMensajeSubidaNvl(int _escudosGan, Jugador_Recursos.NewObjects _desblTienda)
	{
		MensajeGUI msj = new MensajeGUI();
		msj.tipoPanelNecesario = TiposPanelesMensajes.SubidaNvl;
		msj.EscudosGanados = _escudosGan;
		msj.DesbloqTienda = _desblTienda;
		return msj;
	}
	
	
	/*************************
	* 	   AUXILIARES
	*************************/
	public bool EsMensajeConfirmacion()
	{
		return (callback != null);
	}
}
