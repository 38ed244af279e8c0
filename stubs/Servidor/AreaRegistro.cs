// Stand-in for the game's server: sign-up and sign-in area (registro/*, ligas/seleccionarOferta),
// the calls of UtilidadesRedRegistro, answered from and written to the one account in the state.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaRegistro
    {
        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("registro/getOfertasIniciales", GetOfertasIniciales, false);
            s.Registrar("registro/getNombre", GetNombre, false);
            s.Registrar("registro/setUsuario", SetUsuario, false);
            s.Registrar("registro/setUsuarioAnonimo", SetUsuario, false);
            s.Registrar("registro/setLogin", SetLogin, false);
            s.Registrar("registro/setFacebook", p => LoginExterno(p, "facebook", "user_fb"), false);
            s.Registrar("registro/setGplus", p => LoginExterno(p, "gplus", "user_gp"), false);
            s.Registrar("registro/setLogout", SetLogout, false);
            s.Registrar("registro/ping", p => null, false);
            s.Registrar("registro/setDatos", p => null);
            s.Registrar("registro/setInactividadUsuario", SetInactividad);
            s.Registrar("registro/setEnlazarPRINOTRA", EnlazarPrinotra);
            s.Registrar("registro/setEnlazarFacebook", EnlazarFacebook);
            s.Registrar("registro/setEnlazarEmail", p => Enlazar(p, "email", Reglas.Descifrar(p.Texto("email"), Reglas.ClaveGlobal(p.Estado))));
            s.Registrar("ligas/seleccionarOferta", SeleccionarOferta);
        }

        /// <summary>Liga.OfertaEquipo[] de la liga pedida.</summary>
        static JToken GetOfertasIniciales(Peticion p)
        {
            int idliga = p.Entero("idliga");
            return new JArray(Reglas.Lista(p.Estado, "ofertasiniciales").OfType<JObject>()
                .Where(o => (int?)o["idliga"] == idliga).Select(o => o.DeepClone()));
        }

        static JToken GetNombre(Peticion p)
        {
            string nombre = (p.Texto("nombre") ?? string.Empty).Trim();
            if (nombre.Length < 3)
                return false;
            return !Reglas.Lista(p.Estado, "nombresocupados").Any(n => string.Equals((string)n, nombre, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Crea el jugador con el aspecto, posición, equipo y conjunto elegidos; el dispositivo queda registrado.
        /// Devuelve ConfigInicialSesgada {cuenta, config (null: el cliente la descifraría), datosiniciales}.</summary>
        static JToken SetUsuario(Peticion p)
        {
            string nombre = (p.Texto("nombre") ?? string.Empty).Trim();
            if (nombre.Length == 0)
            {
                JObject m = Reglas.Mensaje(p.Estado, "registro_nombre_vacio");
                throw new ErrorJuego(1, (string)m["mensaje"], (string)m["titulo"]);
            }

            JObject fisico = Reglas.Objeto(p.Estado, "fisico");
            foreach (string campo in new[] { "cabeza", "piel", "pelo", "colorpelo", "barba", "edad", "dorsal" })
                fisico[campo] = p.Entero(campo, (int?)fisico[campo] ?? 0);
            fisico["pais"] = p.Texto("pais", (string)fisico["pais"]);

            JObject cuenta = Reglas.Objeto(p.Estado, "cuenta");
            cuenta["nombreusuario"] = nombre;
            cuenta["idposicion"] = p.Entero("idposicion", (int?)cuenta["idposicion"] ?? 0);
            cuenta["alta"] = false;
            if (p.Tarea == "setUsuarioAnonimo")
                cuenta["credenciales"] = new JArray();

            // Jugador nuevo: empieza con los recursos y habilidades de config.datosiniciales (lo que enseña el contrato).
            if (p.Estado["config"]?["datosiniciales"] is JObject ini)
            {
                JObject rec = Reglas.Objeto(p.Estado, "recursos");
                rec["creditos"] = (int?)ini["dinero"] ?? 0;
                rec["escudos"] = (int?)ini["escudos"] ?? 0;
                rec["ticketsactual"] = (int?)ini["tickets"] ?? (int?)rec["ticketsactual"] ?? 0;
                rec["fama"] = 0;
                rec["phabilidad"] = 0;
                JObject hab = Reglas.Objeto(p.Estado, "habilidades");
                foreach (string h in new[] { "ataque", "defensa", "velocidad", "tecnica", "energia" })
                    hab[h] = (int?)ini[h] ?? 0;
            }

            // Equipo elegido entre las ofertas iniciales: su equipo (con su liga y división) pasa a ser el actual y da su dinero y escudos.
            int idequipo = p.Entero("idequipo");
            JObject oferta = Reglas.Lista(p.Estado, "ofertasiniciales").OfType<JObject>()
                .FirstOrDefault(o => (int?)o["datosequipo"]?["idequipo"] == idequipo);
            if (oferta != null)
            {
                AreaLigas.Fichar(p, oferta);
                Reglas.Sumar(p.Estado, "creditos", (int?)oferta["creditos"] ?? 0);
                Reglas.Sumar(p.Estado, "escudos", (int?)oferta["escudos"] ?? 0);
            }

            // Conjunto de ropa inicial (config.setsiniciales[id].objetos): se añade y se equipa.
            int conjunto = p.Entero("conjuntoropa");
            JObject set = (p.Estado["config"]?["setsiniciales"] as JArray)?.OfType<JObject>().FirstOrDefault(s => (int?)s["id"] == conjunto);
            if (set?["objetos"] is JObject objetos)
                foreach (JProperty prop in objetos.Properties())
                    if (prop.Value is JObject item)
                        AreaEquipacion.Equipar(p, AreaEquipacion.AnadirObjeto(p, item));

            Reglas.RegistrarDispositivo(p.Estado, p.DeviceUid);
            return new JObject
            {
                ["cuenta"] = AreaConfig.Cuenta(p),
                ["config"] = null,
                ["datosiniciales"] = AreaConfig.DatosIniciales(p, false)
            };
        }

        /// <summary>Usuario y contraseña (md5) contra estado.acceso; bien: ConfigInicialCompleta y el dispositivo pasa a ser de la cuenta.</summary>
        static JToken SetLogin(Peticion p)
        {
            JObject acceso = p.Estado["acceso"] as JObject;
            string usuario = p.Texto("usuario", string.Empty);
            string md5 = p.Texto("contrasena", string.Empty);
            if (acceso == null || !string.Equals((string)acceso["usuario"], usuario, System.StringComparison.OrdinalIgnoreCase)
                || Reglas.Md5((string)acceso["contrasena"]) != md5)
            {
                JObject m = Reglas.Mensaje(p.Estado, "login_incorrecto");
                throw new ErrorJuego(2, (string)m["mensaje"], (string)m["titulo"]);
            }
            return Entrar(p);
        }

        /// <summary>Entrada con Facebook/Google+: el usuario (cifrado) tiene que ser la credencial de esa plataforma.</summary>
        static JToken LoginExterno(Peticion p, string plataforma, string campo)
        {
            string id = Reglas.Descifrar(p.Texto(campo), Reglas.ClaveGlobal(p.Estado));
            JObject cred = Reglas.Lista(Reglas.Objeto(p.Estado, "cuenta"), "credenciales").OfType<JObject>()
                .FirstOrDefault(c => (string)c["plataforma"] == plataforma);
            if (string.IsNullOrEmpty(id) || cred == null || (string)cred["id"] != id)
            {
                JObject m = Reglas.Mensaje(p.Estado, "login_incorrecto");
                throw new ErrorJuego(2, (string)m["mensaje"], (string)m["titulo"]);
            }
            return Entrar(p);
        }

        static JToken Entrar(Peticion p)
        {
            Reglas.RegistrarDispositivo(p.Estado, p.DeviceUid);
            return new JObject
            {
                ["status"] = AreaConfig.Status(p, true, false),
                ["datosiniciales"] = AreaConfig.DatosIniciales(p, false),
                ["ticket"] = Reglas.NuevaSesion(p.Estado)
            };
        }

        /// <summary>El dispositivo deja de ser de la cuenta; devuelve Config.DatosLocalizacion.</summary>
        static JToken SetLogout(Peticion p)
        {
            JArray disp = Reglas.Lista(p.Estado, "dispositivos");
            foreach (JToken t in disp.Where(t => (string)t == p.DeviceUid).ToList())
                t.Remove();
            string ticket = p.Texto("ticket");
            foreach (JToken t in Reglas.Lista(p.Estado, "sesiones").Where(t => (string)t == ticket).ToList())
                t.Remove();
            return p.Estado["localizacion"]?.DeepClone();
        }

        static JToken SetInactividad(Peticion p)
        {
            double segundos;
            double.TryParse(p.Texto("tiempoinactivo", "0"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out segundos);
            p.Estado["ultimainactividad"] = segundos;
            return null;
        }

        static JToken EnlazarPrinotra(Peticion p)
        {
            string usuario = p.Texto("usuario", string.Empty);
            JObject acceso = p.Estado["acceso"] as JObject;
            if (acceso == null || !string.Equals((string)acceso["usuario"], usuario, System.StringComparison.OrdinalIgnoreCase)
                || Reglas.Md5((string)acceso["contrasena"]) != p.Texto("contrasena"))
            {
                JObject m = Reglas.Mensaje(p.Estado, "login_incorrecto");
                throw new ErrorJuego(2, (string)m["mensaje"], (string)m["titulo"]);
            }
            return Enlazar(p, "ftbaccount", usuario);
        }

        static JToken EnlazarFacebook(Peticion p)
        {
            JObject cred = (JObject)Enlazar(p, "facebook", Reglas.Descifrar(p.Texto("user_fb"), Reglas.ClaveGlobal(p.Estado)));
            if (p.Texto("idamigos") == null)
                return cred;
            // Desde la carrera: CredencialesFacebookDesdeCarrera {credenciales, amigos}
            return new JObject { ["credenciales"] = cred, ["amigos"] = new JArray() };
        }

        /// <summary>Añade o actualiza la credencial de la plataforma y la devuelve (Config.DatosCuenta.Credencial); la primera vez da su premio.</summary>
        static JToken Enlazar(Peticion p, string plataforma, string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new ErrorJuego(1, "Credencial vacía");
            JArray creds = Reglas.Lista(Reglas.Objeto(p.Estado, "cuenta"), "credenciales");
            JObject cred = creds.OfType<JObject>().FirstOrDefault(c => (string)c["plataforma"] == plataforma);
            if (cred == null)
            {
                cred = new JObject { ["plataforma"] = plataforma };
                creds.Add(cred);
                JObject premio = (p.Estado["config"]?["premioscredenciales"] as JArray)?.OfType<JObject>()
                    .FirstOrDefault(x => (string)x["plataforma"] == plataforma);
                if (premio != null)
                    Reglas.Sumar(p.Estado, "escudos", (int?)premio["escudos"] ?? 0);
            }
            cred["id"] = id;
            cred["validado"] = true;
            cred["recompensapendiente"] = false;
            p.Aviso("enlazar_" + plataforma);
            return cred.DeepClone();
        }

        /// <summary>Acepta (o rechaza) la oferta de un equipo (de las pendientes de la liga o de las iniciales): el aceptado pasa
        /// a ser el equipo actual y da su dinero y escudos, menos los escudos que cueste. Las ofertas pendientes se acaban. Devuelve la liga.</summary>
        static JToken SeleccionarOferta(Peticion p)
        {
            JObject liga = Reglas.Objeto(p.Estado, "liga");
            if (p.Entero("aceptado") == 1)
            {
                int idequipo = p.Entero("idequiponuevo");
                JObject oferta = Reglas.Lista(liga, "ofertaspendientes").Concat(Reglas.Lista(p.Estado, "ofertasiniciales")).OfType<JObject>()
                    .FirstOrDefault(o => (int?)o["datosequipo"]?["idequipo"] == idequipo);
                if (oferta == null)
                    throw new ErrorJuego(1, "Oferta desconocida");
                Reglas.Gastar(p, "escudos", (int?)oferta["costeescudos"] ?? 0, Reglas.SinEscudos, "sin_escudos");
                AreaLigas.Fichar(p, oferta);
                Reglas.Sumar(p.Estado, "creditos", (int?)oferta["creditos"] ?? 0);
                Reglas.Sumar(p.Estado, "escudos", (int?)oferta["escudos"] ?? 0);
            }
            liga.Remove("ofertaspendientes");
            return AreaLigas.Liga(p);
        }
    }
}
