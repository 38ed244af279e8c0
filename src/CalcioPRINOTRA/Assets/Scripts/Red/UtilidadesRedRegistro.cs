/*
 * Builds the requests of the registro section: logins by user, Facebook or Google Plus, account
 * linking, player creation, logout and small queries. Each method starts from
 * ComunRed.GenerarPeticionBase, adds seccion, task and its own fields, and returns the enumerator
 * from ComunRed.GetDatos for the caller to run. That enumerator carries a JSON callback typed to
 * the expected answer. Passwords go out as their Md5Sum, and social or email values are encrypted
 * with CryptoManager.GlobalKey. The login, registration and anonymous-user requests also carry the
 * push token or a disablepush flag.
 */
using System.Collections;
using System.Collections.Generic;
using PRINOTRA;
using JsonFx.Json;

public class UtilidadesRedRegistro
{
	#region Funciones de push messages
	/// <summary>
	/// Holds the last token read by PushMsgToken; the getter rewrites it on every read, so it never
	/// serves a cached answer.
	/// </summary>
	private static string deviceToken;
	
	/// <summary>
	/// Empty when PushMsgManager reports push as unavailable; otherwise whatever token it holds,
	/// which may itself be empty.
	/// </summary>
	private static string PushMsgToken {
		get {
			if ( PushMsgManager.Available ) {
				deviceToken = PushMsgManager.Token;
			} else {
				deviceToken = string.Empty;
			}
			return deviceToken;
		}
	}
	/// <summary>
	/// A null or empty token turns push off through disablepush=1; any other token is sent as is.
	/// </summary>
	private static void TryPushToken(UnityEngine.WWWForm form, string token) {
		if ( string.IsNullOrEmpty(token) ) {
			form.AddField ("disablepush", 1);
		} else {
			form.AddField ("token", token);
		}
	}
	#endregion Funciones de push
	
