using UnityEngine;
using System.Collections.Generic;
using System;
using JsonFx.Json;
using PRINOTRA;

public partial class Config {

	public class Jugada {
		public int idjugada;

		public int tipo;

		public string escena;

		public string[] habilidades;

		public int portero;

		public int gol;

		public ImagenCacheable imagen;

		public ImagenCacheable imagenhd;
	}

	/// <summary>
	/// The bands are expected in ascending order of min and max. GetBonusTiempo reads them in
	/// order.
	/// </summary>
	public class TiempoPartido {
		public float min;

		public float max;

		public float bonus;
	}

	public class DiferencialHabilidades {
		public float diferencial;

		public float incremento;
	}

	public class FactorPrecision {
		public int precision;

		public int factor;
	}

	/// <summary>
	/// In GetMinCalidad a null min sorts as 0, and it ends the threshold walk at that band.
	/// </summary>
	public class DatosCalidad {
		public float? min;

		public float? max;

		public float estrellas;

		public float media;
	}

	public class DatosPuntuacion {
		public DatosCalidad[] reaccion;

		public DatosCalidad[] calidad;

		public DatosCalidad[] acierto;
	}

	public class DatosPartidoLocalizados {
		public string[] npositiva;

		public string[] nnegativa;
	}


	public class DatosLigaLocalizados {
		public int clave;

		public string valor;
	}

	public class DatosPartido {
		public TiempoPartido[] tiempos;

		public DiferencialHabilidades[] diferencial;

		public FactorPrecision[] precision;

		public DatosPuntuacion puntos;

		public int porcentajebasemarcargol;

		public int porcentajebasemarcargolrival;
	}



	public class ImagenDict {
		public string nombre;

		public ImagenCacheable imagen;
	}



	public class BundleFile {
		public string fichero;

		public int version;

		public int niveles;
	}

	public class BundleInfo {
		public string nombre;

		public BundleFile fichero;

	}

	public class IdSet {
		public int id;

		public ImagenCacheable imagen;

		public Equipo objetos;
	}


	public class DatosIniciales {
		public int tecnica;

		public int ataque;

		public int velocidad;

		public int defensa;

		public int energia;

		public int moral;

		public int tickets;

		public int dinero;

		public int escudos;
	}

	public class DatosPublicidad {
		public int nivelminimo;

		public string proveedorpublicidad;
	}


	public class DatosRecarga {
		public int energia;

		public int tickets;
	}

	public class ConfigData {
		public class PremioCredencial {
			public string plataforma;
			public int escudos;
		}

		public int idjuego;

		public string config_cdn_ruta;

		public string identificador;
		
		public string URL_RAIZ;

		public string URL_FTBACCOUNT;

		public string URL_FTBACCOUNT_CREATE;

		public string URL_FTBACCOUNT_MYACCOUNT;

		public string URL_FTBACCOUNT_FORGOT;

		public string URL_REVIEW;

		public string URL_DOWNLOAD;

		public bool version_obsoleta;
		

		public Jugada[] jugadas;

		public DatosPartido partido;

		public List<Idioma> idiomas;

		public ImagenesEstaticas imagenesestaticas;

		public ImagenDict[] imagenesdiccionario;

		public int costecambionombre;
		public int costecambioaspecto;
		public int costeredistpuntos;
		public int costerecargatickets;
		public int costerecargaenergia;
		public int costerepararroto;
		public int costereparardeteriorado;
		public int intervaloenergia;
		public int intervalotickets;
		public int costeticketsretos;
		public float tiempofabricacion;
		public float regalosdiariosfans;

		public IdSet[] setsiniciales;

		public DatosIniciales datosiniciales;

		public BundleInfo[] bundles;

		public int inventario_slotsaumento;

		public int inventario_escudosaumento;
		public float ligastiemposimulacionpartido;
		public int puntoshabilidadnivel;
		public int maxenergia;
		public Liga.OfertaEquipo ofertafranquicia;
		public float factorcostedesbloqueopaises;
		public float ratioescudosporvalorobjeto;
		public float ratiovoporincremento;
		public int costedesbloqueodiacarrera;
		public int maxjornadasvisibles;
		public Equipo segundaequipacionoficial;

