// Stand-in for the game's server: the World Cup (WorldCup/*: UtilidadesRedWC) and its chat
// (UtilidadesRedChat). National teams play a round robin, one round every mundial.matchduration
// seconds from the season start (its last mundial.descanso seconds the match is over: results and rewards); the
// player joins a team (without one the World Cup is Disabled for him) and, during its match, plays actions
// (signed like a match, see WorldCup.CalcularFirmaCifrada) that add points to his side; the other
// points come from each team's "fuerza". Goals = points / 10. Rewards: per match, per round and per season.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaMundial
    {
        // WorldCup.StatusType
        const int Desactivado = 0, EsperandoPartido = 1, EnJuego = 2, EsperandoRonda = 4, EsperandoTemporada = 5;

        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("WorldCup/getData", p => Estado(p));
            s.Registrar("WorldCup/refreshMatch", RefreshMatch);
            s.Registrar("WorldCup/getMatch", GetMatch);
            s.Registrar("WorldCup/setMatch", SetMatch);
            s.Registrar("WorldCup/changeNationalTeam", CambiarEquipo);
            s.Registrar("WorldCup/giveMatchReward", p => Premiar(p, "partido"));
            s.Registrar("WorldCup/giveRoundReward", p => Premiar(p, "ronda"));
            s.Registrar("WorldCup/giveSeasonReward", p => Premiar(p, "temporada"));
            s.Registrar("WorldCup/getNationalTeam", p => Seleccion(p, 1));
            s.Registrar("WorldCup/getNationalTeamOnPage", p => Seleccion(p, Math.Max(1, p.Entero("page", 1))));
            s.Registrar("WorldCup/refreshRound", RefreshRound);
            s.Registrar("WorldCup/addChatMessage", EscribirChat);
            s.Registrar("WorldCup/getChatMessages", LeerChat);
            s.Registrar("WorldCup/getChatMessageTimeConfig", p => new JObject { ["tiempo"] = (int?)Datos(p)["chattiempo"] ?? 10 });
            s.Registrar("WorldCup/getChatRefreshTimeConfig", p => new JObject { ["tiempo"] = (int?)Datos(p)["chatrefresco"] ?? 5 });
        }

        #region Tiempo y calendario
        /// <summary>El mundial del estado con la temporada al día: pasada la última ronda y una de espera, empieza otra.</summary>
        static JObject Datos(Peticion p)
        {
            JObject m = Reglas.Objeto(p.Estado, "mundial");
            long inicio = (long?)m["inicio"] ?? 0;
            if (inicio <= 0 || inicio > p.Ahora)
                m["inicio"] = inicio = p.Ahora;
            long duracion = Duracion(m);
            long finTemporada = inicio + (Rondas(m) + 1) * duracion;
            if (p.Ahora >= finTemporada)
            {
                m["seasonid"] = ((int?)m["seasonid"] ?? 1) + 1;
                m["inicio"] = p.Ahora;
                m["puntos"] = new JObject();
                m["cobrados"] = new JArray();
            }
            return m;
        }

        static long Duracion(JObject m)
        {
            return Math.Max(1, (long?)m["matchduration"] ?? 600);
        }

        /// <summary>Segundos del final de cada ronda en que el partido ya ha acabado (resultado y premios).</summary>
        static long Descanso(JObject m)
        {
            return Math.Max(0, Math.Min(Duracion(m) - 1, (long?)m["descanso"] ?? Duracion(m) / 6));
        }

        static long Juego(JObject m)
        {
            return Duracion(m) - Descanso(m);
        }

        /// <summary>Rondas ya jugadas: las anteriores a la actual, y la actual si ya está en su descanso.</summary>
        static int RondasAcabadas(Peticion p, JObject m)
        {
            int r = RondaActual(p, m);
            if (r > Rondas(m))
                return Rondas(m);
            return r - 1 + (EnDescanso(p, m) ? 1 : 0);
        }

        static bool EnDescanso(Peticion p, JObject m)
        {
            int r = RondaActual(p, m);
            return r <= Rondas(m) && p.Ahora >= FinRonda(m, r) - Descanso(m);
        }

        static List<int> Ids(JObject m)
        {
            return Reglas.Lista(m, "equipos").OfType<JObject>().Select(e => (int)e["idteam"]).ToList();
        }

        static int Rondas(JObject m)
        {
            int n = Ids(m).Count;
            return Math.Max(1, n % 2 == 0 ? n - 1 : n);
        }

        /// <summary>Ronda en juego (1..Rondas), o Rondas+1 si la temporada ha acabado.</summary>
        static int RondaActual(Peticion p, JObject m)
        {
            return (int)Math.Min(Rondas(m) + 1, (p.Ahora - (long)m["inicio"]) / Duracion(m) + 1);
        }

        static long FinRonda(JObject m, int ronda)
        {
            return (long)m["inicio"] + ronda * Duracion(m);
        }

        /// <summary>Cruces de la ronda (1..): método del círculo sobre los equipos.</summary>
        static List<int[]> Cruces(JObject m, int ronda)
        {
            List<int> ids = Ids(m);
            if (ids.Count % 2 == 1)
                ids.Add(-1);
            int n = ids.Count;
            for (int r = 1; r < ronda; r++)
            {
                ids.Insert(1, ids[n - 1]);
                ids.RemoveAt(n);
            }
            List<int[]> l = new List<int[]>();
            for (int k = 0; k < n / 2; k++)
                if (ids[k] >= 0 && ids[n - 1 - k] >= 0)
                    l.Add(new[] { ids[k], ids[n - 1 - k] });
            return l;
        }

        static int IdPartido(JObject m, int ronda, int idteam1)
        {
            return ((int?)m["seasonid"] ?? 1) * 10000 + ronda * 100 + idteam1;
        }

        /// <summary>Puntos de un equipo en una ronda: fuerza × minutos jugados de la ronda + los que sumen los jugadores.</summary>
        static int Puntos(Peticion p, JObject m, int ronda, int idteam)
        {
            JObject e = Reglas.Lista(m, "equipos").OfType<JObject>().FirstOrDefault(x => (int)x["idteam"] == idteam);
            long jugado = Math.Max(0, Math.Min(Juego(m), p.Ahora - FinRonda(m, ronda - 1)));
            int base_ = (int)(((int?)e?["fuerza"] ?? 1) * jugado * 30 / Juego(m));
            return base_ + ((int?)m["puntos"]?[ronda.ToString()]?[idteam.ToString()] ?? 0);
        }

        static JObject MatchInfo(Peticion p, JObject m, int ronda, int[] c)
        {
            int p1 = Puntos(p, m, ronda, c[0]), p2 = Puntos(p, m, ronda, c[1]);
            bool acabado = ronda <= RondasAcabadas(p, m);
            return new JObject
            {
                ["idteam1"] = c[0], ["idteam2"] = c[1], ["points1"] = p1, ["points2"] = p2, ["goals1"] = p1 / 10, ["goals2"] = p2 / 10,
                ["status"] = acabado ? EsperandoRonda : EnJuego,
                ["timeleft"] = acabado ? 0 : FinRonda(m, ronda) - Descanso(m) - p.Ahora
            };
        }

        static int[] CruceMio(JObject m, int ronda)
        {
            int mio = (int?)m["teamid"] ?? 0;
            return Cruces(m, ronda).FirstOrDefault(c => c[0] == mio || c[1] == mio);
        }

        static int Status(Peticion p, JObject m)
        {
            if (RondaActual(p, m) > Rondas(m))
                return EsperandoTemporada;
            if (((int?)m["teamid"] ?? 0) == 0)
                return Desactivado;
            if (CruceMio(m, RondaActual(p, m)) == null)
                return EsperandoPartido;
            return EnDescanso(p, m) ? EsperandoRonda : EnJuego;
        }

        static long TiempoRestante(Peticion p, JObject m)
        {
            int r = RondaActual(p, m);
            if (r > Rondas(m))
                return FinRonda(m, Rondas(m) + 1) - p.Ahora;
            return EnDescanso(p, m) ? FinRonda(m, r) - p.Ahora : FinRonda(m, r) - Descanso(m) - p.Ahora;
        }
        #endregion

        #region Vista
        /// <summary>WorldCup.Match del jugador en la ronda actual (null sin equipo o sin partido).</summary>
        static JObject Match(Peticion p, JObject m)
        {
            int ronda = Math.Min(RondaActual(p, m), Rondas(m));
            int[] c = CruceMio(m, ronda);
            if (c == null)
                return null;
            JObject info = MatchInfo(p, m, ronda, c);
            string nombre = (string)p.Estado["cuenta"]?["nombreusuario"];
            int mios = (int?)m["puntosjugador"]?[IdPartido(m, ronda, c[0]).ToString()] ?? 0;
            JArray ranking = new JArray();
            ranking.Add(new JArray(nombre, (string)Reglas.Recursos(p.Estado, p.Ahora)["nivel"], Reglas.IdUsuario(p.Estado).ToString(), mios.ToString(), "1"));
            bool local = c[0] == (int)m["teamid"];
            return new JObject
            {
                ["idmatch"] = IdPartido(m, ronda, c[0]),
                ["idteam1"] = c[0], ["idteam2"] = c[1],
                ["points1"] = info["points1"], ["points2"] = info["points2"], ["goals1"] = info["goals1"], ["goals2"] = info["goals2"],
                ["tickets"] = (int?)m["ticketsaccion"] ?? 0,
                ["ranking1"] = local ? ranking : new JArray(),
                ["ranking2"] = local ? new JArray() : ranking
            };
        }

        /// <summary>TeamRanking[]: liga de los equipos con los partidos acabados (3 puntos ganar, 1 empatar); lastposition es
        /// el puesto antes de la última ronda acabada (0 si no hay ninguna).</summary>
        static JArray Clasificacion(Peticion p, JObject m)
        {
            int acabadas = RondasAcabadas(p, m);
            JArray tabla = Clasificacion(p, m, acabadas);
            Dictionary<int, int> antes = acabadas < 1 ? null
                : Clasificacion(p, m, acabadas - 1).OfType<JObject>().ToDictionary(x => (int)x["idteam"], x => (int)x["position"]);
            foreach (JObject e in tabla.OfType<JObject>())
                e["lastposition"] = antes == null ? 0 : antes[(int)e["idteam"]];
            return tabla;
        }

        static JArray Clasificacion(Peticion p, JObject m, int rondas)
        {
            Dictionary<int, JObject> t = new Dictionary<int, JObject>();
            bool gratis = ((int?)m["teamid"] ?? 0) == 0;
            foreach (JObject e in Reglas.Lista(m, "equipos").OfType<JObject>())
                t[(int)e["idteam"]] = new JObject
                {
                    ["freechange"] = gratis, ["idteam"] = e["idteam"], ["members"] = ((int?)e["miembros"] ?? 0) + ((int?)m["teamid"] == (int)e["idteam"] ? 1 : 0),
                    ["points"] = 0, ["lastposition"] = 0, ["position"] = 0, ["pj"] = 0, ["pg"] = 0, ["pe"] = 0, ["pp"] = 0,
                    ["changecost"] = gratis ? 0 : (int?)m["changecost"] ?? 0, ["datosbaseequipo"] = e["datosbaseequipo"]?.DeepClone()
                };
            for (int r = 1; r <= rondas; r++)
                foreach (int[] c in Cruces(m, r))
                {
                    int g1 = Puntos(p, m, r, c[0]) / 10, g2 = Puntos(p, m, r, c[1]) / 10;
                    Anotar(t[c[0]], g1, g2);
                    Anotar(t[c[1]], g2, g1);
                }
            List<JObject> orden = t.Values.OrderByDescending(x => (int)x["points"]).ThenBy(x => (int)x["idteam"]).ToList();
            for (int i = 0; i < orden.Count; i++)
                orden[i]["position"] = i + 1;
            return new JArray(orden);
        }

        /// <summary>Selección revelación: la que más puestos ha subido en la última ronda acabada (0 si ninguna ha subido).</summary>
        static int Revelacion(JArray tabla)
        {
            JObject mejor = tabla.OfType<JObject>().Where(x => (int)x["lastposition"] > 0 && (int)x["lastposition"] > (int)x["position"])
                .OrderByDescending(x => (int)x["lastposition"] - (int)x["position"]).ThenBy(x => (int)x["position"]).FirstOrDefault();
            return mejor == null ? 0 : (int)mejor["idteam"];
        }

        /// <summary>Balón de oro (GoldenBallPlayer): el jugador, si ha sumado puntos en las jugadas de esta temporada.</summary>
        static JObject BalonDeOro(Peticion p, JObject m)
        {
            int temporada = (int?)m["seasonid"] ?? 1;
            int puntos = (m["puntosjugador"] as JObject)?.Properties().Where(x => int.Parse(x.Name) / 10000 == temporada).Sum(x => (int)x.Value) ?? 0;
            if (puntos <= 0 || ((int?)m["teamid"] ?? 0) == 0)
                return null;
            return new JObject
            {
                ["name"] = p.Estado["cuenta"]?["nombreusuario"], ["iduser"] = Reglas.IdUsuario(p.Estado).ToString(),
                ["idteam"] = m["teamid"], ["points"] = puntos, ["physical"] = p.Estado["fisico"]?.DeepClone()
            };
        }

        static void Anotar(JObject e, int favor, int contra)
        {
            e["pj"] = (int)e["pj"] + 1;
            string campo = favor > contra ? "pg" : favor == contra ? "pe" : "pp";
            e[campo] = (int)e[campo] + 1;
            e["points"] = (int)e["points"] + (favor > contra ? 3 : favor == contra ? 1 : 0);
        }

        /// <summary>WorldCup.WorldCupStatus.</summary>
        static JObject Estado(Peticion p)
        {
            JObject m = Datos(p);
            int ronda = RondaActual(p, m);
            JArray tabla = Clasificacion(p, m);
            JArray rondas = new JArray();
            for (int r = 1; r <= Math.Min(ronda, Rondas(m)); r++)
                rondas.Add(new JObject { ["idround"] = r, ["matches"] = new JArray(Cruces(m, r).Select(c => MatchInfo(p, m, r, c))) });
            return new JObject
            {
                ["seasonid"] = (int?)m["seasonid"] ?? 1,
                ["matchduration"] = Duracion(m),
                ["status"] = Status(p, m),
                ["timeleft"] = TiempoRestante(p, m),
                ["seasontimeleft"] = Math.Max(0, FinRonda(m, Rondas(m)) - p.Ahora),
                ["starttimestamp"] = (long)m["inicio"],
                ["teamid"] = (int?)m["teamid"] ?? 0,
                ["match"] = Match(p, m),
                ["ranking"] = tabla,
                ["rewards"] = m["premiostemporada"]?.DeepClone() ?? new JArray(),
                ["yourseasonreward"] = Pendiente(p, m, "temporada"),
                ["yourmatchreward"] = Pendiente(p, m, "partido"),
                ["yourroundreward"] = Pendiente(p, m, "ronda"),
                ["changefree"] = ((int?)m["teamid"] ?? 0) == 0,
                ["revelationteam"] = Revelacion(tabla),
                ["goldenball"] = BalonDeOro(p, m),
                ["currentround"] = Math.Min(ronda, Rondas(m)),
                ["totalrounds"] = Rondas(m),
                ["rounds"] = rondas
            };
        }
        #endregion

        #region Premios
        /// <summary>Premio pendiente (RecompensaMision) de cada clase. Regla: partido = reglas del mundial premiopartido{victoria,empate,derrota}
        /// por el último partido acabado del equipo del jugador; ronda = premioronda si su equipo va primero al acabar la ronda;
        /// temporada = premiotemporada[posición-1] al acabar la temporada. Cada uno se cobra una vez.</summary>
        static JObject Pendiente(Peticion p, JObject m, string clase)
        {
            int mio = (int?)m["teamid"] ?? 0;
            int ronda = RondasAcabadas(p, m);
            if (mio == 0 || ronda < 1)
                return null;
            string clave = clase + ":" + (int?)m["seasonid"] + ":" + (clase == "temporada" ? 0 : ronda);
            if (Reglas.Lista(m, "cobrados").Any(x => (string)x == clave))
                return null;
            JObject reglas = m["premios"] as JObject ?? new JObject();
            if (clase == "partido")
            {
                int[] c = CruceMio(m, ronda);
                if (c == null)
                    return null;
                int g1 = Puntos(p, m, ronda, c[0]) / 10, g2 = Puntos(p, m, ronda, c[1]) / 10;
                int favor = c[0] == mio ? g1 : g2, contra = c[0] == mio ? g2 : g1;
                JObject r = (JObject)reglas["partido"]?[favor > contra ? "victoria" : favor == contra ? "empate" : "derrota"]?.DeepClone();
                if (r != null) r["clave"] = clave;
                return r;
            }
            JArray tabla = Clasificacion(p, m);
            int pos = (int)tabla.OfType<JObject>().First(x => (int)x["idteam"] == mio)["position"];
            JObject rec = null;
            if (clase == "ronda" && pos == 1)
                rec = (JObject)reglas["ronda"]?.DeepClone();
            if (clase == "temporada" && ronda >= Rondas(m))
                rec = (JObject)(reglas["temporada"] as JArray)?.ElementAtOrDefault(pos - 1)?.DeepClone();
            if (rec != null) rec["clave"] = clave;
            return rec;
        }

        /// <summary>Cobra el premio pendiente de esa clase (código 2 si no hay).</summary>
        static JToken Premiar(Peticion p, string clase)
        {
            JObject m = Datos(p);
            JObject rec = Pendiente(p, m, clase);
            if (rec == null)
                throw new ErrorJuego(2, "No hay premio que recoger");
            Reglas.Lista(m, "cobrados").Add((string)rec["clave"]);
            Reglas.DarRecompensa(p, rec);
            return null;
        }
        #endregion

        #region Partido
        static JObject Rival(JObject m, int idteam)
        {
            return Reglas.Lista(m, "equipos").OfType<JObject>().FirstOrDefault(e => (int)e["idteam"] == idteam)?["jugador"] as JObject ?? new JObject();
        }

        /// <summary>RefreshMatchStatus {timeleft, status, match, matchappearance}.</summary>
        static JToken RefreshMatch(Peticion p)
        {
            JObject m = Datos(p);
            return new JObject { ["timeleft"] = TiempoRestante(p, m), ["status"] = Status(p, m), ["match"] = Match(p, m), ["matchappearance"] = null };
        }

        /// <summary>PlayerActionStatus: una jugada contra el jugador del equipo rival; como mucho mundial.accionespartido por partido.</summary>
        static JToken GetMatch(Peticion p)
        {
            JObject m = Datos(p);
            if (Status(p, m) != EnJuego)
                throw new ErrorJuego(1, "Tu selección no está jugando");
            int ronda = RondaActual(p, m);
            int[] c = CruceMio(m, ronda);
            int idmatch = IdPartido(m, ronda, c[0]);
            JObject hechas = Reglas.Objeto(m, "acciones");
            int hecha = (int?)hechas[idmatch.ToString()] ?? 0;
            if (hecha >= ((int?)m["accionespartido"] ?? 5))
                throw new ErrorJuego(2, "Ya has jugado todas tus jugadas de este partido");
            Reglas.Gastar(p, "ticketsactual", (int?)m["ticketsaccion"] ?? 0, AreaRetos.SinTickets, "sin_tickets");
            int idRival = c[0] == (int)m["teamid"] ? c[1] : c[0];
            JObject rival = Rival(m, idRival);
            JArray jugadas = p.Estado["config"]?["jugadas"] as JArray ?? new JArray();
            JObject hab = Reglas.Objeto(p.Estado, "habilidades");
            m["accionencurso"] = new JObject { ["idmatch"] = idmatch, ["idrival"] = idRival };
            // El minuto es lo jugado de la ronda; la zona y las jugadas cambian con cada jugada; el texto, con el marcador
            JObject info = MatchInfo(p, m, ronda, c);
            int mios = (int)info[c[0] == (int)m["teamid"] ? "goals1" : "goals2"], suyos = (int)info["goals1"] + (int)info["goals2"] - mios;
            JToken j1 = jugadas.Count > 0 ? jugadas[(2 * hecha) % jugadas.Count] : new JObject { ["idjugada"] = 1 };
            JToken j2 = jugadas.Count > 0 ? jugadas[(2 * hecha + 1) % jugadas.Count] : new JObject { ["idjugada"] = 2 };
            return new JObject
            {
                ["status"] = EnJuego,
                ["timeleft"] = TiempoRestante(p, m),
                ["idmatch"] = idmatch,
                ["rival"] = new JObject { ["name"] = rival["nombre"], ["iduser"] = rival["idusuario"], ["physical"] = rival["fisico"]?.DeepClone() },
                ["actionmatch"] = new JObject
                {
                    ["minuto"] = 1 + (int)(89 * (p.Ahora - FinRonda(m, ronda - 1)) / Juego(m)),
                    ["zona"] = 1 + (idmatch + hecha) % 3,
                    ["textofijo"] = mios > suyos ? "¡Tu selección gana: sentencia el partido!" : mios < suyos ? "¡Tu selección pierde: busca el gol!" : "¡Ocasión para tu selección!",
                    ["rival"] = rival["nombre"],
                    ["acciones"] = new JObject
                    {
                        ["jugador11"] = (float?)hab["ataque"] ?? 10f, ["jugador12"] = (float?)hab["tecnica"] ?? 10f,
                        ["jugador21"] = (float?)rival["habilidades"]?["defensa"] ?? 10f, ["jugador22"] = (float?)rival["habilidades"]?["velocidad"] ?? 10f,
                        ["idjugada1"] = new JObject { ["idjugada"] = j1["idjugada"], ["nombre"] = j1["escena"] },
                        ["idjugada2"] = new JObject { ["idjugada"] = j2["idjugada"], ["nombre"] = j2["escena"] }
                    }
                }
            };
        }

        /// <summary>Resultado de la jugada: acciones cifradas (DataSetPartido) y firma md5("clave_idequiporival_idusuario_idmatch_0:0_ganadas_perdidas_0:0").
        /// Regla: ganar suma mundial.puntosvictoria a la selección del jugador; perder suma mundial.puntosderrota a la rival.</summary>
        static JToken SetMatch(Peticion p)
        {
            JObject m = Datos(p);
            JObject enCurso = m["accionencurso"] as JObject;
            int idmatch = p.Entero("idmatch", -1);
            if (enCurso == null || (int)enCurso["idmatch"] != idmatch || Status(p, m) != EnJuego)
                throw new ErrorJuego(AreaRetos.PartidoDesconocido, "Esa jugada no está en juego");
            string clave = Reglas.ClaveGlobal(p.Estado);
            JObject acciones;
            try { acciones = JObject.Parse(Reglas.Descifrar(p.Texto("acciones", string.Empty), clave)); }
            catch (Exception) { throw new ErrorJuego(AreaRetos.FirmaIncorrecta, "Jugada no válida"); }
            int ganadas = (int?)acciones["ganadas"] ?? 0, perdidas = (int?)acciones["perdidas"] ?? 0;
            string firma = Reglas.Md5(string.Format("{0}_{1}_{2}_{7}_{3}:{4}_{5}_{6}_{8}:{9}", clave, (int)enCurso["idrival"], Reglas.IdUsuario(p.Estado),
                0, 0, ganadas, perdidas, idmatch, 0, 0));
            if (ganadas + perdidas != 1 || !string.Equals(firma, p.Texto("firma", string.Empty), StringComparison.OrdinalIgnoreCase))
                throw new ErrorJuego(AreaRetos.FirmaIncorrecta, "Firma de la jugada no válida");
            m.Remove("accionencurso");

            int ronda = RondaActual(p, m);
            int ganan = (int?)m["puntosvictoria"] ?? 10, pierden = (int?)m["puntosderrota"] ?? 5;
            JObject puntos = Reglas.Objeto(Reglas.Objeto(m, "puntos"), ronda.ToString());
            string equipo = (ganadas == 1 ? (int)m["teamid"] : (int)enCurso["idrival"]).ToString();
            puntos[equipo] = ((int?)puntos[equipo] ?? 0) + (ganadas == 1 ? ganan : pierden);
            JObject hechas = Reglas.Objeto(m, "acciones");
            hechas[idmatch.ToString()] = ((int?)hechas[idmatch.ToString()] ?? 0) + 1;
            if (ganadas == 1)
            {
                JObject pj = Reglas.Objeto(m, "puntosjugador");
                pj[idmatch.ToString()] = ((int?)pj[idmatch.ToString()] ?? 0) + ganan;
            }
            return new JObject
            {
                ["timeleft"] = TiempoRestante(p, m),
                ["status"] = Status(p, m),
                ["match"] = Match(p, m),
                ["matchappearance"] = new JObject
                {
                    ["pointsearned"] = ganadas == 1 ? ganan : 0, ["pointswin"] = ganan, ["pointslose"] = pierden,
                    ["appearancewin"] = ganadas, ["appearancelose"] = perdidas
                }
            };
        }

        /// <summary>Elige selección: la primera vez gratis, luego mundial.changecost escudos. WorldCupStatus.</summary>
        static JToken CambiarEquipo(Peticion p)
        {
            JObject m = Datos(p);
            int id = p.Entero("id", -1);
            if (!Ids(m).Contains(id))
                throw new ErrorJuego(1, "Selección desconocida");
            if ((int?)m["teamid"] == id)
                throw new ErrorJuego(Reglas.YaPoseido, "Ya estás en esa selección");
            if (((int?)m["teamid"] ?? 0) != 0)
                Reglas.Gastar(p, "escudos", (int?)m["changecost"] ?? 0, Reglas.SinEscudos, "sin_escudos");
            m["teamid"] = id;
            m.Remove("accionencurso");
            return Estado(p);
        }

        /// <summary>TeamStatus de la selección del jugador: sus miembros (los del estado y él) por páginas de mundial.porpagina.</summary>
        static JToken Seleccion(Peticion p, int pagina)
        {
            JObject m = Datos(p);
            int mio = (int?)m["teamid"] ?? 0;
            JObject equipo = Reglas.Lista(m, "equipos").OfType<JObject>().FirstOrDefault(e => (int)e["idteam"] == mio);
            if (equipo == null)
                throw new ErrorJuego(1, "No tienes selección");
            JObject cuenta = Reglas.Objeto(p.Estado, "cuenta");
            List<JObject> miembros = Reglas.Lista(equipo, "miembrosvisibles").OfType<JObject>().Select(x => (JObject)x.DeepClone()).ToList();
            foreach (JObject x in miembros)
                x["datosbaseequipo"] = x["datosbaseequipo"] ?? equipo["datosbaseequipo"]?.DeepClone();
            int ronda = Math.Min(RondaActual(p, m), Rondas(m));
            int[] c = CruceMio(m, ronda);
            int mios = c == null ? 0 : (int?)m["puntosjugador"]?[IdPartido(m, ronda, c[0]).ToString()] ?? 0;
            miembros.Add(new JObject
            {
                ["iduser"] = Reglas.IdUsuario(p.Estado), ["name"] = cuenta["nombreusuario"], ["level"] = Reglas.Recursos(p.Estado, p.Ahora)["nivel"], ["points"] = mios,
                ["equipment"] = AreaEquipacion.Equipo(p), ["skills"] = AreaJugador.Habilidades(p), ["physical"] = p.Estado["fisico"]?.DeepClone(),
                ["datosbaseequipo"] = equipo["datosbaseequipo"]?.DeepClone()
            });
            miembros = miembros.OrderByDescending(x => (long?)x["points"] ?? 0).ToList();
            int porPagina = Math.Max(1, (int?)m["porpagina"] ?? 10);
            return new JObject
            {
                ["members"] = new JArray(miembros.Skip((pagina - 1) * porPagina).Take(porPagina)),
                ["totalmembers"] = miembros.Count,
                ["membersperpage"] = porPagina,
                ["currentpage"] = pagina,
                ["yourposition"] = miembros.FindIndex(x => (long?)x["iduser"] == Reglas.IdUsuario(p.Estado)) + 1,
                ["teamdata"] = Clasificacion(p, m).OfType<JObject>().First(x => (int)x["idteam"] == mio)
            };
        }

        static JToken RefreshRound(Peticion p)
        {
            JObject m = Datos(p);
            int ronda = Math.Min(RondaActual(p, m), Rondas(m));
            return new JObject
            {
                ["status"] = Status(p, m),
                ["timeleft"] = TiempoRestante(p, m),
                ["currentround"] = ronda,
                ["matches"] = new JArray(Cruces(m, ronda).Select(c => MatchInfo(p, m, ronda, c)))
            };
        }
        #endregion

        #region Chat
        /// <summary>Apunta un mensaje del jugador: no vacío (código 1), y no antes de chattiempo segundos desde el anterior (código 2).</summary>
        static JToken EscribirChat(Peticion p)
        {
            JObject m = Datos(p);
            string texto = (p.Texto("text") ?? string.Empty).Trim();
            if (texto.Length == 0)
                throw new ErrorJuego(1, "Mensaje vacío");
            long ultimo = (long?)m["chatultimo"] ?? 0;
            if (p.Ahora - ultimo < ((int?)m["chattiempo"] ?? 10))
                throw new ErrorJuego(2, "Espera un poco antes de escribir otra vez");
            JArray chat = Chat(m);
            int id = chat.Count == 0 ? 1 : chat.OfType<JObject>().Max(x => (int)x["id"]) + 1;
            chat.Add(new JObject { ["id"] = id, ["idusuario"] = Reglas.IdUsuario(p.Estado), ["nombre"] = p.Estado["cuenta"]?["nombreusuario"], ["texto"] = texto, ["fecha"] = p.Ahora });
            while (chat.Count > 100)
                chat.RemoveAt(0);
            m["chatultimo"] = p.Ahora;
            return null;
        }

        /// <summary>El chat de la selección del jugador (mundial.chat, uno por idteam).</summary>
        static JArray Chat(JObject m)
        {
            return Reglas.Lista(Reglas.Objeto(m, "chat"), ((int?)m["teamid"] ?? 0).ToString());
        }

        /// <summary>Chat {mensajes}: los posteriores a lastIdChatMessage.</summary>
        static JToken LeerChat(Peticion p)
        {
            int desde = p.Entero("lastIdChatMessage", 0);
            return new JObject
            {
                ["mensajes"] = new JArray(Chat(Datos(p)).OfType<JObject>().Where(x => (int)x["id"] > desde)
                    .Select(x => new JObject { ["id"] = x["id"], ["idusuario"] = x["idusuario"], ["nombre"] = x["nombre"], ["texto"] = x["texto"] }))
            };
        }
        #endregion
    }
}