	public static IEnumerator GetLogin(string user, string pass, string method, ComunRed.CallbackGen<UtilidadesRedConfig.ConfigInicialCompleta> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setLogin");
		form.AddField ("usuario" , user);
		// Only the Md5Sum of the password leaves the client.
		form.AddField ("contrasena", ComunRed.Md5Sum(pass));
		form.AddField ("idioma", PlatformInfo.SystemLanguage);
		TryPushToken(form, PushMsgToken);
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<UtilidadesRedConfig.ConfigInicialCompleta> (callback));
	}
	
	/// <summary>
	/// Links a user-and-password account; the password goes out hashed, as in GetLogin.
	/// </summary>
	public static IEnumerator EnlazarCuentaPRINOTRA(string user, string pass, string method, ComunRed.CallbackGen<Config.DatosCuenta.Credencial> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setEnlazarPRINOTRA");
		form.AddField ("usuario" , user);
		form.AddField ("contrasena", ComunRed.Md5Sum(pass));
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Config.DatosCuenta.Credencial> (callback));
	}
	
	
	public static IEnumerator EnlazarCuentaFacebook(string token, string userid, ComunRed.CallbackGen<Config.DatosCuenta.Credencial> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		// NoNull keeps Encrypt from being handed null: a missing token or user id is encrypted as
		// an empty string.
		token = NoNull(token);
		userid = NoNull(userid);
		string cry = CryptoManager.GlobalKey;
		
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setEnlazarFacebook");
		form.AddField ("token_fb", CryptoManager.Encrypt(token, cry));
		form.AddField ("user_fb", CryptoManager.Encrypt(userid, cry));
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Config.DatosCuenta.Credencial> (callback));
	}
	
	/// <summary>
	/// Answer shape for Facebook linking from the career screen; the JSON reader fills these fields
	/// by name.
	/// </summary>
	public class CredencialesFacebookDesdeCarrera {
		public Config.DatosCuenta.Credencial credenciales;		
		public List<AmigoCarrera> amigos;		
	}
	
	/// <summary>
	/// Uses the same task as EnlazarCuentaFacebook, but the answer also lists friends. When
	/// lstAmigos is given, the ids go out as a JSON array in idamigos, e.g. ["12","34"]; with null
	/// the field is left out.
	/// </summary>
	public static IEnumerator EnlazarCuentaFacebookCarrera(string token, List<string> lstAmigos, string userid, ComunRed.CallbackGen<CredencialesFacebookDesdeCarrera> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		token = NoNull(token);
		userid = NoNull(userid);
		string cry = CryptoManager.GlobalKey;
		
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setEnlazarFacebook");
		form.AddField ("token_fb", CryptoManager.Encrypt(token, cry));
		form.AddField ("user_fb", CryptoManager.Encrypt(userid, cry));
		
		if (lstAmigos != null) {
			string jsonAmigos = JsonWriter.Serialize(lstAmigos);
			form.AddField("idamigos", jsonAmigos);
		}
		
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<CredencialesFacebookDesdeCarrera> (callback));
	}
	
	public static IEnumerator EnlazarEmail(string email, ComunRed.CallbackGen<Config.DatosCuenta.Credencial> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		email = NoNull(email);
		string cry = CryptoManager.GlobalKey;
		
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setEnlazarEmail");
		form.AddField ("email", CryptoManager.Encrypt(email, cry));
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Config.DatosCuenta.Credencial> (callback));
	}
	
	/// <summary>
	/// Maps null to an empty string and leaves every other value untouched.
	/// </summary>
	static string NoNull(string input) {
		return input == null ? string.Empty : input;
	}
	
	public static IEnumerator GetLoginFacebook(string token, string userid, ComunRed.CallbackGen<UtilidadesRedConfig.ConfigInicialCompleta> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setFacebook");
		token = NoNull(token);
		userid = NoNull(userid);
		string cry = CryptoManager.GlobalKey;
		form.AddField ("token_fb", CryptoManager.Encrypt(token, cry));
		form.AddField ("user_fb", CryptoManager.Encrypt(userid, cry)); 
		form.AddField ("idioma", PlatformInfo.SystemLanguage);
		// The signature joins token, user id and GlobalSig1 with colons, then encrypts and hashes
		// the result. For example, token abc and id 42 give abc:42:<GlobalSig1> before encryption.
		// Each step feeds the next, so changing the separator or the order changes fbsignature.
		string sig = string.Format("{0}:{1}:{2}", token, userid, CryptoManager.GlobalSig1);
		sig = CryptoManager.Encrypt(sig, cry);
		sig = ComunRed.Md5Sum(sig);
		form.AddField ("fbsignature", sig);
		TryPushToken(form, PushMsgToken);
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<UtilidadesRedConfig.ConfigInicialCompleta> (callback));
	}
	public static IEnumerator GetLoginGPlus(string token, string userid, ComunRed.CallbackGen<UtilidadesRedConfig.ConfigInicialCompleta> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setGplus");
		token = NoNull(token);
		userid = NoNull(userid);
		string cry = CryptoManager.GlobalKey;
		form.AddField ("token_gp", CryptoManager.Encrypt(token, cry));
		form.AddField ("user_gp", CryptoManager.Encrypt(userid, cry)); 
		form.AddField ("idioma", PlatformInfo.SystemLanguage);
		// Same signature recipe as the Facebook login, sent as gpsignature.
		string sig = string.Format("{0}:{1}:{2}", token, userid, CryptoManager.GlobalSig1);
		sig = CryptoManager.Encrypt(sig, cry);
		sig = ComunRed.Md5Sum(sig);
		form.AddField ("gpsignature", sig);
		TryPushToken(form, PushMsgToken);
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<UtilidadesRedConfig.ConfigInicialCompleta> (callback));
	}
	
	/// <summary>
	/// Sends only the base request and the push token; the callback gets the answer as a string.
	/// </summary>
	public static IEnumerator GetRegistro(ComunRed.CallbackGen<string> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setDatos");
		TryPushToken(form, PushMsgToken);
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<string> (callback));
	}
	
	public static IEnumerator LogOut(ComunRed.CallbackGen<Config.DatosLocalizacion> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setLogout");
		form.AddField ("idioma", PlatformInfo.SystemLanguage);
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Config.DatosLocalizacion> (callback));
	}
	
	public static string TicketActual = null;
	
	public static IEnumerator GetNombre(string nombre, ComunRed.CallbackGen<bool> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "registro");
		form.AddField ("task", "getNombre");
	    	  form.AddField ("nombre", nombre);
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<bool> (callback));
	}
	
	public static IEnumerator SetUsuarioAnonimo(int cabeza, int piel, int pelo, int colorpelo, int barba, int edad, int posicion, string pais, int dorsal, string nombre, int equipamiento, int idequipo, ComunRed.CallbackGen<UtilidadesRedConfig.ConfigInicialSesgada> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setUsuarioAnonimo");
		
		form.AddField ("cabeza", cabeza);
		form.AddField ("piel", piel);
		form.AddField ("pelo", pelo);
		form.AddField ("colorpelo", colorpelo);
		form.AddField ("barba", barba);
		form.AddField ("edad", edad);
		form.AddField ("idposicion", posicion);
		form.AddField ("pais", pais);
		form.AddField ("dorsal", dorsal);
		form.AddField ("nombre", nombre);
		form.AddField ("conjuntoropa", equipamiento);
		form.AddField ("idequipo", idequipo);
		form.AddField ("idioma", PlatformInfo.SystemLanguage);
		
		// Unlike TryPushToken, this checks only for null and skips PushMsgManager.Available, so an
		// empty token is sent as an empty token field.
		if ( PushMsgManager.Token != null ) {
			form.AddField ("token", PushMsgManager.Token);
		} else {
			form.AddField ("disablepush", 1);
		}
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<UtilidadesRedConfig.ConfigInicialSesgada> (callback));
	}
	
	/// <summary>
	/// Same avatar fields as SetUsuarioAnonimo under task setUsuario, but with no idioma and no
	/// push token field.
	/// </summary>
	public static IEnumerator SetUsuario(int cabeza, int piel, int pelo, int colorpelo, int barba, int edad, int posicion, string pais, int dorsal, string nombre, int equipamiento, int idequipo, ComunRed.CallbackGen<UtilidadesRedConfig.ConfigInicialSesgada> callback) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setUsuario");
		
		form.AddField ("cabeza", cabeza);
		form.AddField ("piel", piel);
		form.AddField ("pelo", pelo);
		form.AddField ("colorpelo", colorpelo);
		form.AddField ("barba", barba);
		form.AddField ("edad", edad);
		form.AddField ("idposicion", posicion);
		form.AddField ("pais", pais);
		form.AddField ("dorsal", dorsal);
		form.AddField ("nombre", nombre);
		form.AddField ("idequipo", idequipo);
		form.AddField ("conjuntoropa", equipamiento);
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<UtilidadesRedConfig.ConfigInicialSesgada> (callback));
	}
	
	public static IEnumerator Ping() {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		form.AddField ("seccion", "registro");
		form.AddField ("task", "ping");
		// A null callback is passed, so nothing here reads the answer.
		return ComunRed.GetDatos(form, null);
	}
	
	public static IEnumerator GetOfertasIniciales(int idliga, ComunRed.CallbackGen<Liga.OfertaEquipo[]> callback ) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		form.AddField ("seccion", "registro");
		form.AddField ("task", "getOfertasIniciales");
		form.AddField ("idliga", idliga);
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<Liga.OfertaEquipo[]> (callback));
	}
	
	
	public static IEnumerator SetInactividadUsuario(double segundos, ComunRed.CallbackGen<string> callback ) {
		UnityEngine.WWWForm form = ComunRed.GenerarPeticionBase();
		form.AddField ("seccion", "registro");
		form.AddField ("task", "setInactividadUsuario");
		// InvariantCulture keeps the decimal mark a dot, so 12.5 seconds goes out as 12.5 even
		// where the locale writes 12,5.
		form.AddField ("tiempoinactivo", segundos.ToString(System.Globalization.CultureInfo.InvariantCulture));
		return ComunRed.GetDatos(form, ComunRed.GetJSONCallback<string> (callback));
	}
}