		public ImagenCacheable segundaequipacionimagenlow;

		public ImagenCacheable segundaequipacionimagenultralow;

		public bool publicidadpagadores;

		public DatosAyuda enlacesayuda;


		public int costebasemejoraobjetos;
		public int incrementocostemejoraobjeto;
		public DatosBloqueoNivel bloqueosecciones;

		public Liga.LigaInicial[] ligasdisponibles;

		public DatosPublicidad publicidad;

		private PublicidadBase[] _publifija;
		public PublicidadBase[] listadopublicidadfija {
			get {
				return _publifija;
			}
			set {
				_publifija = value;
				// Setting this to null makes the next GetPublicidadFija regroup the new list by
				// codigo.
				_dictPublicidad = null;
			}
		}

		public List<AchievementProgressData> progresologros;

		public List<PremioCredencial> premioscredenciales;

		public double max_tiempo_inactividad;

		public int max_dias_inactividad;

		public Dictionary<string, string[]> inactividades;

		public float valornetocalcularrevenue;

		public string[] productostienda;

		public DatosRecarga videosrecarga;

		public bool banner_promo;

		public string banner_target;
		public PremioCredencial GetPremioCredencial( DatosCuenta.CredencialesConocidas credencial ) {
			return premioscredenciales != null ? premioscredenciales.Find( (PremioCredencial obj) => {
				// The platform is compared case-insensitively with the enum name. The result is
				// null when there is no list or no match.
				return obj.plataforma.Equals(credencial.ToString(), StringComparison.OrdinalIgnoreCase);
			}) : null;
		}

		private PublicidadBase GetRandomPublicidad(List<PublicidadBase> lista) {
			PublicidadBase elegida = null;
			if(lista != null) {
				int mejordado = -1;
				foreach(PublicidadBase pb in lista) {
					//para cada publicidad asignada a la seccion calculamos su prioridad multiplicando un número aleatorio entre 0 y su probabilidad
					//la que saque el mayor valor es la que se va a mostrar
					int tirada = UnityEngine.Random.Range(0, pb.probabilidad);
					if(tirada > mejordado) {
						//si la publicidad es la que tiene la tirada mas alta la guardamos
						elegida = pb;
						mejordado = tirada;
					}
				}
			}
			return elegida;
		}

		//los datos se guardan en un diccionario [codigo seccion, lista de posibles publicidades de la sección]
		//NOTA: si se carga la config de nuevo hay que limpiarlo forzando _dictPublicidad a null
		private Dictionary<string, List<PublicidadBase>> _dictPublicidad;
		public void ClearPublicidadFija() {
			// This leaves an empty dictionary rather than null, so GetPublicidadFija does not
			// rebuild it. Every section then returns null until listadopublicidadfija is assigned
			// again.
			_dictPublicidad = new Dictionary<string, List<PublicidadBase>>();
		}
		public PublicidadBase GetPublicidadFija(string seccion) {
			//si el diccionario no existe lo creamos
			if(_dictPublicidad == null) {
				_dictPublicidad = new Dictionary<string, List<PublicidadBase>>();
				//si no tenemos publicidades no hacemos nada y devolvemos null
				if(listadopublicidadfija != null) {
					//para cada publicidad en la lista
					foreach(PublicidadBase pub in listadopublicidadfija) {
						//si no existe la clave codigo-publicidad en el diccionario la añadimos
						if(!_dictPublicidad.ContainsKey(pub.codigo)) {
							_dictPublicidad.Add(pub.codigo, new List<PublicidadBase >() );
						}
						//añadimos siempre la publicidad a la lista correspondiente
						_dictPublicidad[pub.codigo].Add(pub);
					}
				}
			}

			List<PublicidadBase> lst = null;
			//si la seccion esta en el diccionario sacamos el código correspondiente
			if(_dictPublicidad.TryGetValue(seccion, out lst)) {
				//escogemos una publicidad aleatoria entre las que estan en la seccion
				return GetRandomPublicidad(lst);
			}
			return null;
		}

