// Stand-in for the game's server: the player's own data (home/*, skills/*, personalizacion/*,
// energy and tickets refills): the calls of UtilidadesRedJugador and GUIDailyBonus.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaJugador
    {
        static readonly string[] CamposHabilidad = { "ataque", "defensa", "velocidad", "tecnica", "energia" };

        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("home/getRecursos", p => Reglas.Recursos(p.Estado, p.Ahora));
            s.Registrar("home/getFisico", p => p.Estado["fisico"]?.DeepClone());
            s.Registrar("home/getDailyBonus", p => DailyBonus(p, true));
            s.Registrar("home/setCapturaPersonaje", SetCaptura);
            s.Registrar("skills/getUsuario", Habilidades);
            s.Registrar("skills/setPuntos", SetPuntos);
            s.Registrar("personalizacion/setCambiarNombre", CambiarNombre);
            s.Registrar("personalizacion/setCambiarAspecto", CambiarAspecto);
            s.Registrar("personalizacion/setRedistribuirPuntosHabilidad", Redistribuir);
            s.Registrar("tienda/setRecargaEnergia", RecargaEnergia);
            s.Registrar("tienda/setRecargaTickets", RecargaTickets);
        }

        /// <summary>Jugador_Habilidades: los puntos repartidos y los que quedan por repartir (phabilidad).</summary>
        public static JToken Habilidades(Peticion p)
        {
            JObject h = (JObject)Reglas.Objeto(p.Estado, "habilidades").DeepClone();
            h["phabilidad"] = Reglas.Cantidad(p.Estado, "phabilidad");
            return h;
        }

        /// <summary>Reparte puntos (JSON de Jugador_Habilidades con el incremento) de los que quedan.</summary>
        static JToken SetPuntos(Peticion p)
        {
            JObject inc;
            try { inc = JObject.Parse(p.Texto("puntos", "{}")); }
            catch (Exception) { throw new ErrorJuego(1, "Puntos mal formados"); }

            int total = 0;
            foreach (string c in CamposHabilidad)
            {
                int v = (int?)inc[c] ?? 0;
                if (v < 0)
                    throw new ErrorJuego(1, "Puntos negativos");
                total += v;
            }
            if (total > Reglas.Cantidad(p.Estado, "phabilidad"))
            {
                JObject m = Reglas.Mensaje(p.Estado, "sin_puntos_habilidad");
                throw new ErrorJuego(1, (string)m["mensaje"], (string)m["titulo"]);
            }
            JObject h = Reglas.Objeto(p.Estado, "habilidades");
            foreach (string c in CamposHabilidad)
                h[c] = ((int?)h[c] ?? 0) + ((int?)inc[c] ?? 0);
            Reglas.Sumar(p.Estado, "phabilidad", -total);
            Reglas.AvanzarMisiones(p.Estado, "repartirpuntos", total);
            return null;
        }

        static JToken Redistribuir(Peticion p)
        {
            JObject h = Reglas.Objeto(p.Estado, "habilidades");
            int antes = CamposHabilidad.Sum(c => (int?)h[c] ?? 0) + Reglas.Cantidad(p.Estado, "phabilidad");
            int despues = CamposHabilidad.Sum(c => p.Entero(c, -1)) + p.Entero("phabilidad", -1);
            if (CamposHabilidad.Any(c => p.Entero(c, -1) < 0) || p.Entero("phabilidad", -1) < 0 || antes != despues)
                throw new ErrorJuego(1, "El reparto no suma los puntos que tienes");
            Reglas.Gastar(p, "escudos", Reglas.Config(p.Estado, "costeredistpuntos"), Reglas.SinEscudos, "sin_escudos");
            foreach (string c in CamposHabilidad)
                h[c] = p.Entero(c);
            Reglas.Objeto(p.Estado, "recursos")["phabilidad"] = p.Entero("phabilidad");
            return Habilidades(p);
        }

        static JToken CambiarNombre(Peticion p)
        {
            string nombre = (p.Texto("nuevonombre") ?? string.Empty).Trim();
            if (nombre.Length == 0)
            {
                JObject m = Reglas.Mensaje(p.Estado, "registro_nombre_vacio");
                throw new ErrorJuego(1, (string)m["mensaje"], (string)m["titulo"]);
            }
            Reglas.Gastar(p, "escudos", Reglas.Config(p.Estado, "costecambionombre"), Reglas.SinEscudos, "sin_escudos");
            Reglas.Objeto(p.Estado, "cuenta")["nombreusuario"] = nombre;
            return null;
        }

        static JToken CambiarAspecto(Peticion p)
        {
            Reglas.Gastar(p, "escudos", Reglas.Config(p.Estado, "costecambioaspecto"), Reglas.SinEscudos, "sin_escudos");
            JObject f = Reglas.Objeto(p.Estado, "fisico");
            foreach (string c in new[] { "cabeza", "pelo", "barba", "piel", "colorpelo" })
                f[c] = p.Entero(c, (int?)f[c] ?? 0);
            return null;
        }

        static JToken SetCaptura(Peticion p)
        {
            byte[] png;
            p.Ficheros.TryGetValue("contenido", out png);
            p.Estado["captura"] = new JObject { ["bytes"] = png != null ? png.Length : 0, ["fecha"] = p.Ahora };
            return null;
        }

        /// <summary>Recarga la energía al máximo por escudos (sin escudos: código 5, como lo trata DatosJugador).</summary>
        static JToken RecargaEnergia(Peticion p)
        {
            Reglas.Gastar(p, "escudos", Reglas.Config(p.Estado, "costerecargaenergia"), 5, "sin_escudos");
            JObject r = Reglas.Objeto(p.Estado, "recursos");
            r["energiaactual"] = (int?)r["energia"] ?? 0;
            Reglas.AvanzarMisiones(p.Estado, "recargarenergia");
            p.Aviso("recarga_energia_ok");
            return null;
        }

        /// <summary>Recarga los tickets al máximo por escudos (sin escudos: código 10).</summary>
        static JToken RecargaTickets(Peticion p)
        {
            Reglas.Gastar(p, "escudos", Reglas.Config(p.Estado, "costerecargatickets"), 10, "sin_escudos");
            JObject r = Reglas.Objeto(p.Estado, "recursos");
            r["ticketsactual"] = (int?)r["ticketsmaxima"] ?? 0;
            p.Aviso("recarga_tickets_ok");
            return null;
        }

        /// <summary>GUIDailyBonus.DatosDailyBonus. Si ya toca y reclamar, da el premio del día (un día de cada
        /// reglas.intervalodailybonus segundos; pasado el doble se vuelve al primero) y lo marca obtenidohoy.</summary>
        public static JObject DailyBonus(Peticion p, bool reclamar)
        {
            JObject db = Reglas.Objeto(p.Estado, "dailybonus");
            long intervalo = (long?)p.Estado["reglas"]?["intervalodailybonus"] ?? 86400;
            long ultimo = (long?)db["ultimo"] ?? 0;
            long pasado = p.Ahora - ultimo;
            JArray premios = Reglas.Lista(db, "premios");

            if (pasado < intervalo || premios.Count == 0)
                return new JObject { ["premios"] = null, ["recursos"] = null, ["siguientebonus"] = (int)Math.Max(0, intervalo - pasado) };
            if (!reclamar)
                return new JObject { ["premios"] = null, ["recursos"] = null, ["siguientebonus"] = 0 };

            int dia = (int?)db["dia"] ?? 0;
            dia = (ultimo == 0 || pasado >= 2 * intervalo || dia >= premios.Count) ? 1 : dia + 1;
            db["dia"] = dia;
            db["ultimo"] = p.Ahora;

            JObject hoy = (JObject)premios[dia - 1];
            Reglas.DarRecompensa(p, hoy);
            Reglas.AvanzarMisiones(p.Estado, "dailybonus");

            // Los días ya hechos (hasta hoy) y, al final, el premio del último día del ciclo, como los pinta el calendario
            JArray lista = new JArray();
            for (int i = 0; i < premios.Count; i++)
            {
                if (i >= dia && i != premios.Count - 1)
                    continue;
                JObject pr = (JObject)premios[i].DeepClone();
                pr["obtenidohoy"] = i == dia - 1;
                lista.Add(pr);
            }
            return new JObject
            {
                ["premios"] = lista,
                ["recursos"] = Reglas.Recursos(p.Estado, p.Ahora),
                ["siguientebonus"] = (int)intervalo
            };
        }
    }
}
