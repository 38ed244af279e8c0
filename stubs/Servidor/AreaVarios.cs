// Stand-in for the game's server: news, properties (house, car...), fans and gifts, coupons and video
// rewards (noticias/*, propiedadesgame/*, fans/*, cupones/*, recompensas/*).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaVarios
    {
        static readonly string[] Tipos = { "casa", "jardin", "patio", "vehiculo" };

        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("noticias/getNoticias", p => p.Estado["noticias"]?.DeepClone());
            s.Registrar("propiedadesgame/getListado", Propiedades);
            s.Registrar("propiedadesgame/setComprar", ComprarPropiedad);
            s.Registrar("propiedadesgame/setSkin", CambiarPropiedad);
            s.Registrar("fans/getFans", p => Reglas.Objeto(p.Estado, "fans").DeepClone());
            s.Registrar("fans/setMarcarFavorito", MarcarFavorito);
            s.Registrar("fans/setBorrarFan", BorrarFan);
            s.Registrar("fans/setAgregarAmigo", AgregarFan);
            s.Registrar("fans/setEnviarInvitacion", Invitar);
            s.Registrar("fans/getRegalos", p => new JObject { ["listado"] = Reglas.Lista(p.Estado, "regalos").DeepClone() });
            s.Registrar("fans/setRecogerRegalo", RecogerRegalo);
            s.Registrar("cupones/setComprobarCupon", Cupon);
            s.Registrar("recompensas/setRecompensaVideo", RecompensaVideo);
        }

        #region Propiedades
        static JObject Props(Peticion p)
        {
            return Reglas.Objeto(p.Estado, "propiedades");
        }

        static string Campo(string tipo)
        {
            return "id" + tipo;
        }

        /// <summary>PropiedadesJugador {propiedades, actuales, skins}.</summary>
        public static JToken Propiedades(Peticion p)
        {
            JObject pr = Props(p);
            return new JObject
            {
                ["propiedades"] = Reglas.Lista(pr, "propiedades").DeepClone(),
                ["actuales"] = Reglas.Objeto(pr, "actuales").DeepClone(),
                ["skins"] = Reglas.Objeto(pr, "skins").DeepClone()
            };
        }

        /// <summary>Moral (energía) extra que dan las propiedades actuales.</summary>
        public static int MoralExtra(Peticion p)
        {
            JObject act = Reglas.Objeto(Props(p), "actuales");
            return Reglas.Lista(Props(p), "propiedades").OfType<JObject>()
                .Where(x => Tipos.Any(t => (string)x["tipo"] == t && (int?)act[Campo(t)] == (int?)x["idpropiedad"]))
                .Sum(x => (int?)x["energia"] ?? 0);
        }

        static JObject PropiedadPedida(Peticion p)
        {
            int id = p.Entero("idpropiedad", -1);
            JObject x = Reglas.Lista(Props(p), "propiedades").OfType<JObject>().FirstOrDefault(o => (int?)o["idpropiedad"] == id);
            if (x == null)
                throw new ErrorJuego(1, "Propiedad desconocida");
            return x;
        }

        /// <summary>Compra una propiedad (escudos: código 4; créditos: código 5) y pasa a ser la actual y la que se ve.</summary>
        static JToken ComprarPropiedad(Peticion p)
        {
            JObject x = PropiedadPedida(p);
            JArray compradas = Reglas.Lista(Props(p), "compradas");
            if (compradas.Any(t => (int)t == (int)x["idpropiedad"]))
            {
                JObject m = Reglas.Mensaje(p.Estado, "objeto_ya_comprado");
                throw new ErrorJuego(Reglas.YaPoseido, (string)m["mensaje"], (string)m["titulo"]);
            }
            JObject r = Reglas.Objeto(p.Estado, "recursos");
            Reglas.Recursos(p.Estado, p.Ahora);
            int escudos = (int?)x["escudos"] ?? 0, creditos = (int?)x["creditos"] ?? 0;
            if (Reglas.Cantidad(p.Estado, "escudos") < escudos)
                Reglas.Gastar(p, "escudos", escudos, Reglas.SinEscudos, "sin_escudos");
            Reglas.Gastar(p, "creditos", creditos, Reglas.SinDinero, "sin_dinero");
            Reglas.Gastar(p, "escudos", escudos, Reglas.SinEscudos, "sin_escudos");
            compradas.Add((int)x["idpropiedad"]);
            string campo = Campo((string)x["tipo"]);
            Reglas.Objeto(Props(p), "actuales")[campo] = x["idpropiedad"];
            Reglas.Objeto(Props(p), "skins")[campo] = x["idpropiedad"];
            r["ticketsmaxima"] = ((int?)r["ticketsmaxima"] ?? 0) + ((int?)x["tickets"] ?? 0);
            return null;
        }

        /// <summary>Cambia la propiedad que se ve por otra ya comprada del mismo tipo.</summary>
        static JToken CambiarPropiedad(Peticion p)
        {
            JObject x = PropiedadPedida(p);
            if (!Reglas.Lista(Props(p), "compradas").Any(t => (int)t == (int)x["idpropiedad"]))
                throw new ErrorJuego(1, "No tienes esa propiedad");
            Reglas.Objeto(Props(p), "skins")[Campo((string)x["tipo"])] = x["idpropiedad"];
            return null;
        }
        #endregion

        #region Fans y regalos
        static JObject FanPedido(Peticion p)
        {
            int id = p.Entero("idfan", -1);
            JObject f = Reglas.Lista(Reglas.Objeto(p.Estado, "fans"), "fans").OfType<JObject>().FirstOrDefault(x => (int?)x["idusuario"] == id);
            if (f == null)
                throw new ErrorJuego(1, "Fan desconocido");
            return f;
        }

        static JToken MarcarFavorito(Peticion p)
        {
            FanPedido(p)["fav"] = p.Entero("favorito");
            return null;
        }

        static JToken BorrarFan(Peticion p)
        {
            FanPedido(p).Remove();
            return null;
        }

        /// <summary>Agrega como fan al jugador con ese código (de "jugadoresconocidos"); ResultadoAgregarFan {nuevofan, objeto, misionesactualizadas}.</summary>
        static JToken AgregarFan(Peticion p)
        {
            string codigo = (p.Texto("codigo") ?? string.Empty).Trim();
            JObject conocido = Reglas.Lista(p.Estado, "jugadoresconocidos").OfType<JObject>().FirstOrDefault(x => (string)x["codigo"] == codigo);
            JObject msg;
            if (conocido == null)
            {
                msg = Reglas.Mensaje(p.Estado, "fan_codigo_invalido");
                throw new ErrorJuego(1, (string)msg["mensaje"], (string)msg["titulo"]);
            }
            JArray fans = Reglas.Lista(Reglas.Objeto(p.Estado, "fans"), "fans");
            if (fans.OfType<JObject>().Any(f => (int?)f["idusuario"] == (int?)conocido["fan"]?["idusuario"]))
            {
                msg = Reglas.Mensaje(p.Estado, "fan_ya_agregado");
                throw new ErrorJuego(2, (string)msg["mensaje"], (string)msg["titulo"]);
            }
            JObject fan = (JObject)conocido["fan"].DeepClone();
            fans.Add(fan);
            // Premio por número de fans: el no entregado que pide justo los fans que ahora tiene; su objeto pasa al jugador
            JObject premio = Reglas.Lista(Reglas.Objeto(p.Estado, "fans"), "premios").OfType<JObject>()
                .FirstOrDefault(x => ((int?)x["entregado"] ?? 0) == 0 && (int?)x["sociosnecesarios"] == fans.Count);
            JObject objeto = null;
            if (premio != null)
            {
                premio["entregado"] = 1;
                if (premio["objeto"] is JObject plantilla)
                    objeto = AreaEquipacion.AnadirObjeto(p, plantilla);
            }
            p.Aviso("fan_agregado");
            return new JObject { ["nuevofan"] = fan.DeepClone(), ["objeto"] = objeto?.DeepClone(), ["misionesactualizadas"] = Reglas.AvanzarMisiones(p.Estado, "agregarfan") };
        }

        static JToken Invitar(Peticion p)
        {
            string email = p.Texto("email", string.Empty);
            if (!email.Contains("@"))
                throw new ErrorJuego(1, "Email no válido");
            Reglas.Lista(p.Estado, "invitaciones").Add(email);
            p.Aviso("invitacion_enviada");
            return null;
        }

        /// <summary>Abre un regalo: da sus créditos o su material; ContenidoRegalo {creditos, material, inventario}.</summary>
        static JToken RecogerRegalo(Peticion p)
        {
            int id = p.Entero("idregalo", -1);
            JObject g = Reglas.Lista(p.Estado, "regalos").OfType<JObject>().FirstOrDefault(x => (int?)x["id"] == id);
            if (g == null)
                throw new ErrorJuego(1, "Regalo desconocido");
            g.Remove();
            JObject contenido = g["contenido"] as JObject ?? new JObject();
            JObject material = contenido["material"] as JObject;
            if (material != null)
                AreaEquipacion.AnadirMaterial(p, material);
            else
                Reglas.Sumar(p.Estado, "creditos", (int?)contenido["creditos"] ?? 0);
            return new JObject
            {
                ["creditos"] = (int?)contenido["creditos"] ?? 0,
                ["material"] = material?.DeepClone(),
                ["inventario"] = material != null ? AreaEquipacion.Inventario(p) : null
            };
        }
        #endregion

        #region Cupones y vídeos
        /// <summary>Canjea un código promocional una vez; devuelve su RecompensaMision.</summary>
        static JToken Cupon(Peticion p)
        {
            string codigo = (p.Texto("cupon") ?? string.Empty).Trim();
            JObject c = Reglas.Lista(p.Estado, "cupones").OfType<JObject>()
                .FirstOrDefault(x => string.Equals((string)x["codigo"], codigo, System.StringComparison.OrdinalIgnoreCase));
            JObject msg;
            if (c == null)
            {
                msg = Reglas.Mensaje(p.Estado, "cupon_invalido");
                throw new ErrorJuego(1, (string)msg["mensaje"], (string)msg["titulo"]);
            }
            if ((bool?)c["usado"] == true)
            {
                msg = Reglas.Mensaje(p.Estado, "cupon_usado");
                throw new ErrorJuego(2, (string)msg["mensaje"], (string)msg["titulo"]);
            }
            c["usado"] = true;
            JObject rec = c["recompensa"] as JObject ?? new JObject();
            Reglas.DarRecompensa(p, rec);
            p.Aviso("cupon_canjeado");
            return rec.DeepClone();
        }

        /// <summary>Premio por ver un vídeo: la energía o los tickets de config.videosrecarga según la clave.</summary>
        static JToken RecompensaVideo(Peticion p)
        {
            string clave = (p.Texto("clave") ?? string.Empty).ToLowerInvariant();
            JObject vr = p.Estado["config"]?["videosrecarga"] as JObject ?? new JObject();
            JObject rec = new JObject();
            if (clave.Contains("ticket"))
                rec["tickets"] = (int?)vr["tickets"] ?? 1;
            else
                rec["energia"] = (int?)vr["energia"] ?? 1;
            Reglas.DarRecompensa(p, rec);
            return rec;
        }
        #endregion
    }
}