		//string random de jugada positiva
		public string GetJugadaPositiva() {
			if(Localizacion != null && Localizacion.datospartidolocalizados != null && Localizacion.datospartidolocalizados.npositiva != null
				&&  Localizacion.datospartidolocalizados.npositiva.Length > 0) {
				return Localizacion.datospartidolocalizados.npositiva[UnityEngine.Random.Range(0, Localizacion.datospartidolocalizados.npositiva.Length)];
			}
			// This returns an empty string when there are no localized phrases, so callers get no
			// text instead of an exception.
			Debug.LogWarning("ConfigGetJugadaPositiva: Datos de localizacion nulos !");
			return string.Empty;
		}

		//string random de jugada negativa
		public string GetJugadaNegativa() {
			if(Localizacion != null && Localizacion.datospartidolocalizados != null && Localizacion.datospartidolocalizados.nnegativa != null
				&&  Localizacion.datospartidolocalizados.nnegativa.Length > 0) {
				return Localizacion.datospartidolocalizados.nnegativa[UnityEngine.Random.Range(0, Localizacion.datospartidolocalizados.nnegativa.Length)];
			}
			Debug.LogWarning("ConfigGetJugadaNegativa: Datos de localizacion nulos !");
			return string.Empty;
		}

		//devuelve el bonus de precision en función de la precision parametro
		public float GetBonusPrecision(int precision) {
			int valor = 0;
			// This assumes precision is sorted by ascending threshold. It returns the factor of
			// the last threshold not above precision, or 0 below the first. For example, with
			// {0:1, 50:2, 80:3}, a precision of 60 gives 2.
			for(int i = 0; i < partido.precision.Length; i++) {
				FactorPrecision fp = partido.precision[i];
				if(fp.precision <= precision) {
					valor = fp.factor;
				} else {
					break;
				}
			}
			return valor;
		}

		//devuelve el bonus en funcion del tiempo pasado
		public float GetBonusTiempo(float tiempo) {
			float valor = 0.0f;
			if(partido.tiempos.Length > 0) {
				TiempoPartido tmin = partido.tiempos[0];
				if(tiempo < tmin.min) {
					valor = tmin.bonus;
				} else {
					// Each band whose min is not above tiempo overwrites the bonus. The loop stops
					// at the first band whose max exceeds tiempo. For example, with
					// [0-10:5],[10-20:3],[20-30:1], a tiempo of 15 gives 3. A tiempo past every
					// max keeps the last band's bonus, and an empty array gives 0.
					for(int i = 0; i < partido.tiempos.Length; i++) {
						TiempoPartido tp = partido.tiempos[i];
						if(tp.min <= tiempo) {
							valor = tp.bonus;
						}
						if(tiempo < tp.max) {
							break;
						}
					}
				}
			}

			return valor;
		}

		//devuelve el incremento en funcion de la diferencia de habilidad del jugador con el portero
		public float GetIncrementoDiferencial(float dif) {
			float valor = 0f;
			// Like precision, diferencial must be in ascending order. A dif below the first
			// threshold gives 0.
			for(int i = 0; i < partido.diferencial.Length; i++) {
				DiferencialHabilidades dh = partido.diferencial[i];
				if(dh.diferencial <= dif) {
					valor = dh.incremento;
				} else {
					break;
				}
			}
			return valor;
		}


		//devuelve media estrellas, media y valor min para reaccion, calidad y acierto

