// Stand-in for the game's server: clothes and inventory (equipacion/*, inventario/*): the calls of
// UtilidadesRedEquipamiento and UtilidadesRedInventario, on the player's objects and materials.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaEquipacion
    {
        /// <summary>Las casillas de Equipo (un objeto equipado por cada una), el campo "slot" de cada objeto.</summary>
        public static readonly string[] Casillas = { "camiseta", "pantalon", "medias", "botas", "balon", "amuleto" };

        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("equipacion/getObjetos", Equipamiento);
            s.Registrar("equipacion/getEquipacion", Equipo);
            s.Registrar("equipacion/setObjeto", SetObjeto);
            s.Registrar("equipacion/setRomper", SetRomper);
            s.Registrar("equipacion/setReparar", SetReparar);
            s.Registrar("equipacion/setRepararTodo", SetRepararTodo);
            s.Registrar("inventario/getInventario", Inventario);
            s.Registrar("inventario/setComprarSlotsInventario", ComprarSlots);
            s.Registrar("inventario/setEliminarItem", EliminarItem);
            s.Registrar("inventario/setEliminarItemEspera", EliminarItemEspera);
            s.Registrar("inventario/setVaciarItemsEspera", VaciarEspera);
            s.Registrar("inventario/setInsertarItemEspera", InsertarItemEspera);
        }

        static JArray Objetos(Peticion p)
        {
            return Reglas.Lista(p.Estado, "objetos");
        }

        public static JObject BuscarObjeto(Peticion p, int id)
        {
            return Objetos(p).OfType<JObject>().FirstOrDefault(o => (int?)o["id"] == id);
        }

        /// <summary>Equipamiento {objetos}: todos los objetos del jugador.</summary>
        public static JToken Equipamiento(Peticion p)
        {
            return new JObject { ["objetos"] = Objetos(p).DeepClone() };
        }

        /// <summary>Equipo: el objeto equipado en cada casilla y la moral extra de las propiedades.</summary>
        public static JToken Equipo(Peticion p)
        {
            JObject e = new JObject();
            foreach (string c in Casillas)
                e[c] = Objetos(p).OfType<JObject>().FirstOrDefault(o => (string)o["slot"] == c && (bool?)o["equipado"] == true)?.DeepClone();
            e["moralextra"] = AreaVarios.MoralExtra(p);
            return e;
        }

        /// <summary>Añade al jugador una copia del objeto (de tienda, pack, recompensa...) con un id propio y la devuelve.</summary>
        public static JObject AnadirObjeto(Peticion p, JObject plantilla)
        {
            JObject o = (JObject)plantilla.DeepClone();
            o["id"] = Reglas.NuevoId(p.Estado);
            o["equipado"] = false;
            if (o["duracionmaxima"] == null)
                o["duracionmaxima"] = 100;
            o["duracionactual"] = o["duracionmaxima"];
            Objetos(p).Add(o);
            return o;
        }

        public static void Equipar(Peticion p, JObject objeto)
        {
            foreach (JObject o in Objetos(p).OfType<JObject>().Where(o => (string)o["slot"] == (string)objeto["slot"]))
                o["equipado"] = false;
            objeto["equipado"] = true;
        }

        static JObject ObjetoPedido(Peticion p)
        {
            JObject o = BuscarObjeto(p, p.Entero("id", -1));
            if (o == null)
                throw new ErrorJuego(1, "No tienes ese objeto");
            return o;
        }

        static JToken SetObjeto(Peticion p)
        {
            JObject o = ObjetoPedido(p);
            if ((int?)o["duracionactual"] == 0)
            {
                JObject m = Reglas.Mensaje(p.Estado, "objeto_roto");
                throw new ErrorJuego(1, (string)m["mensaje"], (string)m["titulo"]);
            }
            Equipar(p, o);
            Reglas.AvanzarMisiones(p.Estado, "equiparobjeto");
            return null;
        }

        static JToken SetRomper(Peticion p)
        {
            ObjetoPedido(p)["duracionactual"] = 0;
            return null;
        }

        /// <summary>Coste de reparar: costerepararroto si está roto, costereparardeteriorado si está gastado, 0 si está entero.</summary>
        static int CosteReparar(Peticion p, JObject o)
        {
            int actual = (int?)o["duracionactual"] ?? 0, max = (int?)o["duracionmaxima"] ?? 0;
            if (actual >= max)
                return 0;
            return Reglas.Config(p.Estado, actual == 0 ? "costerepararroto" : "costereparardeteriorado");
        }

        static JToken SetReparar(Peticion p)
        {
            JObject o = ObjetoPedido(p);
            Reglas.Gastar(p, "creditos", CosteReparar(p, o), Reglas.SinDinero, "sin_dinero");
            o["duracionactual"] = o["duracionmaxima"];
            return new JObject { ["misionesactualizadas"] = Reglas.AvanzarMisiones(p.Estado, "repararobjeto") };
        }

        static JToken SetRepararTodo(Peticion p)
        {
            int coste = Objetos(p).OfType<JObject>().Sum(o => CosteReparar(p, o));
            Reglas.Gastar(p, "creditos", coste, Reglas.SinDinero, "sin_dinero");
            foreach (JObject o in Objetos(p).OfType<JObject>())
                o["duracionactual"] = o["duracionmaxima"];
            return new JObject { ["misionesactualizadas"] = Reglas.AvanzarMisiones(p.Estado, "repararobjeto") };
        }

        #region Inventario
        static JObject Inv(Peticion p)
        {
            return Reglas.Objeto(p.Estado, "inventario");
        }

        /// <summary>Inventario {items (MaterialInventario), slots, enespera}.</summary>
        public static JToken Inventario(Peticion p)
        {
            return Inv(p).DeepClone();
        }

        /// <summary>Añade un material (MaterialInventario): se suma al que ya hay del mismo iditem; si no cabe, queda en espera.</summary>
        public static void AnadirMaterial(Peticion p, JObject material)
        {
            JObject inv = Inv(p);
            JArray items = Reglas.Lista(inv, "items");
            int cantidad = (int?)material["cantidad"] ?? 1;
            JObject mismo = items.OfType<JObject>().FirstOrDefault(m => (int?)m["iditem"] == (int?)material["iditem"]);
            if (mismo != null)
            {
                mismo["cantidad"] = ((int?)mismo["cantidad"] ?? 0) + cantidad;
                return;
            }
            JObject nuevo = (JObject)material.DeepClone();
            nuevo["id"] = Reglas.NuevoId(p.Estado);
            nuevo["cantidad"] = cantidad;
            if (items.Count < ((int?)inv["slots"] ?? 0))
                items.Add(nuevo);
            else
                Reglas.Lista(inv, "enespera").Add(nuevo);
        }

        /// <summary>Compra más casillas; con guardar=1 mete lo que esperaba y devuelve el inventario (si no, nada: el cliente espera un texto).</summary>
        static JToken ComprarSlots(Peticion p)
        {
            Reglas.Gastar(p, "escudos", Reglas.Config(p.Estado, "inventario_escudosaumento"), Reglas.SinEscudos, "sin_escudos");
            JObject inv = Inv(p);
            inv["slots"] = ((int?)inv["slots"] ?? 0) + Reglas.Config(p.Estado, "inventario_slotsaumento", 1);
            if (p.Texto("guardar") != "1")
                return null;
            JArray items = Reglas.Lista(inv, "items"), espera = Reglas.Lista(inv, "enespera");
            while (espera.Count > 0 && items.Count < (int)inv["slots"])
            {
                JToken m = espera[0];
                m.Remove();
                items.Add(m);
            }
            return Inventario(p);
        }

        static JToken EliminarItem(Peticion p)
        {
            JObject m = Reglas.Lista(Inv(p), "items").OfType<JObject>().FirstOrDefault(x => (int?)x["id"] == p.Entero("posicion", -1));
            if (m == null)
                throw new ErrorJuego(1, "No tienes ese material");
            m.Remove();
            return null;
        }

        static JObject EnEspera(Peticion p)
        {
            JObject m = Reglas.Lista(Inv(p), "enespera").OfType<JObject>().FirstOrDefault(x => (int?)x["iditem"] == p.Entero("iditem", -1));
            if (m == null)
                throw new ErrorJuego(1, "Ese material no está en espera");
            return m;
        }

        static JToken EliminarItemEspera(Peticion p)
        {
            EnEspera(p).Remove();
            return null;
        }

        static JToken VaciarEspera(Peticion p)
        {
            Reglas.Lista(Inv(p), "enespera").Clear();
            return null;
        }

        /// <summary>Mete en el inventario un material en espera si cabe; devuelve InventarioEnEspera {inventario, enespera}.</summary>
        static JToken InsertarItemEspera(Peticion p)
        {
            JObject m = EnEspera(p);
            JObject inv = Inv(p);
            JArray items = Reglas.Lista(inv, "items");
            if (items.Count >= ((int?)inv["slots"] ?? 0))
            {
                JObject msg = Reglas.Mensaje(p.Estado, "inventario_lleno");
                throw new ErrorJuego(1, (string)msg["mensaje"], (string)msg["titulo"]);
            }
            m.Remove();
            items.Add(m);
            return new JObject { ["inventario"] = Inventario(p), ["enespera"] = Reglas.Lista(inv, "enespera").DeepClone() };
        }
        #endregion
    }
}
