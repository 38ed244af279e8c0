// Stand-in for the game's server: visiting a fan's house and leaving him a gift (fans/getVisita,
// fans/setEnviarRegalo: UtilidadesRedFans). A gift is one unit of a material of the giver's
// inventory, which leaves it; config.regalosdiariosfans gifts a day, one per fan and day.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaVisitas
    {
        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("fans/getVisita", GetVisita);
            s.Registrar("fans/setEnviarRegalo", EnviarRegalo);
        }

        static long Dia(Peticion p)
        {
            return p.Ahora / 86400;
        }

        static JObject FanPedido(Peticion p)
        {
            int id = p.Entero("idusuario", -1);
            JObject f = Reglas.Lista(Reglas.Objeto(p.Estado, "fans"), "fans").OfType<JObject>().FirstOrDefault(x => (int?)x["idusuario"] == id);
            if (f == null)
                throw new ErrorJuego(1, "Ese jugador no es fan tuyo");
            return f;
        }

        static JArray Enviados(Peticion p)
        {
            return Reglas.Lista(p.Estado, "regalosenviados");
        }

        static int Pendientes(Peticion p)
        {
            int porDia = (int)Math.Floor((float?)p.Estado["config"]?["regalosdiariosfans"] ?? 1f);
            return Math.Max(0, porDia - Enviados(p).OfType<JObject>().Count(g => (long?)g["dia"] == Dia(p)));
        }

        static JObject RegaloDeHoy(Peticion p, int idusuario)
        {
            return Enviados(p).OfType<JObject>().FirstOrDefault(g => (int?)g["idusuario"] == idusuario && (long?)g["dia"] == Dia(p));
        }

        /// <summary>DatosFanVisita {idusuario, nombre, idcasa, equipo, fisico, regalo (el dejado hoy), regalospendientes}.</summary>
        static JToken GetVisita(Peticion p)
        {
            JObject f = FanPedido(p);
            JObject regalo = RegaloDeHoy(p, (int)f["idusuario"]);
            return new JObject
            {
                ["idusuario"] = f["idusuario"],
                ["nombre"] = f["nombre"],
                ["idcasa"] = (int?)f["idcasa"] ?? 1,
                ["equipo"] = f["equipo"]?.DeepClone() ?? new JObject(),
                ["fisico"] = f["fisico"]?.DeepClone(),
                ["regalo"] = regalo == null ? null : new JObject { ["id"] = regalo["id"], ["x"] = regalo["x"] },
                ["regalospendientes"] = Pendientes(p)
            };
        }

        /// <summary>Deja en casa del fan (en la posición x) una unidad del material idinventario. Sin regalos hoy: código 2;
        /// ya le has dejado uno hoy: código 3. Devuelve el Inventario que queda.</summary>
        static JToken EnviarRegalo(Peticion p)
        {
            JObject f = FanPedido(p);
            if (Pendientes(p) <= 0)
                throw new ErrorJuego(2, "Hoy ya no puedes dejar más regalos");
            if (RegaloDeHoy(p, (int)f["idusuario"]) != null)
                throw new ErrorJuego(Reglas.YaPoseido, "Ya le has dejado un regalo hoy");
            int idinv = p.Entero("idinventario", -1);
            JObject material = null;
            if (idinv > 0)
            {
                JObject m = Reglas.Lista(Reglas.Objeto(p.Estado, "inventario"), "items").OfType<JObject>().FirstOrDefault(x => (int?)x["id"] == idinv);
                if (m == null || ((int?)m["cantidad"] ?? 0) <= 0)
                    throw new ErrorJuego(1, "No tienes ese material");
                m["cantidad"] = (int)m["cantidad"] - 1;
                if ((int)m["cantidad"] <= 0)
                    m.Remove();
                material = (JObject)m.DeepClone();
                material["cantidad"] = 1;
            }
            // idinventario 0: regalo sorpresa (créditos que pone el juego; no sale nada del inventario)
            float x;
            float.TryParse(p.Texto("x", "0"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x);
            Enviados(p).Add(new JObject { ["id"] = Reglas.NuevoId(p.Estado), ["idusuario"] = f["idusuario"], ["x"] = x, ["dia"] = Dia(p), ["material"] = material });
            Reglas.AvanzarMisiones(p.Estado, "regalofan");
            return AreaEquipacion.Inventario(p);
        }
    }
}
