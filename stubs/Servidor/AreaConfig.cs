// Stand-in for the game's server: configuration area (configuracion/getContenido, idiomas/setIdioma):
// the config, texts, account and first data the client reads at start (UtilidadesRedConfig).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaConfig
    {
        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("configuracion/getContenido", GetContenido, false);
            s.Registrar("idiomas/setIdioma", SetIdioma, false);
        }

        /// <summary>ConfigInicialCompleta {status: ConfigStatus, datosiniciales, ticket}. Cuenta y datos solo si el dispositivo es de la cuenta.</summary>
        static JToken GetContenido(Peticion p)
        {
            if (p.Texto("token") != null)
                p.Estado["tokenpush"] = p.Texto("token");
            string ticket = p.DeLaCuenta ? Reglas.NuevaSesion(p.Estado) : null;
            return new JObject
            {
                ["status"] = Status(p, p.DeLaCuenta, true),
                ["datosiniciales"] = p.DeLaCuenta ? DatosIniciales(p, true) : null,
                ["ticket"] = ticket
            };
        }

        /// <summary>Config.ConfigStatus {config, localizacion, cuenta, apis (cifradas como las descifra Config.ActualizarDatosAPI)}.</summary>
        public static JObject Status(Peticion p, bool conCuenta, bool conConfig)
        {
            return new JObject
            {
                ["config"] = conConfig ? ConfigCliente(p) : null,
                ["localizacion"] = p.Estado["localizacion"]?.DeepClone(),
                ["cuenta"] = conCuenta ? Cuenta(p) : null,
                ["apis"] = Reglas.Cifrar((p.Estado["apis"] ?? new JObject()).ToString(Formatting.None), Reglas.ClaveGlobal(p.Estado))
            };
        }

        /// <summary>Config.ConfigData con las URLs de este servidor (la ruta del CDN va en claro: el setter de ConfigActual no la descifra).</summary>
        public static JObject ConfigCliente(Peticion p)
        {
            JObject c = (JObject)(p.Estado["config"]?.DeepClone() ?? new JObject());
            c["URL_RAIZ"] = p.Servidor.UrlJuego;
            c["config_cdn_ruta"] = p.Servidor.UrlBase + "cdn/";
            c["version_obsoleta"] = Reglas.VersionMenor(p.Texto("version"), (string)p.Estado["master"]?["versionminima"]);
            return c;
        }

        /// <summary>Config.DatosCuenta del jugador.</summary>
        public static JObject Cuenta(Peticion p)
        {
            JObject c = (JObject)p.Estado["cuenta"].DeepClone();
            c["escudos"] = Reglas.Cantidad(p.Estado, "escudos");
            return c;
        }

        /// <summary>DatosJugador.DatosIniciales: equipo, físico, propiedades, habilidades, noticias, inicialeshome, dailybonus, inventario.</summary>
        /// El premio diario, si toca, se da aquí (el cliente lo enseña de DatosIniciales sin pedirlo) cuando reclamarBonus.
        public static JObject DatosIniciales(Peticion p, bool reclamarBonus)
        {
            return new JObject
            {
                ["equipo"] = AreaEquipacion.Equipo(p),
                ["fisico"] = p.Estado["fisico"]?.DeepClone(),
                ["propiedades"] = AreaVarios.Propiedades(p),
                ["habilidades"] = AreaJugador.Habilidades(p),
                ["news"] = p.Estado["noticias"]?.DeepClone(),
                ["inicialeshome"] = new JObject
                {
                    ["regalos"] = Reglas.Lista(p.Estado, "regalos").DeepClone(),
                    ["mensajes"] = AreaMensajes.Mensajes(p),
                    ["mensajesrecargas"] = AreaMensajes.Recargas(p),
                    ["misiones"] = AreaMisiones.Actuales(p)
                },
                ["dailybonus"] = AreaJugador.DailyBonus(p, reclamarBonus),
                ["inventario"] = AreaEquipacion.Inventario(p)
            };
        }

        /// <summary>UtilidadesRedConfig.DatosCambioIdioma {localizacion, iniciales}: el idioma pedido si hay textos para él.</summary>
        static JToken SetIdioma(Peticion p)
        {
            string lang = p.Texto("lang", string.Empty);
            JObject loc = Reglas.Objeto(p.Estado, "localizacion");
            // Los textos y mensajes del idioma que se deja se guardan con los demás, para poder volver a él
            string actual = (string)loc["idioma"];
            foreach (var (tabla, campo) in new[] { ("idiomas", "diccionario"), ("mensajesidiomas", "mensajes") })
            {
                JObject idiomas = p.Estado[tabla] as JObject;
                if (idiomas != null && !string.IsNullOrEmpty(actual) && idiomas[actual] == null && loc[campo] is JObject dActual)
                    idiomas[actual] = dActual.DeepClone();
                if (idiomas != null && idiomas[lang] is JObject dicc)
                {
                    loc["idioma"] = lang;
                    loc[campo] = dicc.DeepClone();
                }
            }
            return new JObject
            {
                ["localizacion"] = p.Estado["localizacion"]?.DeepClone(),
                ["iniciales"] = p.DeLaCuenta ? DatosIniciales(p, false) : null
            };
        }
    }
}
