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
                JObject c = ParaCliente(o);
                c["comprado"] = Poseido(p, (int)o["idobjeto"]);
                pag.Add(c);
            }
            return new JObject { ["objetos"] = pag, ["totalpercategory"] = deCategoria.Count, ["elementsperpage"] = porPagina };
        }

        /// <summary>Un objeto de la tienda como lo lee el cliente (Item): moneda (tiendaprecio), precio en esa moneda y
        /// la suma de sus incrementos (totalincrementos).</summary>
        static JObject ParaCliente(JObject o)
        {
            JObject c = (JObject)o.DeepClone();
            int escudos = (int?)o["costeEscudos"] ?? 0;
            c["tiendaprecio"] = escudos > 0 ? "Shields" : "Cash";
            c["precio"] = escudos > 0 ? escudos : ((int?)o["costeCreditos"] ?? (int?)o["precio"] ?? 0);
            c["totalincrementos"] = (o["incremento"] as JObject)?.Properties().Sum(x => (int?)x.Value ?? 0) ?? 0;
            return c;
        }

        /// <summary>Los packs aún a la venta (sin caducar ni agotar), con sus segundos de oferta (timeleft) si caducan.</summary>
        static JArray Packs(Peticion p)
        {
            JArray r = new JArray();
            foreach (JObject k in Reglas.Lista(Tienda(p), "packs").OfType<JObject>()
                .Where(k => ((long?)k["caducidad"] ?? 0) == 0 || (long)k["caducidad"] > p.Ahora)
                .Where(k => k["stock"] == null || (int)k["stock"] > 0))
            {
                JObject c = (JObject)k.DeepClone();
                long cad = (long?)k["caducidad"] ?? 0;
                c["timeleft"] = cad == 0 ? 0 : cad - p.Ahora;
                c["objetos"] = new JArray(Reglas.Lista(k, "objetos").OfType<JObject>().Select(ParaCliente));
                r.Add(c);
            }
            return r;
        }

        /// <summary>Coste en escudos de un pack con la potencia dada (como PackTienda.GetCoste del cliente): su precio ya
        /// rebajado más, por punto de potencia, incrementomejora puntos por objeto a costebasemejoraobjetos cada uno, rebajados.</summary>
        static int CostePack(Peticion p, JObject pack, int potencia)
        {
            double factor = 1.0 - ((double?)pack["descuento"] ?? 0);
            int numObjetos = Reglas.Lista(pack, "objetos").Count;
            double extra = Math.Max(0, potencia) * ((int?)pack["incrementomejora"] ?? 0) * numObjetos * Reglas.Config(p.Estado, "costebasemejoraobjetos");
            return (int)Math.Round(((int?)pack["price"] ?? 0) + extra * (factor > 0 ? factor : 1.0), MidpointRounding.AwayFromZero);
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
            Reglas.Gastar(p, "escudos", CostePack(p, pack, (int)potencia), Reglas.SinEscudos, "sin_escudos");
            if (pack["stock"] != null)
                pack["stock"] = (int)pack["stock"] - 1;

            JObject r = (JObject)pack.DeepClone();
            JArray nuevos = new JArray();
            int puntos = (int)potencia * ((int?)pack["incrementomejora"] ?? 0);
            foreach (JObject o in Reglas.Lista(pack, "objetos").OfType<JObject>())
            {
                JObject n = AreaEquipacion.AnadirObjeto(p, o);
                // potenciado: cada objeto suma esos puntos a cada uno de sus incrementos
                if (puntos > 0)
                    foreach (JProperty inc in Reglas.Objeto(n, "incremento").Properties().ToList())
                        inc.Value = ((int?)inc.Value ?? 0) + puntos;
                AreaEquipacion.Equipar(p, n);
                nuevos.Add(ParaCliente(n));
            }
            r["objetos"] = nuevos;
            return r;
        }

        /// <summary>Mejora un objeto propio con incrementos (DatoIncremento: Atributo, Mejora = puntos a sumar) pagando escudos
        /// (como WidgetsSliderMejoraItem.GetCosteMejora: puntos x costebasemejoraobjetos x max(1, nivel del atributo /
        /// incrementocostemejoraobjeto)); devuelve el Item.</summary>
        static JToken MejorarObjeto(Peticion p)
        {
            JObject o = AreaEquipacion.BuscarObjeto(p, p.Entero("idmiobjeto", -1));
            if (o == null)
                throw new ErrorJuego(1, "No tienes ese objeto");
            JArray mejoras;
            try { mejoras = JArray.Parse(p.Texto("mejoras", "[]")); }
            catch (Exception) { throw new ErrorJuego(1, "Mejoras mal formadas"); }
            if (!mejoras.OfType<JObject>().Any())
                throw new ErrorJuego(1, "Nada que mejorar");
            JObject inc = Reglas.Objeto(o, "incremento");
            double costeBase = Reglas.Config(p.Estado, "costebasemejoraobjetos");
            int paso = Math.Max(1, Reglas.Config(p.Estado, "incrementocostemejoraobjeto"));
            double coste = 0;
            foreach (JObject m in mejoras.OfType<JObject>())
            {
                string atributo = ((string)m["Atributo"] ?? string.Empty).ToLowerInvariant();
                int mejora = (int?)m["Mejora"] ?? 0;
                if (atributo.Length == 0 || mejora <= 0)
                    throw new ErrorJuego(1, "Mejoras mal formadas");
                coste += Math.Ceiling(mejora * costeBase * Math.Max(1.0, ((int?)inc[atributo] ?? 0) / (double)paso));
            }
            Reglas.Gastar(p, "escudos", (int)coste, Reglas.SinEscudos, "sin_escudos");
            foreach (JObject m in mejoras.OfType<JObject>())
            {
                string atributo = ((string)m["Atributo"]).ToLowerInvariant();
                inc[atributo] = ((int?)inc[atributo] ?? 0) + (int)m["Mejora"];
            }
            return ParaCliente(o);
        }

        /// <summary>Empieza una compra con dinero real de un paquete del catálogo: Tienda.Transaccion {idtransaccion}.</summary>
        static JToken NuevaTransaccion(Peticion p, string catalogo, string recurso)
        {
            string producto = p.Texto("idproducto", string.Empty);
            JObject paquete = Reglas.Lista(Tienda(p), catalogo).OfType<JObject>().FirstOrDefault(c => (string)c["product"] == producto || ((string)c["id"]) == producto);
            // los paquetes de escudos gratis (escudosgratis) no se compran: llevan a la ventana de escudos gratis
            if (paquete == null || ((int?)paquete["escudosgratis"] ?? 0) != 0)
                throw new ErrorJuego(1, "Producto desconocido");
            int id = Reglas.NuevoId(p.Estado);
            Reglas.Lista(p.Estado, "transacciones").Add(new JObject
            {
                ["idtransaccion"] = id,
                ["recurso"] = recurso,
                ["cantidad"] = (int?)paquete["cantidad"] ?? 0,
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

        /// <summary>Cierra una transacción pendiente: con recibo (cifrado con la clave global) y firma correctos
        /// (md5 de deviceuid + recibo + idusuario + clave de firma + estado, como PurchaseManager) da lo comprado, una sola vez.</summary>
        static JToken ValidarCompra(Peticion p)
        {
            JObject t = Transaccion(p);
            if ((string)t["estado"] != "pendiente")
                throw new ErrorJuego(1, "Transacción ya cerrada");
            string recibo = Reglas.Descifrar(p.Texto("recibo"), Reglas.ClaveGlobal(p.Estado));
            if (string.IsNullOrEmpty(recibo))
                throw new ErrorJuego(1, "Falta el recibo");
            string firma = Reglas.Md5(p.DeviceUid + recibo + Reglas.IdUsuario(p.Estado) + ClaveFirma + p.Texto("estado", string.Empty));
            if (firma != p.Texto("firma") || p.Texto("estado") != "1")
                throw new ErrorJuego(1, "Recibo no válido");
            t["recibo"] = recibo;
            t["estado"] = "validada";
            Reglas.Sumar(p.Estado, (string)t["recurso"], (int?)t["cantidad"] ?? 0);
            return null;
        }

        /// <summary>Clave de firma de las compras que comparte el cliente (PurchaseManager).</summary>
        const string ClaveFirma = "YOUR_SIGNATURE_KEY";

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
