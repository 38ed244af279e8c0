// Stand-in for the game's server: the rules shared by every area (account, resources with their
// regeneration, spending, fame and levels, rewards, missions' progress, messages, the client's cipher).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class Reglas
    {
        // Códigos de error que el cliente trata aparte (DatosJugador): 4 sin escudos, 5 sin dinero
        // (5 también "sin escudos" en la recarga de energía, 10 en la de tickets), 3 ya lo tienes.
        public const int SinEscudos = 4;
        public const int SinDinero = 5;
        public const int YaPoseido = 3;

        #region Cuenta
        public static bool EsDeLaCuenta(JObject estado, string deviceuid, string ticket)
        {
            if ((bool?)estado["cuentaParaTodos"] == true)
                return true;
            if (!string.IsNullOrEmpty(deviceuid) && Lista(estado, "dispositivos").Any(t => (string)t == deviceuid))
                return true;
            return !string.IsNullOrEmpty(ticket) && Lista(estado, "sesiones").Any(t => (string)t == ticket);
        }

        public static void RegistrarDispositivo(JObject estado, string deviceuid)
        {
            JArray l = Lista(estado, "dispositivos");
            if (!string.IsNullOrEmpty(deviceuid) && !l.Any(t => (string)t == deviceuid))
                l.Add(deviceuid);
        }

        public static string NuevaSesion(JObject estado)
        {
            string ticket = Guid.NewGuid().ToString("N");
            JArray l = Lista(estado, "sesiones");
            l.Add(ticket);
            while (l.Count > 20)
                l.RemoveAt(0);
            return ticket;
        }

        public static int IdUsuario(JObject estado)
        {
            int id;
            return int.TryParse((string)estado["cuenta"]?["idusuario"], out id) ? id : 0;
        }

        public static JArray Lista(JObject o, string campo)
        {
            JArray l = o[campo] as JArray;
            if (l == null)
            {
                l = new JArray();
                o[campo] = l;
            }
            return l;
        }

        public static JObject Objeto(JObject o, string campo)
        {
            JObject r = o[campo] as JObject;
            if (r == null)
            {
                r = new JObject();
                o[campo] = r;
            }
            return r;
        }

        public static int NuevoId(JObject estado)
        {
            int id = (int?)estado["siguienteId"] ?? 1000;
            estado["siguienteId"] = id + 1;
            return id;
        }

        public static int Config(JObject estado, string campo, int defecto = 0)
        {
            return (int?)estado["config"]?[campo] ?? defecto;
        }
        #endregion

        #region Recursos
        /// <summary>Regenera energía y tickets hasta ahora y devuelve los recursos en la forma de Jugador_Recursos.</summary>
        public static JObject Recursos(JObject estado, long ahora)
        {
            JObject r = Objeto(estado, "recursos");
            JObject relojes = Objeto(estado, "relojes");
            int intervaloEnergia = Math.Max(1, Config(estado, "intervaloenergia", 300));
            int intervaloTickets = Math.Max(1, Config(estado, "intervalotickets", 600));
            int sigEnergia = Regenerar(r, "energiaactual", "energia", relojes, "energia", intervaloEnergia, ahora);
            int sigTickets = Regenerar(r, "ticketsactual", "ticketsmaxima", relojes, "tickets", intervaloTickets, ahora);

            int fama = (int?)r["fama"] ?? 0;
            int nivel, famaNivel, famaSiguiente;
            Nivel(estado, fama, out nivel, out famaNivel, out famaSiguiente);
            JObject pendiente = Objeto(estado, "pendiente");

            return new JObject
            {
                ["creditos"] = (int?)r["creditos"] ?? 0,
                ["escudos"] = (int?)r["escudos"] ?? 0,
                ["energiaactual"] = (int?)r["energiaactual"] ?? 0,
                ["energia"] = (int?)r["energia"] ?? 0,
                ["segundosnextenergia"] = sigEnergia,
                ["ticketsactual"] = (int?)r["ticketsactual"] ?? 0,
                ["ticketsmaxima"] = (int?)r["ticketsmaxima"] ?? 0,
                ["segundosnextticket"] = sigTickets,
                ["fama"] = fama,
                ["famanivel"] = famaNivel,
                ["famasnivel"] = famaSiguiente,
                ["nivel"] = nivel,
                ["phabilidad"] = (int?)r["phabilidad"] ?? 0,
                ["tipoofertatienda"] = (int?)r["tipoofertatienda"] ?? 0,
                ["ofertaespecial"] = (long?)r["ofertaespecial"] ?? 0,
                ["levelup"] = (bool?)pendiente["levelup"] ?? false,
                ["coinsearned"] = (int?)pendiente["coinsearned"] ?? 0,
                ["newobjects"] = pendiente["newobjects"]
            };
        }

        static int Regenerar(JObject r, string actual, string maximo, JObject relojes, string reloj, int intervalo, long ahora)
        {
            int valor = (int?)r[actual] ?? 0;
            int max = (int?)r[maximo] ?? 0;
            long desde = (long?)relojes[reloj] ?? 0;
            if (desde <= 0 || desde > ahora)
                desde = ahora;

            if (valor >= max)
            {
                relojes[reloj] = ahora;
                return intervalo;
            }

            long n = (ahora - desde) / intervalo;
            if (n > 0)
            {
                valor = (int)Math.Min(max, valor + n);
                desde += n * intervalo;
                r[actual] = valor;
            }
            if (valor >= max)
            {
                relojes[reloj] = ahora;
                return intervalo;
            }
            relojes[reloj] = desde;
            return (int)(intervalo - (ahora - desde));
        }

        /// <summary>Nivel por fama: reglas.famaniveles son la fama mínima de cada nivel (nivel 1 = índice 0).</summary>
        public static void Nivel(JObject estado, int fama, out int nivel, out int famaNivel, out int famaSiguiente)
        {
            JArray umbrales = estado["reglas"]?["famaniveles"] as JArray ?? new JArray(0);
            nivel = 1;
            famaNivel = 0;
            famaSiguiente = 0;
            for (int i = 0; i < umbrales.Count; i++)
            {
                int u = (int)umbrales[i];
                if (fama >= u)
                {
                    nivel = i + 1;
                    famaNivel = u;
                    famaSiguiente = i + 1 < umbrales.Count ? (int)umbrales[i + 1] : u;
                }
            }
        }

        public static int Cantidad(JObject estado, string recurso)
        {
            return (int?)estado["recursos"]?[recurso] ?? 0;
        }

        /// <summary>Gasta escudos/creditos/energiaactual/ticketsactual; si no llega, ErrorJuego con el código y el mensaje dados.</summary>
        public static void Gastar(Peticion p, string recurso, int cantidad, int codigoError, string claveMensaje)
        {
            if (cantidad <= 0)
                return;
            Recursos(p.Estado, p.Ahora); // regenerar antes de gastar, para que el reloj arranque ahora
            JObject r = Objeto(p.Estado, "recursos");
            int tiene = (int?)r[recurso] ?? 0;
            if (tiene < cantidad)
            {
                JObject m = Mensaje(p.Estado, claveMensaje);
                // Sin tickets o sin energía el cliente abre la recarga (EErroresEspeciales.Mensaje_Tickets / Mensaje_Energia)
                throw new ErrorJuego(codigoError, (string)m["mensaje"], (string)m["titulo"])
                {
                    TipoEspecial = recurso == "ticketsactual" ? 3 : recurso == "energiaactual" ? (int?)1 : null
                };
            }
            r[recurso] = tiene - cantidad;
        }

        public static void Sumar(JObject estado, string recurso, int cantidad)
        {
            if (cantidad == 0)
                return;
            if (recurso == "fama")
            {
                SumarFama(estado, cantidad);
                return;
            }
            JObject r = Objeto(estado, "recursos");
            int v = ((int?)r[recurso] ?? 0) + cantidad;
            if (recurso == "energiaactual")
                v = Math.Min(v, (int?)r["energia"] ?? v);
            if (recurso == "ticketsactual")
                v = Math.Min(v, (int?)r["ticketsmaxima"] ?? v);
            r[recurso] = Math.Max(0, v);
        }

        /// <summary>Suma fama; al subir de nivel da escudos (reglas.escudosnivel) y puntos de habilidad (config.puntoshabilidadnivel).</summary>
        public static void SumarFama(JObject estado, int cantidad)
        {
            JObject r = Objeto(estado, "recursos");
            int antes = (int?)r["fama"] ?? 0;
            int nivelAntes, nivelDespues, a, b;
            Nivel(estado, antes, out nivelAntes, out a, out b);
            r["fama"] = antes + cantidad;
            Nivel(estado, antes + cantidad, out nivelDespues, out a, out b);
            if (nivelDespues > nivelAntes)
            {
                int subidas = nivelDespues - nivelAntes;
                int escudos = subidas * ((int?)estado["reglas"]?["escudosnivel"] ?? 0);
                r["escudos"] = ((int?)r["escudos"] ?? 0) + escudos;
                r["phabilidad"] = ((int?)r["phabilidad"] ?? 0) + subidas * Config(estado, "puntoshabilidadnivel", 0);
                r["energiaactual"] = (int?)r["energia"] ?? 0;
                JObject pendiente = Objeto(estado, "pendiente");
                pendiente["levelup"] = true;
                pendiente["coinsearned"] = ((int?)pendiente["coinsearned"] ?? 0) + escudos;
            }
        }

        public static void LimpiarSubidaNivel(JObject estado)
        {
            JObject pendiente = Objeto(estado, "pendiente");
            pendiente["levelup"] = false;
            pendiente["coinsearned"] = 0;
            pendiente["newobjects"] = null;
        }

        /// <summary>Da una recompensa con la forma de RecompensaMision (creditos, escudos, fama, tickets, energia, phabilidad, objetos, materiales).</summary>
        public static void DarRecompensa(Peticion p, JObject rec)
        {
            if (rec == null)
                return;
            Recursos(p.Estado, p.Ahora);
            Sumar(p.Estado, "creditos", (int?)rec["creditos"] ?? 0);
            Sumar(p.Estado, "escudos", (int?)rec["escudos"] ?? 0);
            Sumar(p.Estado, "ticketsactual", (int?)rec["tickets"] ?? 0);
            Sumar(p.Estado, "energiaactual", (int?)rec["energia"] ?? 0);
            Sumar(p.Estado, "phabilidad", (int?)rec["phabilidad"] ?? 0);
            Sumar(p.Estado, "fama", (int?)rec["fama"] ?? 0);
            if (rec["objetos"] is JArray objetos)
                foreach (JObject o in objetos.OfType<JObject>())
                    AreaEquipacion.AnadirObjeto(p, o);
            if (rec["materiales"] is JArray materiales)
                foreach (JObject m in materiales.OfType<JObject>())
                    AreaEquipacion.AnadirMaterial(p, m);
        }
        #endregion

        #region Misiones
        /// <summary>Avanza las misiones activas cuyo objetivo es el dado; las que llegan a su cantidad quedan acabadas.
        /// Devuelve las que han avanzado como las lee el cliente (misionesactualizadas).</summary>
        public static JArray AvanzarMisiones(JObject estado, string objetivo, int cantidad = 1)
        {
            JArray avanzadas = new JArray();
            foreach (JObject m in Lista(estado, "misiones").OfType<JObject>())
            {
                if ((string)m["objetivo"] != objetivo || (string)m["estado"] != "activa")
                    continue;
                int progreso = ((int?)m["progreso"] ?? 0) + cantidad;
                m["progreso"] = progreso;
                if (progreso >= ((int?)m["cantidad"] ?? 1))
                    m["estado"] = "acabada";
                avanzadas.Add(AreaMisiones.ParaCliente(m));
            }
            return avanzadas;
        }

        public static bool HayMisionesAcabadas(JObject estado)
        {
            return Lista(estado, "misiones").OfType<JObject>().Any(m => (string)m["estado"] == "acabada");
        }
        #endregion

        #region Textos y cifrado
        /// <summary>Mensaje localizado (ErrorRedBase: titulo, mensaje) de localizacion.mensajes; si falta, la clave.</summary>
        public static JObject Mensaje(JObject estado, string clave)
        {
            JObject m = estado["localizacion"]?["mensajes"]?[clave] as JObject;
            if (m != null)
                return m;
            return new JObject { ["codigo"] = 0, ["titulo"] = clave, ["mensaje"] = clave };
        }

        public static string ClaveGlobal(JObject estado)
        {
            return (string)estado["claveglobal"] ?? "GLOBAL_KEY_PLACEHOLDER";
        }

        /// <summary>El cifrado del cliente (PRINOTRA.CryptoManager): suma byte a byte con la clave, en base64.</summary>
        public static string Cifrar(string datos, string clave)
        {
            byte[] entrada = Encoding.ASCII.GetBytes(datos ?? string.Empty);
            return Convert.ToBase64String(Mezclar(entrada, Encoding.ASCII.GetBytes(clave), true));
        }

        public static string Descifrar(string datos, string clave)
        {
            if (string.IsNullOrEmpty(datos))
                return string.Empty;
            try
            {
                return Encoding.ASCII.GetString(Mezclar(Convert.FromBase64String(datos), Encoding.ASCII.GetBytes(clave), false));
            }
            catch (FormatException)
            {
                return datos;
            }
        }

        static byte[] Mezclar(byte[] entrada, byte[] clave, bool cifrar)
        {
            byte[] salida = new byte[entrada.Length];
            for (int i = 0; i < entrada.Length; i++)
            {
                int k = i % clave.Length - 1;
                if (k < 0)
                    k = clave.Length + k;
                salida[i] = cifrar ? (byte)(entrada[i] + clave[k]) : (byte)(entrada[i] - clave[k]);
            }
            return salida;
        }

        public static string Md5(string texto)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(texto ?? string.Empty))).Replace("-", string.Empty).ToLowerInvariant();
        }

        /// <summary>True si la versión a (p.ej. "1.21.3") es menor que b. Sin b, nunca.</summary>
        public static bool VersionMenor(string a, string b)
        {
            if (string.IsNullOrEmpty(b) || string.IsNullOrEmpty(a))
                return false;
            int[] va = Numeros(a), vb = Numeros(b);
            for (int i = 0; i < Math.Max(va.Length, vb.Length); i++)
            {
                int x = i < va.Length ? va[i] : 0, y = i < vb.Length ? vb[i] : 0;
                if (x != y)
                    return x < y;
            }
            return false;
        }

        static int[] Numeros(string v)
        {
            List<int> l = new List<int>();
            foreach (string parte in v.Split('.'))
            {
                string dig = new string(parte.TakeWhile(char.IsDigit).ToArray());
                if (dig.Length == 0)
                    break;
                l.Add(int.Parse(dig));
            }
            return l.ToArray();
        }
        #endregion
    }
}
