// Stand-in for the game's server: the shop's card packs and restock (tienda/getSobres,
// tienda/setComprarSobre, tienda/setRecargarObjetos: UtilidadesRedTienda). A pack (sobre) costs
// shields and gives the first object of its list the player does not own yet (or its credits if he
// owns them all); restocking refills every limited shop object to its "stockinicial".
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaSobres
    {
        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("tienda/getSobres", GetSobres);
            s.Registrar("tienda/setComprarSobre", ComprarSobre);
            s.Registrar("tienda/setRecargarObjetos", RecargarObjetos);
        }

        static JObject Tienda(Peticion p)
        {
            return Reglas.Objeto(p.Estado, "tienda");
        }

        static bool Poseido(Peticion p, int idobjeto)
        {
            return Reglas.Lista(p.Estado, "objetos").OfType<JObject>().Any(o => (int?)o["idobjeto"] == idobjeto);
        }

        /// <summary>Tienda con los sobres a la venta (sin su contenido) en "sobres".</summary>
        static JToken GetSobres(Peticion p)
        {
            return new JObject
            {
                ["objetos"] = new JArray(),
                ["packs"] = new JArray(),
                ["sobres"] = new JArray(Reglas.Lista(Tienda(p), "sobres").OfType<JObject>().Select(s =>
                {
                    JObject c = (JObject)s.DeepClone();
                    c.Remove("objetos");
                    return c;
                }))
            };
        }

        /// <summary>ContenidoSobre {objetos, creditos}: cobra costeescudos y da el primer objeto que no tenga (equipado), o creditosrepetido.</summary>
        static JToken ComprarSobre(Peticion p)
        {
            int id = p.Entero("idsobre", -1);
            JObject sobre = Reglas.Lista(Tienda(p), "sobres").OfType<JObject>().FirstOrDefault(s => (int?)s["idsobre"] == id);
            if (sobre == null)
                throw new ErrorJuego(1, "Ese sobre no está en la tienda");
            Reglas.Gastar(p, "escudos", (int?)sobre["costeescudos"] ?? 0, Reglas.SinEscudos, "sin_escudos");
            JObject plantilla = Reglas.Lista(sobre, "objetos").OfType<JObject>().FirstOrDefault(o => !Poseido(p, (int)o["idobjeto"]));
            JArray objetos = new JArray();
            int creditos = 0;
            if (plantilla != null)
            {
                JObject o = AreaEquipacion.AnadirObjeto(p, plantilla);
                AreaEquipacion.Equipar(p, o);
                objetos.Add(o.DeepClone());
            }
            else
            {
                creditos = (int?)sobre["creditosrepetido"] ?? 0;
                Reglas.Sumar(p.Estado, "creditos", creditos);
            }
            return new JObject { ["objetos"] = objetos, ["creditos"] = creditos };
        }

        /// <summary>Repone el stock de la tienda por config.costerecargaobjetos escudos; devuelve la Tienda con todos sus objetos.</summary>
        static JToken RecargarObjetos(Peticion p)
        {
            Reglas.Gastar(p, "escudos", Reglas.Config(p.Estado, "costerecargaobjetos"), Reglas.SinEscudos, "sin_escudos");
            JArray objetos = Reglas.Lista(Tienda(p), "objetos");
            foreach (JObject o in objetos.OfType<JObject>().Where(o => o["stockinicial"] != null))
                o["stock"] = o["stockinicial"];
            return new JObject
            {
                ["objetos"] = new JArray(objetos.OfType<JObject>().Select(o =>
                {
                    JObject c = (JObject)o.DeepClone();
                    c["comprado"] = Poseido(p, (int)o["idobjeto"]);
                    return c;
                })),
                ["totalpercategory"] = objetos.Count,
                ["elementsperpage"] = (int?)Tienda(p)["elementsperpage"] ?? 6
            };
        }
    }
}