		private float GetMinCalidad (DatosCalidad[] datoscalidad, float val, out float media) {
			//ordenamos el array por min antes de empezar
			Array.Sort(datoscalidad, delegate (DatosCalidad a, DatosCalidad b) {
				return a.min.GetValueOrDefault().CompareTo(b.min.GetValueOrDefault());
			});

			int len = datoscalidad.Length;
			float calidad = 0f;
			media = 0f;
			if(len>0) {
				calidad = datoscalidad[0].estrellas;
				media = datoscalidad[0].media;
				for(int i = 0; i < len; i++) {
					DatosCalidad dc = datoscalidad[i];
					// The walk stops at the first null min or the first min above val. It returns
					// the estrellas and media of the last band reached. If val is below every min,
					// the first band's values are kept. An empty array gives 0 for both.
					if(dc.min != null && dc.min <= val) {
						media = dc.media;
						calidad = dc.estrellas;
					} else {
						break;
					}
				}

			}
			return calidad;
		}


		public float GetReaccion(float val, out float media) {
			return GetMinCalidad(partido.puntos.reaccion, val, out media);
		}

		public float GetCalidad(float val, out float media) {
			return GetMinCalidad(partido.puntos.calidad, val, out media);
		}

		public float GetAcierto(float val, out float media) {
			return GetMinCalidad(partido.puntos.acierto, val, out media);
		}

		//obtiene el idioma de la lista por su código
		public Idioma GetIdioma(string locale) {
			// An unknown locale falls back to a new English instance built on each call.
			Idioma ret = idiomas.Find( (Idioma obj) => {
				return obj.locale == locale;
			});
			if(ret == null) {
				ret = GetDefaultIdioma();
			}
			return ret;
		}

		//devuelve un idioma por defecto
		public Idioma GetDefaultIdioma () {
			return new Idioma() {
				locale = "en",
				locale_iso = "en-GB",
				name = "English"
			};
		}

		//devuelve el idioma actual
		public Idioma GetIdiomaActual () {
			return Config.Localizacion != null ? GetIdioma(Config.Localizacion.idioma) : GetDefaultIdioma();
		}

		//devuelve el avance en el logro del identificador parámetro
		public double GetAvanceLogro(string id) {
			if(progresologros != null && !string.IsNullOrEmpty(id)) {
				AchievementProgressData apd = progresologros.Find( (AchievementProgressData obj) => {
					return obj.id.Equals(id ,StringComparison.CurrentCultureIgnoreCase);
				});
				if(apd != null) {
					return apd.step;
				}
			}
			// An unknown or empty id, or a missing list, gives a step of 1.
			return 1d;
		}

	}


	public class TapJoyData {
		public int open;

		public string id;

		public string key;
	}

	//contiene el paso que debe alcanzarse del logro
	public class AchievementProgressData {
		public string id;
		public double step;
	}

	public class ImagenesEstaticas {
		public ImagenCacheable escudomenu;

		public ImagenCacheable defaultmail;

		public ImagenCacheable iconoescudo;

		public ImagenCacheable managerrecibemision;

		public ImagenCacheable managerterminamision;

		public ImagenCacheable iconoiraescudo;
	}

	public class DatosBloqueoNivel {
		public int fans;

		public int crafting;

		public int tienda_materiales;

		public int ligas;

		public int propiedades;

		public int crafting_materiales;

		public int torneos;
	}

	public class DatosCuenta {
		public enum CredencialesConocidas {ftbaccount, facebook,email };
		public bool isAnonimo {
			get {
				// Only facebook and ftbaccount count here, so an account with just an email
				// credential is still anonymous.
				if(isFacebookAccount || isPrinotraAccount) {
					return false;
				}
				return true;
			}
		}
		public bool isFacebookAccount {
			get {
				return GetCredencial(CredencialesConocidas.facebook) != null;
			}
		}

		public bool isMailAccount {
			get {
				return GetCredencial(CredencialesConocidas.email) != null;
			}
		}

		public bool isPrinotraAccount {
			get {
				return GetCredencial(CredencialesConocidas.ftbaccount) != null;
			}
		}

		public bool hasCredencial(CredencialesConocidas credencial) {
			return GetCredencial(credencial) != null;
		}

		public Credencial GetCredencial(CredencialesConocidas credencial) {
			Debug.Log("GetCredencial");
			return credenciales != null ? credenciales.Find( (Credencial obj) => {
				Debug.Log("Credencial encontrada");
				// A credential only counts when its id is non-empty. GetCredencialData returns the
				// entry regardless of id.
				return obj.plataforma.Equals(credencial.ToString(), StringComparison.OrdinalIgnoreCase) && obj.CredencialPoseida();
			}) : null;
		}

