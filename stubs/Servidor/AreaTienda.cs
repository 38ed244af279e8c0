// Stand-in for the game's server: the shop (tienda/*): the calls of UtilidadesRedTienda, paid with the
// player's shields (escudos) or money (creditos) from the state's catalogue.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaTienda
    {
        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("tienda/getObjetos", GetObjetos);
            s.Registrar("tienda/getPacks", p => new JObject { ["packs"] = Packs(p) });
            s.Registrar("tienda/setComprarObjeto", ComprarObjeto);
            s.Registrar("tienda/buyObjectsInBulk", ComprarVarios);
            s.Registrar("tienda/setComprarPack", ComprarPack);
            s.Registrar("tienda/mejorarObjeto", MejorarObjeto);
            s.Registrar("tienda/getCatalogoEscudos", p => Tienda(p)["catalogoescudos"]?.DeepClone() ?? new JArray());
            s.Registrar("tienda/getCatalogoCreditos", p => Tienda(p)["catalogocreditos"]?.DeepClone() ?? new JArray());
            s.Registrar("tienda/setCompraEscudos", p => NuevaTransaccion(p, "catalogoescudos", "escudos"));
            s.Registrar("tienda/setCompraCreditos", p => NuevaTransaccion(p, "catalogocreditos", "creditos"));
            s.Registrar("tienda/validarCompra", ValidarCompra);
            s.Registrar("tienda/cancelarCompra", CancelarCompra);
        }

        static JObject Tienda(Peticion p)
        {
            return Reglas.Objeto(p.Estado, "tienda");
        }

        static bool Poseido(Peticion p, int idobjeto)
        {
            return Reglas.Lista(p.Estado, "objetos").OfType<JObject>().Any(o => (int?)o["idobjeto"] == idobjeto);
        }

        /// <summary>Tienda {objetos (una página de la categoría), totalpercategory, elementsperpage}. page empieza en 1.</summary>
        static JToken GetObjetos(Peticion p)
        {
            int porPagina = (int?)Tienda(p)["elementsperpage"] ?? 6;
            int categoria = p.Entero("categoryid", -1);
            int pagina = Math.Max(1, p.Entero("page", 1));
            List<JObject> deCategoria = Reglas.Lista(Tienda(p), "objetos").OfType<JObject>()
                .Where(o => categoria < 0 || (int?)o["idcategoria"] == categoria).ToList();
            JArray pag = new JArray();
            foreach (JObject o in deCategoria.Skip((pagina - 1) * porPagina).Take(porPagina))
            {
                JObject c = (JObject)o.DeepClone();
                c["comprado"] = Poseido(p, (int)o["idobjeto"]);
                pag.Add(c);
            }
            return new JObject { ["objetos"] = pag, ["totalpercategory"] = deCategoria.Count, ["elementsperpage"] = porPagina };
        }

        /// <summary>Los packs aún a la venta (sin caducar ni agotar).</summary>
        static JArray Packs(Peticion p)
        {
            return new JArray(Reglas.Lista(Tienda(p), "packs").OfType<JObject>()
                .Where(k => ((long?)k["caducidad"] ?? 0) == 0 || (long)k["caducidad"] > p.Ahora)
                .Where(k => k["stock"] == null || (int)k["stock"] > 0)
                .Select(k => k.DeepClone()));
        }

        /// <summary>Cobra el objeto (escudos si tiene coste en escudos, si no créditos), se lo da y lo equipa.</summary>
        static JObject Comprar(Peticion p, int idobjeto)
        {
            JObject plantilla = Reglas.Lista(Tienda(p), "objetos").OfType<JObject>().FirstOrDefault(o => (int?)o["idobjeto"] == idobjeto);
            if (plantilla == null)
                throw new ErrorJuego(1, "Ese objeto no está en la tienda");
            if (Poseido(p, idobjeto))
            {
                JObject m = Reglas.Mensaje(p.Estado, "objeto_ya_comprado");
                throw new ErrorJuego(Reglas.YaPoseido, (string)m["mensaje"], (string)m["titulo"]);
            }
            if (plantilla["stock"] != null && (int)plantilla["stock"] <= 0)
                throw new ErrorJuego(2, "Agotado");
            int escudos = (int?)plantilla["costeEscudos"] ?? 0;
            if (escudos > 0)
                Reglas.Gastar(p, "escudos", escudos, Reglas.SinEscudos, "sin_escudos");
            else
                Reglas.Gastar(p, "creditos", (int?)plantilla["costeCreditos"] ?? 0, Reglas.SinDinero, "sin_dinero");
            if (plantilla["stock"] != null)
                plantilla["stock"] = (int)plantilla["stock"] - 1;
            JObject o2 = AreaEquipacion.AnadirObjeto(p, plantilla);
            AreaEquipacion.Equipar(p, o2);
            Reglas.AvanzarMisiones(p.Estado, "comprarobjeto");
            return o2;
        }

        static JToken ComprarObjeto(Peticion p)
        {
            return new JObject { ["objeto"] = Comprar(p, p.Entero("idobjeto", -1)).DeepClone() };
        }

        /// <summary>Compra varios a la vez (ids en JSON): o todos o ninguno. Devuelve Item[].</summary>
        static JToken ComprarVarios(Peticion p)
        {
            int[] ids;
            try { ids = JArray.Parse(p.Texto("objects", "[]")).Select(t => (int)t).ToArray(); }
            catch (Exception) { throw new ErrorJuego(1, "Lista de objetos mal formada"); }
            JObject copia = (JObject)p.Estado.DeepClone();
            try
            {
                return new JArray(ids.Select(id => Comprar(p, id).DeepClone()));
            }
            catch (ErrorJuego)
            {
                // deshacer lo comprado antes del fallo
                foreach (JProperty prop in copia.Properties())
                    p.Estado[prop.Name] = prop.Value;
                throw;
            }
        }

        /// <summary>Compra un pack: coste en escudos según la potencia (costes[potencia]); código 2 si ha caducado.</summary>
        static JToken ComprarPack(Peticion p)
        {
            int idpack = p.Entero("idpack", -1);
            JObject pack = Reglas.Lista(Tienda(p), "packs").OfType<JObject>().FirstOrDefault(k => (int?)k["idpack"] == idpack);
            if (pack == null)
                throw new ErrorJuego(1, "Ese pack no está en la tienda");
            long cad = (long?)pack["caducidad"] ?? 0;
            if ((cad != 0 && cad <= p.Ahora) || (pack["stock"] != null && (int)pack["stock"] <= 0))
            {
                JObject m = Reglas.Mensaje(p.Estado, "pack_caducado");
                throw new ErrorJuego(2, (string)m["mensaje"], (string)m["titulo"]);
            }
            float potencia;
            float.TryParse(p.Texto("potencia", "0"), NumberStyles.Float, CultureInfo.InvariantCulture, out potencia);
            JArray costes = pack["costes"] as JArray ?? new JArray(0);
            int coste = costes.Count == 0 ? 0 : (int)costes[Math.Max(0, Math.Min(costes.Count - 1, (int)potencia))];
            Reglas.Gastar(p, "escudos", coste, Reglas.SinEscudos, "sin_escudos");
            if (pack["stock"] != null)
                pack["stock"] = (int)pack["stock"] - 1;

            JObject r = (JObject)pack.DeepClone();
            JArray nuevos = new JArray();
            foreach (JObject o in Reglas.Lista(pack, "objetos").OfType<JObject>())
            {
                JObject n = AreaEquipacion.AnadirObjeto(p, o);
                AreaEquipacion.Equipar(p, n);
                nuevos.Add(n.DeepClone());
            }
            r["objetos"] = nuevos;
            return r;
        }

        /// <summary>Mejora un objeto propio con incrementos (DatoIncremento: Atributo, Mejora) pagando créditos; devuelve el Item.</summary>
        static JToken MejorarObjeto(Peticion p)
        {
            JObject o = AreaEquipacion.BuscarObjeto(p, p.Entero("idmiobjeto", -1));
            if (o == null)
                throw new ErrorJuego(1, "No tienes ese objeto");
            JArray mejoras;
            try { mejoras = JArray.Parse(p.Texto("mejoras", "[]")); }
            catch (Exception) { throw new ErrorJuego(1, "Mejoras mal formadas"); }
            int nivel = (int?)o["nivel"] ?? 1;
            int coste = Reglas.Config(p.Estado, "costebasemejoraobjetos") + nivel * Reglas.Config(p.Estado, "incrementocostemejoraobjeto");
            Reglas.Gastar(p, "creditos", coste, Reglas.SinDinero, "sin_dinero");
            JObject inc = Reglas.Objeto(o, "incremento");
            foreach (JObject m in mejoras.OfType<JObject>())
            {
                string atributo = ((string)m["Atributo"] ?? string.Empty).ToLowerInvariant();
                if (atributo.Length > 0)
                    inc[atributo] = ((int?)inc[atributo] ?? 0) + ((int?)m["Mejora"] ?? 0);
            }
            o["nivel"] = nivel + 1;
            return o.DeepClone();
        }

        /// <summary>Empieza una compra con dinero real de un paquete del catálogo: Tienda.Transaccion {idtransaccion}.</summary>
        static JToken NuevaTransaccion(Peticion p, string catalogo, string recurso)
        {
            string producto = p.Texto("idproducto", string.Empty);
            JObject paquete = Reglas.Lista(Tienda(p), catalogo).OfType<JObject>().FirstOrDefault(c => (string)c["product"] == producto || ((string)c["id"]) == producto);
            if (paquete == null)
                throw new ErrorJuego(1, "Producto desconocido");
            int id = Reglas.NuevoId(p.Estado);
            Reglas.Lista(p.Estado, "transacciones").Add(new JObject
            {
                ["idtransaccion"] = id,
                ["recurso"] = recurso,
                ["cantidad"] = ((int?)paquete["cantidad"] ?? 0) + ((int?)paquete["escudosgratis"] ?? 0),
                ["estado"] = "pendiente"
            });
            return new JObject { ["idtransaccion"] = id };
        }

        static JObject Transaccion(Peticion p)
        {
            int id = p.Entero("idtransaccion", -1);
            JObject t = Reglas.Lista(p.Estado, "transacciones").OfType<JObject>().FirstOrDefault(x => (int?)x["idtransaccion"] == id);
            if (t == null)
                throw new ErrorJuego(1, "Transacción desconocida");
            return t;
        }

        /// <summary>Cierra una transacción pendiente: con recibo da lo comprado (una sola vez).</summary>
        static JToken ValidarCompra(Peticion p)
        {
            JObject t = Transaccion(p);
            if ((string)t["estado"] != "pendiente")
                throw new ErrorJuego(1, "Transacción ya cerrada");
            if (string.IsNullOrEmpty(p.Texto("recibo")))
                throw new ErrorJuego(1, "Falta el recibo");
            t["estado"] = "validada";
            Reglas.Sumar(p.Estado, (string)t["recurso"], (int?)t["cantidad"] ?? 0);
            return null;
        }

        static JToken CancelarCompra(Peticion p)
        {
            JObject t = Transaccion(p);
            if ((string)t["estado"] == "pendiente")
                t["estado"] = "cancelada";
            t["errorcompra"] = p.Texto("errorcompra", string.Empty);
            return null;
        }
    }
}
