// Stand-in for the game's server: missions (misionesgame/*): the calls of UtilidadesRedMisiones.
// Each mission in the state has an objective ("objetivo", "cantidad") that the other areas advance.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaMisiones
    {
        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("misionesgame/getMisionesActuales", p => new JObject { ["listado"] = Actuales(p) });
            s.Registrar("misionesgame/getEstadoMision", EstadoMision);
        }

        /// <summary>Mision como la lee el cliente (sin los campos del servidor); el texto de las de varias veces lleva el progreso.</summary>
        public static JObject ParaCliente(JObject m)
        {
            int cantidad = (int?)m["cantidad"] ?? 1;
            return new JObject
            {
                ["id"] = m["id"],
                ["nueva"] = m["nueva"] ?? false,
                ["novolverhome"] = m["novolverhome"] ?? false,
                ["titulo"] = m["titulo"],
                ["texto"] = cantidad > 1 ? m["texto"] + " (" + Math.Min((int?)m["progreso"] ?? 0, cantidad) + "/" + cantidad + ")" : m["texto"],
                ["recompensa"] = m["recompensa"]?.DeepClone(),
                ["seccion"] = m["seccion"],
                ["subseccion"] = m["subseccion"]
            };
        }

        /// <summary>Las misiones sin entregar (activas y acabadas).</summary>
        public static JArray Actuales(Peticion p)
        {
            return new JArray(Reglas.Lista(p.Estado, "misiones").OfType<JObject>()
                .Where(m => (string)m["estado"] != "entregada").Select(ParaCliente));
        }

        /// <summary>DatosJugador.ResultadosMisiones: entrega las misiones acabadas (da su recompensa) y las devuelve.</summary>
        static JToken EstadoMision(Peticion p)
        {
            JArray listado = new JArray();
            bool materiales = false;
            foreach (JObject m in Reglas.Lista(p.Estado, "misiones").OfType<JObject>().Where(m => (string)m["estado"] == "acabada").ToList())
            {
                m["estado"] = "entregada";
                JObject rec = m["recompensa"] as JObject;
                Reglas.DarRecompensa(p, rec);
                materiales |= rec?["materiales"] is JArray a && a.Count > 0;
                listado.Add(ParaCliente(m));
            }
            return new JObject
            {
                ["listado"] = listado,
                ["inventario"] = materiales ? AreaEquipacion.Inventario(p) : null,
                ["puntoshabilidad"] = listado.Count > 0 ? (int?)Reglas.Cantidad(p.Estado, "phabilidad") : null
            };
        }
    }
}