		public Credencial GetCredencialData( CredencialesConocidas credencial ) {
			return credenciales != null ? credenciales.Find( (Credencial obj) => {
				return obj.plataforma.Equals(credencial.ToString(), StringComparison.OrdinalIgnoreCase);
			}) : null;
		}



		public void ActualizarCredencial( Credencial credencial ) {
			if(credencial == null) {
				return;
			}

			//si no hay lista de credenciales la creamos
			if(credenciales == null) {
				credenciales = new List<Credencial>();
			}

			//buscamos la credencial por plataforma
			Credencial findcr = credenciales != null ? credenciales.Find((Credencial obj) => {
				return obj.plataforma.Equals(credencial.plataforma ,StringComparison.OrdinalIgnoreCase);
			}) : null;

			//si no existia la añadimos
			if(findcr != null) {
				findcr.Actualizar(credencial);
			} else {
				credenciales.Add(credencial);
			}
		}

		public string nombreusuario;

		public string codigosocio;

		public string idusuario;

		public string codigoposicion;

		public int idposicion;

		public bool alta;

		public int escudos;

		public Dictionary<string, Recomendacion> recomendaciones;

		public List<string> flagstestsab;

		public string idtesting;

		public DatosEquipoActualCuenta equipoactual;

		public DatosActualizacionCuenta accountimported;

		public List<Credencial> credenciales;

		public class Recomendacion {
			public string idmensaje;

			public int fecha;
		}

		public class DatosActualizacionCuenta {
			public int coins;
		}

		public class Credencial {
			public string plataforma;

			public string id;

			public bool validado;
			
			public bool recompensapendiente;
			//comprueba si la credencial es valida
			public bool CredencialPoseida() {
				return !string.IsNullOrEmpty(id);
			}

			//actualiza los datos de esta credencial con un objeto credencial
			public void Actualizar(Credencial cr) {
				plataforma = cr.plataforma;
				id = cr.id;
				validado = cr.validado;
				recompensapendiente = cr.recompensapendiente;
			}
		}
	}

	public class DatosEquipoActualCuenta {
		public int idequipo;

		public int niveldivision;

		public Equipo equipacionoficial;

		public ImagenCacheable imagenlow;

		public ImagenCacheable imagenultralow;

		public DatosBaseEquipo datosbaseequipo;

		public Incremento bonusequipo;
	}

	public class DatosLocalizacion {

		public Dictionary<string, string> diccionario;

		public string idioma;
		public string idiomalanding;

		public Dictionary<string, ErrorRedBase> mensajes;

		public UtilidadesRedConfig.Pais[] paises;

		public DatosPartidoLocalizados datospartidolocalizados;

		public DatosLigaLocalizados[] ligasdisponibles;

		public Dictionary<string, string> mensajesinactividad;
		public Dictionary<string, string> mensajesrecomendaciones;

		public ErrorRedBase GetMensaje(string clave) {
			if(mensajes.ContainsKey(clave)) {
				// A clone is returned so callers can change the message without altering the
				// shared dictionary.
				return mensajes[clave].Clonar();
			}
			//clave para texto que no está en el diccionario ...
			return new ErrorRedBase() {
				titulo = "[S*"+clave+"*]"
			};
		}
	}

	public class ConfigStatus {
		public ConfigData config;

		public DatosLocalizacion localizacion;

		public DatosCuenta cuenta;

		public string apis;
	}


	private static ConfigStatus _configActual = null;

	public static Dictionary < string, ImagenCacheable> DiccionarioImagenes = null;
	
	
	public static Dictionary<string, bool> Banners = null;

	public static Dictionary<string, Dictionary<string, string>> APIs = null;

