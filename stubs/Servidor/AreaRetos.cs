// Stand-in for the game's server: 1-vs-1 challenges (retos/*: UtilidadesRedRetos) and the match rules
// shared by challenges, leagues, cup, career boss and World Cup: the match script the client plays
// (Retos.StatusGetPartido), the check of the signed result (GUIJugarReto.CalcularResultadoCifrado /
// CalcularFirmaCifrada) and the reward the score gives.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaRetos
    {
        /// <summary>Resultado o firma que no cuadran con lo que manda el cliente.</summary>
        public const int FirmaIncorrecta = 20;
        /// <summary>Partido desconocido o ya resuelto.</summary>
        public const int PartidoDesconocido = 21;
        public const int SinTickets = 7;
        public const int SinEnergia = 6;

        // Campos de Retos.Rival (lo demás del rival es su DetalleRival).
        static readonly string[] CamposRival = { "idjuego", "idusuario", "nombre", "nivel", "posicion", "datosbaseequipo", "niveldesafio" };

        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("retos/getRivales", GetRivales);
            s.Registrar("retos/getRival", GetRival);
            s.Registrar("retos/getPartido", GetPartido);
            s.Registrar("retos/setPartido", SetPartido);
        }

        #region Rivales
        /// <summary>Retos.Rival (solo sus campos) de un rival del estado.</summary>
        public static JObject Rival(JObject r)
        {
            JObject o = new JObject();
            foreach (string c in CamposRival)
                o[c] = r[c]?.DeepClone();
            return o;
        }

        /// <summary>Retos.DetalleRival de un rival del estado (fisico, habilidades, equipacion, equipacionoficial, imágenes).</summary>
        public static JObject Detalle(JObject r)
        {
            return new JObject
            {
                ["fisico"] = r["fisico"]?.DeepClone(),
                ["habilidades"] = r["habilidades"]?.DeepClone(),
                ["equipacion"] = r["equipacion"]?.DeepClone() ?? new JObject(),
                ["equipacionoficial"] = r["equipacionoficial"]?.DeepClone() ?? new JObject(),
                ["imagenlow"] = r["imagenlow"]?.DeepClone(),
                ["imagenultralow"] = r["imagenultralow"]?.DeepClone(),
                ["cdn"] = null,
                ["niveldesafio"] = (int?)r["niveldesafio"] ?? 0
            };
        }

        static JObject RivalPedido(Peticion p)
        {
            int id = p.Entero("idrival", -1);
            JObject r = Reglas.Lista(p.Estado, "rivales").OfType<JObject>().FirstOrDefault(x => (int?)x["idusuario"] == id)
                // Un fan del jugador también se puede retar (desde la pantalla de fans)
                ?? Reglas.Lista(Reglas.Objeto(p.Estado, "fans"), "fans").OfType<JObject>().FirstOrDefault(x => (int?)x["idusuario"] == id);
            if (r == null)
                throw new ErrorJuego(1, "Rival desconocido");
            return r;
        }

        /// <summary>ListaRivales {rivales}: los rivales del estado, ordenados por nivel.</summary>
        static JToken GetRivales(Peticion p)
        {
            return new JObject
            {
                ["rivales"] = new JArray(Reglas.Lista(p.Estado, "rivales").OfType<JObject>()
                    .OrderBy(r => (int?)r["nivel"] ?? 0).Select(Rival))
            };
        }

        static JToken GetRival(Peticion p)
        {
            return Detalle(RivalPedido(p));
        }

        /// <summary>Un reto cuesta config.costeticketsretos tickets (sin tickets: código 7).</summary>
        static JToken GetPartido(Peticion p)
        {
            JObject r = RivalPedido(p);
            Reglas.Gastar(p, "ticketsactual", Reglas.Config(p.Estado, "costeticketsretos", 1), SinTickets, "sin_tickets");
            JObject partido = NuevoPartido(p, "reto", r, null);
            partido["misionesactualizadas"] = Reglas.AvanzarMisiones(p.Estado, "jugarreto");
            return partido;
        }

        /// <summary>Resuelve el reto: la recompensa sale del marcador firmado. Un reto ganado suma una victoria a los torneos abiertos.</summary>
        static JToken SetPartido(Peticion p)
        {
            Resultado res = LeerResultado(p, "reto", p.Entero("idpartido", -1));
            JObject rec = Recompensa(p, res, 1f);
            if (res.Gana)
                AreaTorneos.SumarVictoria(p);
            return rec;
        }
        #endregion

        #region Partido
        /// <summary>Marcador de un partido firmado por el cliente.</summary>
        public class Resultado
        {
            public JObject Partido;
            public int GolesFavor, GolesContra, PenaltisFavor, PenaltisContra, Ganadas, Perdidas;
            public bool BalonOlla;
            public bool Gana { get { return GolesFavor > GolesContra || (GolesFavor == GolesContra && PenaltisFavor > PenaltisContra); } }
            public bool Empata { get { return GolesFavor == GolesContra && PenaltisFavor == PenaltisContra; } }
        }

        static JArray Encurso(Peticion p)
        {
            return Reglas.Lista(p.Estado, "partidosencurso");
        }

        /// <summary>Crea el guion del partido (Retos.StatusGetPartido) y lo apunta como en curso con el rival
        /// (su idusuario entra en la firma). reglaspartido: acciones, minutos, escudosolla, probabilidadolla.</summary>
        public static JObject NuevoPartido(Peticion p, string tipo, JObject rival, JObject datos)
        {
            JObject rp = p.Estado["reglas"]?["partido"] as JObject ?? new JObject();
            int id = Reglas.NuevoId(p.Estado);
            int idrival = (int?)rival["idusuario"] ?? 0;
            // Solo un partido en curso por tipo: el nuevo sustituye al abandonado.
            foreach (JObject viejo in Encurso(p).OfType<JObject>().Where(x => (string)x["tipo"] == tipo).ToList())
                viejo.Remove();
            JObject enCurso = new JObject { ["idpartido"] = id, ["tipo"] = tipo, ["idrival"] = idrival, ["inicio"] = p.Ahora };
            if (datos != null)
                foreach (JProperty d in datos.Properties())
                    enCurso[d.Name] = d.Value.DeepClone();
            Encurso(p).Add(enCurso);

            JArray jugadas = p.Estado["config"]?["jugadas"] as JArray ?? new JArray();
            JObject habRival = rival["habilidades"] as JObject ?? new JObject();
            JObject habMias = Reglas.Objeto(p.Estado, "habilidades");
            int acciones = (int?)rp["acciones"] ?? 6;
            Random azar = new Random(id);
            // Si la acción (o la falta) acaba en gol, el cliente enseña esta línea (afavor / encontra; $1 = quien marca)
            Func<int, JObject> lineaGol = minuto => new JObject { ["minuto"] = minuto, ["gol"] = true, ["afavor"] = "¡Gol de $1!", ["encontra"] = "¡Gol del rival!" };
            JArray lineas = new JArray
            {
                new JObject { ["minuto"] = 1, ["zona"] = 2, ["textofijo"] = (string)rp["textoinicio"] ?? "¡Empieza el partido!" }
            };
            for (int i = 0; i < acciones; i++)
            {
                int minuto = 5 + i * 80 / Math.Max(1, acciones);
                JObject j1 = jugadas.Count > 0 ? (JObject)jugadas[(2 * i) % jugadas.Count] : new JObject { ["idjugada"] = 1 };
                JObject j2 = jugadas.Count > 0 ? (JObject)jugadas[(2 * i + 1) % jugadas.Count] : new JObject { ["idjugada"] = 2 };
                bool ataco = i % 2 == 0;
                string hab = ataco ? "ataque" : "defensa", habContra = ataco ? "defensa" : "ataque";
                lineas.Add(new JObject
                {
                    ["minuto"] = minuto,
                    ["zona"] = azar.Next(1, 4),
                    ["textofijo"] = ataco ? "¡Ocasión!" : "¡Te atacan!",
                    ["acciones"] = new JObject
                    {
                        ["jugador11"] = (float?)habMias[hab] ?? 10f,
                        ["jugador12"] = (float?)habMias["tecnica"] ?? 10f,
                        ["jugador21"] = (float?)habRival[habContra] ?? 10f,
                        ["jugador22"] = (float?)habRival["velocidad"] ?? 10f,
                        ["idjugada1"] = new JObject { ["idjugada"] = j1["idjugada"], ["nombre"] = j1["escena"] },
                        ["idjugada2"] = new JObject { ["idjugada"] = j2["idjugada"], ["nombre"] = j2["escena"] }
                    },
                    ["afavor"] = ataco ? "¡Ocasión!" : null,
                    ["encontra"] = ataco ? null : "¡Te atacan!",
                    ["companero"] = "Compañero",
                    ["rival"] = (string)rival["nombre"]
                });
                lineas.Add(lineaGol(minuto));
            }
            // Jugadas especiales (LineaEspecial.tipo: 1 penalti, 2 falta, 3 córner): tiempos de las barras, precisión
            // mínima de cada una y probabilidad de gol si se acierta. Cuanto más supera el jugador al rival (su ataque a la
            // defensa rival en la fuerza, su técnica a la velocidad rival en la puntería), más lentas las barras y menos pide
            Func<string, string, float> ventaja = (mia, suya) => ((float?)habMias[mia] ?? 10f) - ((float?)habRival[suya] ?? 10f);
            float fuerza = ventaja("ataque", "defensa"), punteria = ventaja("tecnica", "velocidad");
            JArray especiales = rp["especiales"] as JArray ?? new JArray(2, 3, 1);
            for (int i = 0; i < especiales.Count; i++)
            {
                lineas.Add(new JObject
                {
                    ["minuto"] = 82 + 2 * i,
                    ["zona"] = 2,
                    ["especial"] = new JObject
                    {
                        ["tipo"] = (int)especiales[i],
                        ["tiempos"] = new JArray(Math.Clamp(1f + fuerza / 20f, 0.5f, 2f), Math.Clamp(1f + punteria / 20f, 0.5f, 2f)),
                        ["precisiones"] = new JArray(Math.Clamp(50f - 2f * fuerza, 20f, 80f), Math.Clamp(50f - 2f * punteria, 20f, 80f)),
                        ["probabilidadgol"] = (float?)rp["probabilidadgolespecial"] ?? 60f
                    }
                });
                // Tras la falta, como tras una acción, la línea del gol: el cliente ya enseñó el suyo y la salta
                if ((int)especiales[i] == 2)
                    lineas.Add(lineaGol(82 + 2 * i));
            }
            enCurso["jugables"] = acciones + especiales.Count;
            lineas.Add(new JObject { ["minuto"] = 90, ["zona"] = 2, ["textofijo"] = (string)rp["textofinal"] ?? "¡Final del partido!" });

            JObject cuenta = Reglas.Objeto(p.Estado, "cuenta");
            return new JObject
            {
                ["error"] = 0,
                ["idpartido"] = id,
                ["escudosolla"] = (int?)rp["escudosolla"] ?? 2,
                ["segundosolla"] = (int?)rp["segundosolla"] ?? 10,
                ["penaltis"] = (int?)rp["penaltis"] ?? 1,
                ["precision"] = (int?)rp["precision"] ?? 0,
                ["precisionpenalty"] = (int?)rp["precisionpenalty"] ?? 75,
                ["tiempopenalty"] = (float?)rp["tiempopenalty"] ?? 1f,
                ["probabilidadolla"] = (int?)rp["probabilidadolla"] ?? 50,
                ["partido"] = lineas,
                ["alineacion"] = new JArray(
                    new JObject { ["nombre"] = (string)cuenta["nombreusuario"], ["numero"] = (int?)p.Estado["fisico"]?["dorsal"] ?? 9, ["portero"] = 0, ["posicion"] = (int?)cuenta["idposicion"] ?? 1 },
                    new JObject { ["nombre"] = "Portero", ["numero"] = 1, ["portero"] = 1, ["posicion"] = 0 }),
                ["detallesactualizados"] = Detalle(rival),
                ["misionesactualizadas"] = new JArray()
            };
        }

        /// <summary>Comprueba el resultado que manda el cliente y quita el partido de los en curso.
        /// resultado = Cifrar("idpartido_gf:gc_pf:pc", claveglobal); firma = md5("clave_idrival_idusuario_idpartido_gf:gc_ganadas_perdidas_pf:pc")
        /// con ganadas/perdidas de las acciones (DataSetPartido). idpartido &lt; 0: el partido en curso de ese tipo.
        /// Si algo no cuadra: ErrorJuego FirmaIncorrecta (el partido sigue en curso para un reintento bien firmado).</summary>
        public static Resultado LeerResultado(Peticion p, string tipo, int idpartido)
        {
            JObject partido = Encurso(p).OfType<JObject>().FirstOrDefault(x => (string)x["tipo"] == tipo && (idpartido < 0 || (int?)x["idpartido"] == idpartido));
            if (partido == null)
                throw new ErrorJuego(PartidoDesconocido, "Ese partido no está en juego");
            int id = (int)partido["idpartido"];
            string clave = Reglas.ClaveGlobal(p.Estado);

            JObject acciones;
            try { acciones = JObject.Parse(p.Texto("acciones", "{}")); }
            catch (Exception) { acciones = null; }
            string texto = Reglas.Descifrar(p.Texto("resultado", string.Empty), clave);
            string[] partes = texto.Split('_');
            int gf, gc, pf, pc;
            if (acciones == null || partes.Length != 3 || partes[0] != id.ToString()
                || !Par(partes[1], out gf, out gc) || !Par(partes[2], out pf, out pc))
                throw new ErrorJuego(FirmaIncorrecta, "Resultado no válido");

            Resultado r = new Resultado
            {
                Partido = partido,
                GolesFavor = gf, GolesContra = gc, PenaltisFavor = pf, PenaltisContra = pc,
                Ganadas = (int?)acciones["ganadas"] ?? 0,
                Perdidas = (int?)acciones["perdidas"] ?? 0,
                BalonOlla = p.Entero("balonalaolla") == 1
            };
            string firma = Reglas.Md5(string.Format("{0}_{1}_{2}_{7}_{3}:{4}_{5}_{6}_{8}:{9}", clave, (int?)partido["idrival"] ?? 0,
                Reglas.IdUsuario(p.Estado), gf, gc, r.Ganadas, r.Perdidas, id, pf, pc));
            // Como mucho un gol por jugada (acciones y especiales), el balón a la olla y una revancha del rival
            int maxGoles = ((int?)partido["jugables"] ?? ((int?)p.Estado["reglas"]?["partido"]?["acciones"] ?? 6)) + 2;
            if (!string.Equals(firma, p.Texto("firma", string.Empty), StringComparison.OrdinalIgnoreCase)
                || gf > maxGoles || gc > maxGoles || ((int?)acciones["golesfavor"] ?? gf) != gf || ((int?)acciones["golescontra"] ?? gc) != gc)
                throw new ErrorJuego(FirmaIncorrecta, "Firma del partido no válida");

            if (r.BalonOlla)
                Reglas.Gastar(p, "escudos", (int?)p.Estado["reglas"]?["partido"]?["escudosolla"] ?? 2, Reglas.SinEscudos, "sin_escudos");
            partido.Remove();
            return r;
        }

        static bool Par(string t, out int a, out int b)
        {
            a = b = 0;
            string[] x = t.Split(':');
            return x.Length == 2 && int.TryParse(x[0], out a) && int.TryParse(x[1], out b) && a >= 0 && b >= 0;
        }

        /// <summary>Regla de recompensa (reglas.partido): créditos y fama según gane (creditosvictoria/famavictoria),
        /// empate o pierda, más creditosgol por cada gol a favor; todo por el factor del tipo de partido.
        /// Da la recompensa y devuelve Retos.RecompensaPartidoBase {creditos, fama, nivel, misionesactualizadas, nuevashabilidades}.</summary>
        public static JObject Recompensa(Peticion p, Resultado r, float factor)
        {
            JObject rp = p.Estado["reglas"]?["partido"] as JObject ?? new JObject();
            string caso = r.Gana ? "victoria" : r.Empata ? "empate" : "derrota";
            int creditos = (int)(((int?)rp["creditos" + caso] ?? 0) * factor) + r.GolesFavor * ((int?)rp["creditosgol"] ?? 0);
            int fama = (int)(((int?)rp["fama" + caso] ?? 0) * factor);
            Reglas.DarRecompensa(p, new JObject { ["creditos"] = creditos, ["fama"] = fama });
            JArray misiones = Reglas.AvanzarMisiones(p.Estado, "jugarpartido");
            if (r.Gana)
                misiones.Merge(Reglas.AvanzarMisiones(p.Estado, "ganarpartido"));
            return new JObject
            {
                ["creditos"] = creditos,
                ["fama"] = fama,
                ["nivel"] = Reglas.Recursos(p.Estado, p.Ahora)["nivel"],
                ["misionesactualizadas"] = misiones,
                ["nuevashabilidades"] = null
            };
        }
        #endregion
    }
}
