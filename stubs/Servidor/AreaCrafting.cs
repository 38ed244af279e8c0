// Stand-in for the game's server: crafting (crafting/*: UtilidadesRedCrafting). A recipe turns
// inventory materials (and money) into an object; making it takes vo × config.tiempofabricacion
// seconds, or shields to finish now; missing materials can be bought with shields
// (ceil(Σ vo × missing × config.ratioescudosporvalorobjeto), as the client shows).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaCrafting
    {
        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("crafting/getListado", p => Indice(p));
            s.Registrar("crafting/setUsarReceta", p => Fabricar(p, false));
            s.Registrar("crafting/setComprarMateriales", p => Fabricar(p, true));
            s.Registrar("crafting/setComprarReceta", ComprarReceta);
            s.Registrar("crafting/setFinalizarFabricacion", p => Recoger(p, false));
            s.Registrar("crafting/setAcelerarProduccion", p => Recoger(p, true));
        }

        static JObject Datos(Peticion p)
        {
            return Reglas.Objeto(p.Estado, "crafting");
        }

        static JArray Items(Peticion p)
        {
            return Reglas.Lista(Reglas.Objeto(p.Estado, "inventario"), "items");
        }

        static int Disponibles(Peticion p, int iditem)
        {
            return Items(p).OfType<JObject>().Where(m => (int?)m["iditem"] == iditem).Sum(m => (int?)m["cantidad"] ?? 0);
        }

        static JObject RecetaPedida(Peticion p)
        {
            int id = p.Entero("idreceta", -1);
            JObject r = Reglas.Lista(Datos(p), "recetas").OfType<JObject>().FirstOrDefault(x => (int?)x["idReceta"] == id);
            if (r == null)
                throw new ErrorJuego(1, "Receta desconocida");
            return r;
        }

        static int SegundosFabricacion(Peticion p, JObject r)
        {
            return (int)Math.Ceiling(((float?)r["vo"] ?? 0f) * ((float?)p.Estado["config"]?["tiempofabricacion"] ?? 60f));
        }

        static int EscudosMateriales(Peticion p, JObject r)
        {
            double valor = Reglas.Lista(r, "componentes").OfType<JObject>()
                .Sum(m => ((double?)m["vo"] ?? 0) * Math.Max(0, ((int?)m["cantidad"] ?? 0) - Disponibles(p, (int)m["iditem"])));
            return (int)Math.Ceiling(valor * ((double?)p.Estado["config"]?["ratioescudosporvalorobjeto"] ?? 0.1));
        }

        /// <summary>Escudos para acabar ya: los de la receta (costeacelerar) por cada minuto que falta, al menos uno.</summary>
        static int CosteAcelerar(Peticion p, JObject r)
        {
            long fin = (long?)r["finfabricacion"] ?? 0;
            long falta = fin == 0 ? SegundosFabricacion(p, r) : Math.Max(0, fin - p.Ahora);
            return Math.Max(1, (int)Math.Ceiling(falta / 60.0) * ((int?)r["costeacelerar"] ?? 1));
        }

        /// <summary>IndiceCrafting {recetasObjetos} del tipo pedido (1 objetos, 2 materiales), compradas o no (con su precio), con lo que tiene el jugador.</summary>
        public static JObject Indice(Peticion p)
        {
            int tipo = p.Entero("tipo", 1);
            JArray lista = new JArray();
            foreach (JObject r in Reglas.Lista(Datos(p), "recetas").OfType<JObject>().Where(x => ((int?)x["tipo"] ?? 1) == tipo))
            {
                long fin = (long?)r["finfabricacion"] ?? 0;
                lista.Add(new JObject
                {
                    ["idReceta"] = r["idReceta"],
                    ["comprada"] = (bool?)r["comprada"] != false,
                    ["costereceta"] = (int?)r["costereceta"] ?? 0,
                    ["idResultado"] = r["objeto"]?["idobjeto"],
                    ["nombreResultado"] = r["objeto"]?["nombre"],
                    ["imagen"] = r["objeto"]?["imagen"]?.DeepClone(),
                    ["componentes"] = new JArray(Reglas.Lista(r, "componentes").OfType<JObject>().Select(m =>
                    {
                        JObject c = (JObject)m.DeepClone();
                        c["disponibles"] = Disponibles(p, (int)m["iditem"]);
                        return c;
                    })),
                    ["vo"] = r["vo"],
                    ["unico"] = (bool?)r["unico"] == true,
                    ["tiempofabricacion"] = fin == 0 ? null : (int?)Math.Max(0, fin - p.Ahora),
                    ["costefabricacion"] = (int?)r["costefabricacion"] ?? 0,
                    ["costeAcelerar"] = CosteAcelerar(p, r),
                    ["costeComprarComponentesYFabricar"] = EscudosMateriales(p, r),
                    ["incrementos"] = r["objeto"]?["incremento"]?.DeepClone(),
                    ["idcategoria"] = r["objeto"]?["idcategoria"] ?? 0
                });
            }
            return new JObject { ["recetasObjetos"] = lista };
        }

        /// <summary>Gasta los materiales (los que falten, comprados con escudos si comprar) y el coste en créditos y empieza la fabricación. ResultadoCrafting.</summary>
        static JToken Fabricar(Peticion p, bool comprar)
        {
            JObject r = RecetaPedida(p);
            if ((bool?)r["comprada"] == false)
                throw new ErrorJuego(1, "Receta no comprada");
            if (r["finfabricacion"] != null)
                throw new ErrorJuego(1, "Ya se está fabricando");
            bool faltan = Reglas.Lista(r, "componentes").OfType<JObject>().Any(m => Disponibles(p, (int)m["iditem"]) < ((int?)m["cantidad"] ?? 0));
            if (faltan && !comprar)
                throw new ErrorJuego(2, "Te faltan materiales");
            if (comprar)
                Reglas.Gastar(p, "escudos", EscudosMateriales(p, r), Reglas.SinEscudos, "sin_escudos");
            Reglas.Gastar(p, "creditos", (int?)r["costefabricacion"] ?? 0, Reglas.SinDinero, "sin_dinero");
            foreach (JObject m in Reglas.Lista(r, "componentes").OfType<JObject>())
            {
                int quedan = (int?)m["cantidad"] ?? 0;
                foreach (JObject item in Items(p).OfType<JObject>().Where(x => (int?)x["iditem"] == (int?)m["iditem"]).ToList())
                {
                    int usa = Math.Min(quedan, (int?)item["cantidad"] ?? 0);
                    item["cantidad"] = ((int?)item["cantidad"] ?? 0) - usa;
                    quedan -= usa;
                    if ((int)item["cantidad"] <= 0)
                        item.Remove();
                }
            }
            r["finfabricacion"] = p.Ahora + SegundosFabricacion(p, r);
            return new JObject
            {
                ["recetario"] = Indice(p),
                ["inventario"] = AreaEquipacion.Inventario(p),
                ["nocaben"] = 0,
                ["misionesactualizadas"] = Reglas.AvanzarMisiones(p.Estado, "fabricarobjeto")
            };
        }

        /// <summary>Compra una receta aún no comprada por sus escudos (costereceta).</summary>
        static JToken ComprarReceta(Peticion p)
        {
            JObject r = RecetaPedida(p);
            if ((bool?)r["comprada"] != false)
            {
                JObject m = Reglas.Mensaje(p.Estado, "objeto_ya_comprado");
                throw new ErrorJuego(Reglas.YaPoseido, (string)m["mensaje"], (string)m["titulo"]);
            }
            Reglas.Gastar(p, "escudos", (int?)r["costereceta"] ?? 0, Reglas.SinEscudos, "sin_escudos");
            r["comprada"] = true;
            return null;
        }

        /// <summary>Recoge el objeto fabricado (acabado, o ya pagando CosteAcelerar escudos) y lo da: Item.</summary>
        static JToken Recoger(Peticion p, bool acelerar)
        {
            JObject r = RecetaPedida(p);
            long fin = (long?)r["finfabricacion"] ?? 0;
            if (fin == 0)
                throw new ErrorJuego(1, "No se está fabricando");
            if (acelerar)
                Reglas.Gastar(p, "escudos", CosteAcelerar(p, r), Reglas.SinEscudos, "sin_escudos");
            else if (fin > p.Ahora)
                throw new ErrorJuego(2, "Aún no está terminado");
            r.Remove("finfabricacion");
            return AreaEquipacion.AnadirObjeto(p, (JObject)r["objeto"]).DeepClone();
        }
    }
}