	//fuerza la sobreescritura de la configuración
	//se usa sólo para testing
	public static void OverrideConfig(ConfigData nuevaconfig) {
		if(nuevaconfig == null) {
			return;
		}
		if(ConfigActual == null) {
			//debería existir algo ...
			return;
		}

		// The incoming path is decrypted with the global key before storing, so CDN returns it
		// decrypted. This writes .config directly and skips the ConfigActual setter, so the image
		// dictionary and APIs are not rebuilt.
		nuevaconfig.config_cdn_ruta = CryptoManager.Decrypt(nuevaconfig.config_cdn_ruta, CryptoManager.GlobalKey);
		ConfigActual.config = nuevaconfig;
		AdManager.DefaultAdProvider = _configActual.config.publicidad.proveedorpublicidad;
	}

	//funcion a la que llamar para actualizar la configuracion interna
	public static ConfigStatus ConfigActual {
		get {
			return Config._configActual;
		}
		set {
			Config._configActual = value;
			// The image dictionary is recreated on every assignment, even a null one, so lookups
			// never see the previous config's images.
			Config.DiccionarioImagenes = new Dictionary<string,ImagenCacheable>();

			if(Config._configActual != null && Config._configActual.config != null) {

				//PRECARGAMOS EL DICCIONARIO DE IMAGENES
				if(Config._configActual.config.imagenesdiccionario != null) {
					Config.DiccionarioImagenes.Clear();
					foreach(ImagenDict imd in Config._configActual.config.imagenesdiccionario) {
						// Dictionary.Add throws on a repeated nombre, so image names must be
						// unique.
						Config.DiccionarioImagenes.Add(imd.nombre, imd.imagen);
					}
				} else {
					PRINOTRADebug.LogWarning("SetConfig: Diccionario de imagenes estáticas vacío !");
				}

				// APIs, the testing build label and the ad provider are refreshed only when both
				// the status and its config are non-null.
				ActualizarDatosAPI();
				ActualizarVersionTesting();

				ActualizarProductosTienda();

				AdManager.DefaultAdProvider = _configActual.config.publicidad.proveedorpublicidad;

			}
		}
	}

	private static void ActualizarProductosTienda() {
	}

	//devuelve una referencia a los datos de configuracion (del primer nivel)
	public static ConfigData Configuracion {
		get {
			return ConfigActual != null ? Config._configActual.config : null;
		}
	}

	//devuelve una referencia a los datos de localizacion
	public static DatosLocalizacion Localizacion {
		get {
			return ConfigActual != null ? Config._configActual.localizacion : null;
		}
	}

	//devuelve una referencia a los datos de la cuenta
	public static DatosCuenta Cuenta {
		get {
			return ConfigActual != null ? Config._configActual.cuenta : null;
		}
	}

	//devuelve el nivel de estadio en function del nivel de la división del usuario
	public static int NivelEstadio {
		get {
			if(Config.ConfigActual != null) {
				// Division 1 maps to stadium level 3, division 2 to level 2, and any other
				// division to level 1. This expects cuenta and equipoactual to be set whenever a
				// config exists.
				switch(ConfigActual.cuenta.equipoactual.niveldivision) {
				case 1:
					return 3;
				case 2:
					return 2;
				default:
					return 1;
				}
			}
			return 1;
		}
	}

	//devuelve la ruta base del cdn
	public static string CDN {
		get {
			string ret = string.Empty;
			if(Config.ConfigActual != null) {
				ret = Config.ConfigActual.config.config_cdn_ruta;
			}
			return ret;
		}
	}

	//devuelve la imagenesestaticas configurada para la imagen indicada
	public static Config.ImagenesEstaticas Imagenes {
		get {
			return Config.ConfigActual != null ? Config.ConfigActual.config.imagenesestaticas : null;
		}
	}

	//devuelve el diccionario que corresponde al idioma actual
	public static Dictionary<string, string> Diccionario {
		get {
			return Config.ConfigActual != null && Config.ConfigActual.localizacion != null ? Config.ConfigActual.localizacion.diccionario : null;
		}
	}

