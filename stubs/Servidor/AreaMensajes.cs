// Stand-in for the game's server: the mailbox (mensajes/*) and friends' refill requests (amigos/*):
// the calls of UtilidadesRedMail, on the player's mails kept in the state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaMensajes
    {
        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("mensajes/getMensajes", p => new JObject
            {
                ["mensajes"] = Mensajes(p),
                ["mensajesrecarga"] = Recargas(p)
            });
            s.Registrar("mensajes/setLeido", SetLeido);
            s.Registrar("mensajes/setDelMensaje", SetDelMensaje);
            s.Registrar("mensajes/setBorrarTodos", SetBorrarTodos);
            s.Registrar("amigos/setNuevasSolicitudesRecarga", NuevasSolicitudes);
            s.Registrar("amigos/setProcesarPeticiones", ProcesarPeticiones);
        }

        /// <summary>Los MensajeMail del jugador, del más nuevo al más viejo; "fecha" va como los segundos que
        /// hace que llegó (el cliente la muestra como "hace N días/horas/minutos" y ordena por ella).</summary>
        public static JArray Mensajes(Peticion p)
        {
            return ConAntiguedad(p, Reglas.Lista(p.Estado, "mensajes"));
        }

        /// <summary>Las solicitudes y entregas de recargas de los amigos, con "fecha" como en los mensajes.</summary>
        public static JArray Recargas(Peticion p)
        {
            return ConAntiguedad(p, Reglas.Lista(p.Estado, "mensajesrecarga"));
        }

        static JArray ConAntiguedad(Peticion p, JArray lista)
        {
            return new JArray(lista.OfType<JObject>().OrderByDescending(m => (long?)m["fecha"] ?? 0).Select(m =>
            {
                JObject c = (JObject)m.DeepClone();
                c["fecha"] = Math.Max(0, p.Ahora - ((long?)m["fecha"] ?? p.Ahora));
                return c;
            }));
        }

        static JObject MensajePedido(Peticion p)
        {
            string id = p.Texto("id", string.Empty);
            JObject m = Reglas.Lista(p.Estado, "mensajes").OfType<JObject>().FirstOrDefault(x => (string)x["id"] == id);
            if (m == null)
                throw new ErrorJuego(1, "No existe el mensaje " + id);
            return m;
        }

        static JToken SetLeido(Peticion p)
        {
            JObject m = MensajePedido(p);
            if ((bool?)m["leido"] != true)
            {
                m["leido"] = true;
                Reglas.AvanzarMisiones(p.Estado, "leermail");
            }
            return null;
        }

        static JToken SetDelMensaje(Peticion p)
        {
            MensajePedido(p).Remove();
            return null;
        }

        /// <summary>Borra todos los mensajes (o solo los de la categoría dada).</summary>
        static JToken SetBorrarTodos(Peticion p)
        {
            string cat = p.Texto("categoria");
            JArray l = Reglas.Lista(p.Estado, "mensajes");
            foreach (JObject m in l.OfType<JObject>().Where(m => cat == null || ((int?)m["categoria"])?.ToString() == cat).ToList())
                m.Remove();
            return null;
        }

        /// <summary>Pide recargas a los amigos dados (ids separados por comas); devuelve la credencial de Facebook de la cuenta.</summary>
        static JToken NuevasSolicitudes(Peticion p)
        {
            string ids = p.Texto("identificadores", string.Empty);
            JArray enviadas = Reglas.Lista(p.Estado, "solicitudesenviadas");
            foreach (string id in ids.Split(new[] { ',', '[', ']', '"', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                enviadas.Add(new JObject { ["idfacebook"] = id, ["tipo"] = p.Entero("tiporecarga"), ["fecha"] = p.Ahora });
            return Reglas.Lista(Reglas.Objeto(p.Estado, "cuenta"), "credenciales").OfType<JObject>()
                .FirstOrDefault(c => (string)c["plataforma"] == "facebook")?.DeepClone();
        }

        /// <summary>Atiende solicitudes de amigos (se envían y se quitan) y recoge entregas (dan 1 de su tipo: 1 tickets, 2 energía).</summary>
        static JToken ProcesarPeticiones(Peticion p)
        {
            HashSet<string> solicitudes = Ids(p.Texto("solicitudes"));
            HashSet<string> recogidas = Ids(p.Texto("recogidas"));
            JArray l = Reglas.Lista(p.Estado, "mensajesrecarga");
            Reglas.Recursos(p.Estado, p.Ahora);
            int enviadas = 0, recogidasHechas = 0;
            foreach (JObject m in l.OfType<JObject>().ToList())
            {
                string id = (string)m["id"];
                if (recogidas.Contains(id))
                {
                    recogidasHechas++;
                    int tipo = (int?)m["tipo"] ?? 0;
                    if (tipo == 1)
                        Reglas.Sumar(p.Estado, "ticketsactual", 1);
                    else if (tipo == 2)
                        Reglas.Sumar(p.Estado, "energiaactual", 1);
                    m.Remove();
                }
                else if (solicitudes.Contains(id))
                {
                    enviadas++;
                    m.Remove();
                }
            }
            p.Aviso("recargas_atendidas");
            p.AvisoMensaje = string.Format(p.AvisoMensaje, enviadas, recogidasHechas);
            return null;
        }

        static HashSet<string> Ids(string json)
        {
            HashSet<string> r = new HashSet<string>();
            if (string.IsNullOrEmpty(json))
                return r;
            try
            {
                foreach (JToken t in JArray.Parse(json))
                    r.Add((string)t);
            }
            catch (Exception)
            {
            }
            return r;
        }
    }
}
