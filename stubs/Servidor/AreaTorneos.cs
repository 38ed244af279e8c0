// Stand-in for the game's server: tournaments (torneos/*: UtilidadesRedTorneos). A tournament is open
// between its dates; every challenge (reto) won while it is open counts; with enough wins its prize
// (a RecompensaMision) can be collected once.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaTorneos
    {
        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("torneos/getListado", GetListado);
            s.Registrar("torneos/setTorneoFinalizado", SetTorneoFinalizado);
        }

        static JArray Torneos(Peticion p)
        {
            return Reglas.Lista(p.Estado, "torneos");
        }

        static bool Abierto(Peticion p, JObject t)
        {
            long fin = (long?)t["fin"] ?? 0;
            return fin == 0 || fin > p.Ahora;
        }

        /// <summary>Torneos.Torneo[]: los no recogidos, con las victorias llevadas y los segundos que quedan.</summary>
        static JToken GetListado(Peticion p)
        {
            return new JArray(Torneos(p).OfType<JObject>().Where(t => (bool?)t["recogido"] != true).Select(t =>
            {
                JObject c = (JObject)t.DeepClone();
                long fin = (long?)t["fin"] ?? 0;
                c["segundosrestantes"] = fin == 0 ? -1 : System.Math.Max(0, fin - p.Ahora);
                c["finalizado"] = ((int?)t["victorias"] ?? 0) >= ((int?)t["victoriasnecesarias"] ?? 1);
                return c;
            }));
        }

        /// <summary>Un reto ganado suma una victoria a cada torneo abierto sin acabar.</summary>
        public static void SumarVictoria(Peticion p)
        {
            foreach (JObject t in Torneos(p).OfType<JObject>().Where(t => Abierto(p, t) && (bool?)t["recogido"] != true))
                if (((int?)t["victorias"] ?? 0) < ((int?)t["victoriasnecesarias"] ?? 1))
                    t["victorias"] = ((int?)t["victorias"] ?? 0) + 1;
        }

        /// <summary>Recoge el premio de un torneo acabado (código 2 si aún no lo está); ContenidoSobre {recompensa}.</summary>
        static JToken SetTorneoFinalizado(Peticion p)
        {
            int id = p.Entero("idtorneo", -1);
            JObject t = Torneos(p).OfType<JObject>().FirstOrDefault(x => (int?)x["idtorneo"] == id);
            if (t == null || (bool?)t["recogido"] == true)
                throw new ErrorJuego(1, "Torneo desconocido");
            if (((int?)t["victorias"] ?? 0) < ((int?)t["victoriasnecesarias"] ?? 1))
                throw new ErrorJuego(2, "El torneo aún no ha terminado");
            t["recogido"] = true;
            JObject rec = t["recompensa"] as JObject ?? new JObject();
            Reglas.DarRecompensa(p, rec);
            return new JObject { ["recompensa"] = rec.DeepClone() };
        }
    }
}