	public static Config.IdSet[] SetsIniciales {
		get {
			return _configActual != null && _configActual.config != null ? _configActual.config.setsiniciales : null;
		}
	}

	//devuelve el bonus por posición del equipo actual de la cuenta
	public static Incremento BonusEquipoActual {
		get {
			return Cuenta != null && Cuenta.equipoactual != null && Cuenta.equipoactual.bonusequipo != null ? Cuenta.equipoactual.bonusequipo : null;
		}
	}

	//limpia el diccionario de banners
	public static void ClearBanners() {
		// Banners stays null until this is first called.
		Config.Banners = new Dictionary<string, bool>();
	}

	public static void ActualizarDatosAPI() {
		if(Config.ConfigActual != null) {
			if(Config.ConfigActual.apis != null) {
				// The apis field is stored encrypted. On any failure here, APIs keeps its previous
				// value. A null deserialize result is thrown so that it reaches the same warning.
				String jsonagenerar = CryptoManager.Decrypt(Config.ConfigActual.apis, CryptoManager.GlobalKey);
				if(!string.IsNullOrEmpty(jsonagenerar)) {
					try {
						object diccionario = JsonReader.Deserialize<Dictionary<string, Dictionary<string, string>>>(jsonagenerar);
						if(diccionario != null) {
							Config.APIs = (Dictionary<string, Dictionary<string, string>>) diccionario;
						} else {
							throw new System.Exception("NULL value !");
						}
					} catch ( System.Exception e) {
						Debug.LogWarning("ActualizarDatosAPI: JSON Exception : " + e.Message);
					}
				} else {
					Debug.LogWarning("ActualizarDatosAPI: Json is null or empty !");
				}
			} else {
				Debug.LogWarning("ActualizarDatosAPI:API Field null!");
			}
		} else {
			Debug.LogWarning("ActualizarDatosAPI:Config is null!");
		}
	}

	//devuelve un dato personalizado de un API
	public static string GetApiKey(string api, string key) {
		Dictionary<string, Dictionary<string, string>> aapiken = Config.APIs;
		if(aapiken != null && aapiken.ContainsKey(api)) {
			Dictionary<string, string> dapikey = aapiken[api];
			if(dapikey.ContainsKey(key)) {
				return dapikey[key];
			}
		}
		// This returns an empty string when the API or the key is missing, or when APIs was never
		// loaded.
		return string.Empty;
	}
	//actualiza los datos de testing en caso necesario
	public static void ActualizarVersionTesting() {
		// This dereferences _configActual without a check, so it must only run once a status is
		// set.
		if(_configActual.cuenta == null) {
			return;
		}
		//si hay test activo lo guardamos en gashared para las stats
		if(!string.IsNullOrEmpty(_configActual.cuenta.idtesting)) {
			// The build label becomes the short version, a hyphen and the testing id, so stats are
			// split per test group.
			GA.SettingsGA.Build = BALF_Settings.Instance.GetVersionShort() + "-" + _configActual.cuenta.idtesting;
		}
	}

	public static void ClearDatosCuenta() {
		if(_configActual != null) {
			_configActual.cuenta = null;
		}
	}

	public static string GetNombreEstadio() {
		// For the "balf" franchise the name carries the level, for example "Estadio_nivel3". Other
		// franchises use a single "Estadio".
		if(BALF_Settings.Instance.Franquicia == "balf") {
			return "Estadio_nivel" + NivelEstadio;
		} else {
			return "Estadio";
		}
	}

	//funcion para comprobar si el usuario tiene un flag de testAB y obtener su index
	//devuelve true si hay coincidencia
	public static bool CheckTestAB(string flag) {
		return (_configActual != null
				&& _configActual.cuenta != null
				&& _configActual.cuenta.flagstestsab != null
				&& _configActual.cuenta.flagstestsab.Contains(flag)
		);
	}

	public static bool CheckTestAB(ETestsAB flag) {
		// The enum member name is used, so flags must be stored exactly as the member is spelled.
		return CheckTestAB( Enum.GetName(typeof(ETestsAB) , flag) );
	}



}
