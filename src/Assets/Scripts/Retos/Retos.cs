/*
 * Holds, in static fields, the state of the match being prepared or played: selected rival, match
 * script, previous history, goal history, reward, rival details and flags. Nested classes describe
 * rivals, match lines, players, goals and franchise images. TipoRetoActual derives the kind of
 * challenge from those statics and from league and tournament state kept elsewhere. LimpiarDatos
 * resets most of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Retos
{ 

    /// <summary>
    /// -1 means no league. Only values above 0 count as a league in TipoRetoActual.
    /// </summary>
    public static int IdLiga = -1;

    public static Retos.Rival RivalSeleccionado;	// Rival seleccionado para jugar el partido
    public static StatusGetPartido PartidoJugado; // Datos partido a jugar
    public static DataSetPartido HistorialPartido;  // Datos de las opciones que tuvo el partido previamente
    public static HistoriaGoles HistorialGolesActual;
    public static RecompensaPartidoBase ResultadoPartido; // Recompensa y resultado del partido
    public static DetalleRival DetallesRival; // Datos del rival
    public static bool isDeCarrera;	// Rival de carrera
    public static int energiaTrabajo;
    public static int ticketsPartidoLiga;

    public class DatosFinPartido
    {
        public int idpartido;
        public int idtorneo;
        public string resultado;
        public string firma;
        public DataSetPartido partido;
        public bool balonalaolla;
        public bool tocacopa;
    }

    public class Rival
    {
        public int idjuego;
        public int idusuario;
        public string nombre;
        public int nivel;
        public int? posicion;
        public DatosBaseEquipo datosbaseequipo;
        public int niveldesafio;
    }

    public class FisicoRival
    {
        public int cabeza;
        public int pelo;
        public int piel;
        public int barba;
        public int colorpelo;
        public bool chinegro;
    }

    public class DetalleRival
    {
        public FisicoRival fisico;
        public Jugador_Habilidades habilidades;
        public Equipo equipacion;
        public Equipo equipacionoficial;
        public ImagenCacheable imagenlow;
        public ImagenCacheable imagenultralow;
        public string cdn;
        public int niveldesafio;
        /// <summary>
        /// Serializers that honour NonSerialized skip this field, so it is not filled from
        /// serialized data.
        /// </summary>
        [System.NonSerialized]
        public Incremento bonusequipo;

        public DetalleRival () 
		{
		}

        /// <summary>
        /// Copies references of seven fields. cdn and niveldesafio are not copied and keep their
        /// defaults, null and 0.
        /// </summary>
        public DetalleRival (DetalleRival detalles) 
		{
			fisico = detalles.fisico;
			habilidades = detalles.habilidades;
			equipacion = detalles.equipacion;
			equipacionoficial = detalles.equipacionoficial;
			imagenlow = detalles.imagenlow;
			imagenultralow = detalles.imagenultralow;
			bonusequipo = detalles.bonusequipo;
		}

        /// <summary>
        /// Builds a new Jugador_Habilidades from the base habilidades, then lets equipacion apply
        /// its increments plus bonusequipo to it through ref. A null equipacion throws here.
        /// </summary>
        public Jugador_Habilidades HabilidadesTotales()
        {
            Jugador_Habilidades habilidadesRival = new Jugador_Habilidades(habilidades);
            equipacion.AplicarIncrementos(ref habilidadesRival, bonusequipo);
            return habilidadesRival;
        }
    }

    public class RecompensaPartidoBase
    {
        public int creditos;
        public int fama;
        public int nivel;
        public List<Mision> misionesactualizadas;
		public Jugador_Habilidades nuevashabilidades;
    }

    public class JugadaPartido
    {
        public int idjugada;
        public string nombre;
    }

    public class AccionesPartido
    {
        public float jugador11;
        public float jugador12;
        public float jugador21;
        public float jugador22;
        public JugadaPartido idjugada1;
        public JugadaPartido idjugada2;
    }

    //Version Losetas Scroll
    public class LineaEspecial
    {
        public int tipo;
		public float[] 	 tiempos;
        public float[] 	 precisiones; //precision
        /// <summary>
        /// Defaults to 100 when not otherwise set.
        /// </summary>
        public float     probabilidadgol=100;
    }

    /// <summary>
    /// FIJA is 0 and the rest follow as 1 to 6 in declared order.
    /// </summary>
    public enum TipoLinea
    {
        FIJA = 0,
        GOL,
        ACCION,
        CONSEJO,
        PENALTY,
        FALTA,
        CORNER
    }

    public class LineaPartido
    {
        public TipoLinea tipo;
        public int minuto;
        public string textofijo;
        public int zona;
        public string[] resultado;
        public AccionesPartido acciones;
        public string prejugada;
        public int? accion;
        public int? zonasiguiente;
        public bool? gol;
        public string afavor;
        public string encontra;
        public string companero;
        public string rival;
        public string fallogol;
        public LineaEspecial especial;
        public string texto;
        public string titulo;
        public int consejo; // 1 -> Próximo ataque del rival por CENTRO. Controla la defensa al centro 2 -> Próximo ataque por IZQUIERDA 3 -> Próximo ataque por DERECHA 4-> Defiende todas las jugadas
        public string imagentutorial;
        public float tiempoprecision;
        
        /// <summary>
        /// Priority decides the type. acciones gives ACCION even if gol is set. Next a non-zero
        /// consejo gives CONSEJO, then gol true gives GOL, with null treated as false. Then
        /// especial.tipo 1, 2 and 3 give PENALTY, FALTA and CORNER, and any other value also gives
        /// PENALTY. Otherwise the line is FIJA. For example, gol true with consejo 2 gives CONSEJO.
        /// </summary>
        public void calcularTipo()
        {
            if (acciones != null) tipo = TipoLinea.ACCION;
            else if (consejo != 0) tipo = TipoLinea.CONSEJO;
            else if (gol.GetValueOrDefault()) tipo=TipoLinea.GOL;
            else if (especial != null)
            {
                switch(especial.tipo)
                {
                    case 1:
                        tipo = TipoLinea.PENALTY;
                    break;
                    case 2:
                        tipo = TipoLinea.FALTA;
                    break;
                    case 3:
                        tipo = TipoLinea.CORNER;
                    break;
                    default:
                        tipo = TipoLinea.PENALTY;
                        break;
                }
            }
            else tipo=TipoLinea.FIJA;
        }

        /// <summary>
        /// True for ACCION and the three set pieces. FIJA, GOL and CONSEJO lines are not playable.
        /// This reads tipo as it is, so calcularTipo or the loaded data must have set it.
        /// </summary>
        public bool EsJugable
        {
            get
            {
                return (tipo==TipoLinea.ACCION ||
                        tipo==TipoLinea.CORNER ||
                        tipo==TipoLinea.FALTA ||
                        tipo == TipoLinea.PENALTY );
            }
        }
    }
    
    public class JugadorPartido
    {
        public string nombre;
        public int numero;
        public int dorsalalternativo;
        public int portero;
        public int posicion;
        public ImagenCacheable imagen;
        public ImagenCacheable imagenhd;
    }

    /// <summary>
    /// Field initializers supply defaults for an instance that does not set them, such as
    /// escudosolla 2, segundosolla 10, precisionpenalty 75 and tiempopenalty 1.
    /// </summary>
    public class StatusGetPartido
    {
        public int error;
        public int idpartido;
        public int escudosolla=2;
        public int segundosolla=10;
        public int penaltis=1;
        public int precision=0;
        public int precisionpenalty=75;
        public float tiempopenalty=1;
        public int probabilidadolla=0;
        public LineaPartido[] partido;
        public JugadorPartido[] alineacion;
        public DetalleRival detallesactualizados;   //El rival puede mejorar según el nivel
        public List<Mision> misionesactualizadas;
    }

    public class HistoriaGoles
    {
        public class Gol
        {
            public int minuto;
            public string autor;
            public bool afavor;
            public bool propio;
        }

        public List<Gol> goles;

        /// <summary>
        /// The goal list starts empty, so AddGol can be called right away.
        /// </summary>
        public HistoriaGoles()
        {
            goles = new List<Gol>();
        }

        public void AddGol (string autor, int minuto, bool afavor, bool propio)
        {
            goles.Add(new Gol { autor = autor, minuto = minuto, afavor = afavor, propio = propio });
        }

        /// <summary>
        /// Rewrites only the author of the most recent goal. Does nothing when there are no goals.
        /// </summary>
        public void UltimoGolDe(string autor)
        {
            if (goles.Count > 0)
                goles[goles.Count - 1].autor = autor;
        }
    }

    public class DataSetPartido
    {
        public int ganadas;
        public int perdidas;
        public int golesfavor;
        public int golescontra;
        public int penaltisfavor;
        public int penaltiscontra;
        public float respuesta_acumulado;
        public float puntos_acumulados;
    }

    public class OpcionSetPartido
    {
        public int idopcion;
        public int opcionelegida;
        public float puntos;
        public bool acierto;
    }

    public class ImagenesFranquicia
    {
        public ImagenCacheable iconoescudocolor;
        public ImagenCacheable equipo_oficial_camisa;
        public ImagenCacheable equipo_oficial_pantalon;
        public ImagenCacheable equipo_oficial_medias;
        public ImagenCacheable equipo_oficial2_camisa;
        public ImagenCacheable equipo_oficial2_pantalon;
        public ImagenCacheable equipo_oficial2_medias;
        public ImagenCacheable equipo_oficial_low;
        public ImagenCacheable equipo_oficial_low2;
        public ImagenCacheable equipo_oficial_lowportero;
        public ImagenCacheable equipo_oficial_low2portero;
        public ImagenCacheable equipo_oficial_ultralow;
        public ImagenCacheable equipo_oficial_ultralow2;
        public ImagenCacheable equipo_oficial_ultralowportero;
        public ImagenCacheable equipo_oficial_ultralow2portero;
    }

    public class InfoFranquicia
    {
        public int idjuego;
        public ImagenesFranquicia imagenes;
    }

    public class ListaRivales
    {
        public Rival[] rivales;
    }

    /// <summary>
    /// Values are implicit, 0 to 4 in declared order, so DIFICIL is numerically above IMBATIBLE.
    /// </summary>
    public enum NivelDesafio
    {
        FACIL,
        NORMAL,
        DESAFIANTE,
        IMBATIBLE,
        DIFICIL
    }

 
    public enum TipoReto
    {
        RETO = 0,
        LIGA = 1,
        BOSS = 2,
        TORNEO = 3,
        COPA = 4,
        INVALIDO = 5
    }

    /// <summary>
    /// Without a selected rival the result is INVALIDO. Otherwise checks run in order: COPA,
    /// TORNEO, BOSS, LIGA, else RETO. For example, IdLiga 3 with tocacopa false, no tournament and
    /// isDeCarrera true gives BOSS, not LIGA.
    /// </summary>
    public static TipoReto TipoRetoActual
    {
        get
        {
            if (RivalSeleccionado != null)
            {
                // Because && short-circuits, DatosJugador.Jugador.liga is read only when IdLiga is
                // above 0.
                if (IdLiga > 0 && DatosJugador.Jugador.liga.tocacopa)
                    return TipoReto.COPA;

                if (Torneos.TorneoSeleccionado != null)
                    return TipoReto.TORNEO;

                if (isDeCarrera)
                    return TipoReto.BOSS;

                if (IdLiga > 0)
                    return TipoReto.LIGA;

                return TipoReto.RETO;
            }
            else
            {
                return TipoReto.INVALIDO;
            }
        }
    }

    /// <summary>
    /// Resets every static here except energiaTrabajo. Torneos.TorneoSeleccionado is untouched.
    /// After this call TipoRetoActual returns INVALIDO.
    /// </summary>
    public static void LimpiarDatos()
    {
        RivalSeleccionado = null;
        DetallesRival = null;
        PartidoJugado = null;
        HistorialPartido = null;
        ResultadoPartido = null;
        isDeCarrera = false;
        HistorialGolesActual = null;
        IdLiga = -1;
        ticketsPartidoLiga = 0;
    }

}
