// Stand-in for the support desk (Zendesk mobile API, requests/mobile_api/create) the client's support screen posts
// to: records the ticket in the player's state and answers as that API does ({error, message} on failure).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaSoporte
    {
        /// <summary>Ruta del formulario de soporte en este servidor.</summary>
        public const string Ruta = "/soporte/requests/mobile_api/create";

        /// <summary>Crea el ticket (email, subject, description, set_tags, via_id) en "ticketssoporte"; sin email o
        /// sin descripción contesta el error de la API.</summary>
        public static string Crear(ServidorJuego s, Dictionary<string, string> campos)
        {
            string email, asunto, descripcion, etiquetas, via;
            campos.TryGetValue("email", out email);
            campos.TryGetValue("subject", out asunto);
            campos.TryGetValue("description", out descripcion);
            campos.TryGetValue("set_tags", out etiquetas);
            campos.TryGetValue("via_id", out via);
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(descripcion))
                return new JObject { ["error"] = "InvalidRequest", ["message"] = "email and description are required" }.ToString(Formatting.None);

            lock (s.Cerrojo)
            {
                JArray tickets = Reglas.Lista(s.Estado, "ticketssoporte");
                int id = Reglas.NuevoId(s.Estado);
                tickets.Add(new JObject
                {
                    ["id"] = id,
                    ["email"] = email,
                    ["subject"] = asunto ?? string.Empty,
                    ["description"] = descripcion,
                    ["set_tags"] = Uri.UnescapeDataString(etiquetas ?? string.Empty),
                    ["via_id"] = via,
                    ["fecha"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                });
                return new JObject { ["id"] = id, ["message"] = "created" }.ToString(Formatting.None);
            }
        }
    }
}
