// Stand-in for the game's server: league and cup (ligas/*, copa/*: UtilidadesRedLigas). One division of
// the state's teams plays a single round robin (circle method); the player's matches are played in the
// client and signed (AreaRetos.LeerResultado), the others are simulated from each team's "fuerza".
// After the league rounds listed in copa.jornadascopa a cup round is due (four-team knock-out). At the end of the
// league two rivals offer a contract (the Oferta scene); collecting the prize applies promotion/relegation on the
// ladder liga.divisiones (PremioLiga.ascensodescenso) and starts the next season. Signing for a team of another
// country's league (estado.ligas) makes that league the player's, and the one left goes back to estado.ligas.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaLigas
    {
        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("ligas/getLiga", GetLiga);
            s.Registrar("ligas/getPartido", p => GetPartido(p, false));
            s.Registrar("ligas/setPartido", p => SetPartido(p, false));
            s.Registrar("ligas/setLigaFinalizada", SetLigaFinalizada);
            s.Registrar("ligas/setAbandonarLiga", SetAbandonarLiga);
            s.Registrar("copa/getPartido", p => GetPartido(p, true));
            s.Registrar("copa/setPartido", p => SetPartido(p, true));
            s.Registrar("copa/confirmarVisionRondaProcesada", ConfirmarRonda);
            s.Registrar("copa/setCopaFinalizada", SetCopaFinalizada);
        }

        #region Estado
        /// <summary>La liga del estado, con la temporada preparada para el equipo actual de la cuenta.</summary>
        static JObject Datos(Peticion p)
        {
            JObject l = Reglas.Objeto(p.Estado, "liga");
            JObject equipoActual = p.Estado["cuenta"]?["equipoactual"] as JObject ?? new JObject();
            JObject mio = Equipos(l).FirstOrDefault(e => (bool?)e["mio"] == true);
            if (mio == null)
            {
                mio = new JObject { ["mio"] = true, ["fuerza"] = 5 };
                Reglas.Lista(l, "equipos").Insert(0, mio);
            }
            int idActual = (int?)equipoActual["idequipo"] ?? 0;
            if ((int?)mio["id"] != idActual || l["calendario"] == null)
            {
                // Fichado por un equipo de la división (una oferta): ese rival pasa a ser el antiguo equipo del jugador.
                JObject rival = Equipos(l).FirstOrDefault(e => e != mio && (int?)e["id"] == idActual);
                if (rival != null && mio["id"] != null)
                {
                    rival["id"] = mio["id"];
                    rival["datosbaseequipo"] = mio["datosbaseequipo"]?.DeepClone();
                }
                mio["id"] = idActual;
                mio["datosbaseequipo"] = equipoActual["datosbaseequipo"]?.DeepClone();
                // Sin calendario o sin jornada jugada (recién empezada) sigue la misma temporada; a mitad, empieza otra.
                int temporada = (int?)l["temporada"] ?? 1;
                NuevaTemporada(l, l["calendario"] == null || Jornada(l) == 0 ? temporada : temporada + 1);
            }
            return l;
        }

        static IEnumerable<JObject> Equipos(JObject l)
        {
            return Reglas.Lista(l, "equipos").OfType<JObject>();
        }

        static int IdMio(JObject l)
        {
            return (int)Equipos(l).First(e => (bool?)e["mio"] == true)["id"];
        }

        static JObject Equipo(JObject l, int id)
        {
            return Equipos(l).FirstOrDefault(e => (int?)e["id"] == id);
        }

        /// <summary>Calendario de ida por el método del círculo, jornada actual 0, copa con los 4 equipos de más fuerza (el del jugador siempre).</summary>
        static void NuevaTemporada(JObject l, int temporada)
        {
            l["temporada"] = temporada;
            l["jornadaactual"] = 0;
            l["tocacopa"] = false;
            l["premiorecogido"] = false;
            l["premiocoparecogido"] = false;
            List<int> ids = Equipos(l).Select(e => (int)e["id"]).ToList();
            if (ids.Count % 2 == 1)
                ids.Add(-1);
            JArray calendario = new JArray();
            int n = ids.Count;
            for (int j = 0; j < n - 1; j++)
            {
                JArray jornada = new JArray();
                for (int k = 0; k < n / 2; k++)
                {
                    int a = ids[k], b = ids[n - 1 - k];
                    if (a < 0 || b < 0)
                        continue;
                    jornada.Add(j % 2 == 0 ? Cruce(a, b) : Cruce(b, a));
                }
                calendario.Add(jornada);
                ids.Insert(1, ids[n - 1]);
                ids.RemoveAt(n);
            }
            l["calendario"] = calendario;
            // Los partidos sin el jugador ya tienen resultado (el cliente los juega en pantalla antes que el suyo).
            for (int j = 0; j < calendario.Count; j++)
                foreach (JObject c in ((JArray)calendario[j]).OfType<JObject>().Where(c => !Mio(l, c)))
                    Simular(l, c, j, false);
            l.Remove("ofertaspendientes");

            JObject copa = Reglas.Objeto(l, "copa");
            int mio = IdMio(l);
            List<int> cuatro = new List<int> { mio };
            cuatro.AddRange(Equipos(l).Where(e => (int)e["id"] != mio).OrderByDescending(e => (int?)e["fuerza"] ?? 0).Take(3).Select(e => (int)e["id"]));
            JArray rondas = new JArray();
            if (cuatro.Count == 4)
                rondas.Add(new JArray(Cruce(cuatro[0], cuatro[3]), Cruce(cuatro[1], cuatro[2])));
            copa["rondas"] = rondas;
            copa["rondaactual"] = 0;
            PresimularRonda(l, 0);
        }

        static JObject Cruce(int id1, int id2)
        {
            return new JObject { ["id1"] = id1, ["id2"] = id2, ["r1"] = 0, ["r2"] = 0, ["jugado"] = false };
        }

        static JArray Calendario(JObject l)
        {
            return Reglas.Lista(l, "calendario");
        }

        static int Jornada(JObject l)
        {
            return (int?)l["jornadaactual"] ?? 0;
        }

        static JObject Copa(JObject l)
        {
            return Reglas.Objeto(l, "copa");
        }

        static int RondasTotales(JObject l)
        {
            return Reglas.Lista(Copa(l), "jornadascopa").Count;
        }

        static bool Mio(JObject l, JObject cruce)
        {
            int mio = IdMio(l);
            return (int)cruce["id1"] == mio || (int)cruce["id2"] == mio;
        }

        /// <summary>El cruce del jugador en la jornada de liga o ronda de copa dada (null si no juega).</summary>
        static JObject CruceMio(JObject l, JArray jornada)
        {
            return jornada?.OfType<JObject>().FirstOrDefault(c => Mio(l, c));
        }

        static JArray RondaCopa(JObject l)
        {
            JArray rondas = Reglas.Lista(Copa(l), "rondas");
            int r = (int?)Copa(l)["rondaactual"] ?? 0;
            return r < rondas.Count ? (JArray)rondas[r] : null;
        }

        static JArray JornadaLiga(JObject l)
        {
            int j = Jornada(l);
            return j < Calendario(l).Count ? (JArray)Calendario(l)[j] : null;
        }

        /// <summary>Simula un partido sin el jugador: goles de 0 a 1+fuerza/3 de cada equipo, con una semilla fija por temporada, jornada y cruce.</summary>
        static void Simular(JObject l, JObject c, int jornada, bool copa)
        {
            JObject e1 = Equipo(l, (int)c["id1"]), e2 = Equipo(l, (int)c["id2"]);
            Random azar = new Random(((int?)l["temporada"] ?? 1) * 10007 + jornada * 101 + (int)c["id1"] * 7 + (copa ? 3 : 0));
            int g1 = azar.Next(0, 2 + ((int?)e1?["fuerza"] ?? 3) / 3), g2 = azar.Next(0, 2 + ((int?)e2?["fuerza"] ?? 3) / 3);
            if (copa && g1 == g2)
                g1++; // en copa no hay empate
            c["r1"] = g1;
            c["r2"] = g2;
        }

        /// <summary>Los cruces de copa sin el jugador de esa ronda ya tienen resultado (el cliente los juega en pantalla).</summary>
        static void PresimularRonda(JObject l, int ronda)
        {
            JArray rondas = Reglas.Lista(Copa(l), "rondas");
            if (ronda < rondas.Count)
                foreach (JObject c in ((JArray)rondas[ronda]).OfType<JObject>().Where(c => !Mio(l, c)))
                    Simular(l, c, ronda, true);
        }

        static int Ganador(JObject c)
        {
            return (int)c["r1"] >= (int)c["r2"] ? (int)c["id1"] : (int)c["id2"];
        }
        #endregion

        #region Vista del cliente
        /// <summary>EquipoLiga[] con los puntos de las jornadas jugadas, ordenados por puntos y goles.</summary>
        static JArray Clasificacion(JObject l)
        {
            Dictionary<int, JObject> tabla = new Dictionary<int, JObject>();
            foreach (JObject e in Equipos(l))
                tabla[(int)e["id"]] = new JObject
                {
                    ["id"] = e["id"], ["posicion"] = 0, ["p"] = 0, ["pj"] = 0, ["pg"] = 0, ["pe"] = 0, ["pp"] = 0, ["ga"] = 0, ["gc"] = 0,
                    ["datosbaseequipo"] = e["datosbaseequipo"]?.DeepClone()
                };
            foreach (JObject c in Calendario(l).OfType<JArray>().SelectMany(j => j.OfType<JObject>()).Where(c => (bool?)c["jugado"] == true))
            {
                Sumar(tabla[(int)c["id1"]], (int)c["r1"], (int)c["r2"]);
                Sumar(tabla[(int)c["id2"]], (int)c["r2"], (int)c["r1"]);
            }
            List<JObject> orden = tabla.Values.OrderByDescending(e => (int)e["p"]).ThenByDescending(e => (int)e["ga"] - (int)e["gc"])
                .ThenByDescending(e => (int)e["ga"]).ThenByDescending(e => (int)e["id"] == IdMio(l) ? 1 : 0).ToList();
            for (int i = 0; i < orden.Count; i++)
                orden[i]["posicion"] = i + 1;
            return new JArray(orden);
        }

        static void Sumar(JObject e, int favor, int contra)
        {
            e["pj"] = (int)e["pj"] + 1;
            e["ga"] = (int)e["ga"] + favor;
            e["gc"] = (int)e["gc"] + contra;
            string campo = favor > contra ? "pg" : favor == contra ? "pe" : "pp";
            e[campo] = (int)e[campo] + 1;
            e["p"] = (int)e["p"] + (favor > contra ? 3 : favor == contra ? 1 : 0);
        }

        static int MiPosicion(JObject l)
        {
            return (int)Clasificacion(l).OfType<JObject>().First(e => (int)e["id"] == IdMio(l))["posicion"];
        }

        static JArray Partidos(JArray jornada)
        {
            return new JArray(jornada.OfType<JObject>().Select(c => new JObject { ["id1"] = c["id1"], ["id2"] = c["id2"], ["r1"] = c["r1"], ["r2"] = c["r2"] }));
        }

        /// <summary>El jugador del equipo rival como Retos.Rival + detalle (su idusuario es el de la firma del partido).</summary>
        static JObject JugadorRival(JObject l)
        {
            bool copa = (bool?)l["tocacopa"] == true && RondaCopa(l) != null;
            JObject c = CruceMio(l, copa ? RondaCopa(l) : JornadaLiga(l));
            if (c == null)
                return null;
            int idRival = (int)c["id1"] == IdMio(l) ? (int)c["id2"] : (int)c["id1"];
            JObject e = Equipo(l, idRival);
            JObject j = (JObject)(e?["jugador"]?.DeepClone() ?? new JObject());
            j["datosbaseequipo"] = e?["datosbaseequipo"]?.DeepClone();
            return j;
        }

        /// <summary>La Liga tal como la lee el cliente.</summary>
        public static JObject Liga(Peticion p)
        {
            JObject l = Datos(p);
            JObject copa = Copa(l);
            JObject rival = JugadorRival(l);
            int total = Calendario(l).Count;
            int maxVisibles = Math.Max(1, Reglas.Config(p.Estado, "maxjornadasvisibles", 5));
            int minima = Math.Max(0, Math.Min(Jornada(l), total) - (maxVisibles - 1));
            return new JObject
            {
                ["idliga"] = l["idliga"],
                ["titulo"] = l["titulo"],
                ["titulocopa"] = l["titulocopa"],
                ["descripcion"] = DivisionTras(l, "nada")["descripcion"],
                ["imagenpais"] = l["imagenpais"]?.DeepClone(),
                ["copa"] = new JObject
                {
                    ["partidos"] = new JArray(Reglas.Lista(copa, "rondas").OfType<JArray>().Select(Partidos)),
                    ["premios"] = copa["premios"]?.DeepClone(),
                    ["rondaactual"] = (int?)copa["rondaactual"] ?? 0,
                    ["costetickets"] = (int?)copa["costetickets"] ?? 0,
                    ["rondastotales"] = RondasTotales(l)
                },
                ["tocacopa"] = (bool?)l["tocacopa"] == true,
                ["divisiones"] = new JArray(new JObject
                {
                    ["iddivision"] = l["iddivision"],
                    ["nombredivision"] = l["nombredivision"],
                    ["orden"] = 1,
                    ["costeticketsjornada"] = (int?)l["costeticketsjornada"] ?? 0,
                    ["equipos"] = Clasificacion(l),
                    ["premios"] = l["premios"]?.DeepClone()
                }),
                ["proximorival"] = rival != null ? AreaRetos.Rival(rival) : null,
                ["proximorivaldetalles"] = rival != null ? AreaRetos.Detalle(rival) : null,
                ["idmidivision"] = l["iddivision"],
                ["idmiequipo"] = IdMio(l),
                ["temporada"] = l["temporada"],
                ["jornadaactual"] = Jornada(l),
                ["totaljornadas"] = total,
                ["jornadaminima"] = minima,
                ["partidos"] = new JArray(Calendario(l).OfType<JArray>().Skip(minima).Take(maxVisibles).Select(Partidos)),
                ["ofertaspendientes"] = l["ofertaspendientes"]?.DeepClone(),
                ["premiospendientes"] = Jornada(l) >= total && (bool?)l["premiorecogido"] != true
            };
        }
        #endregion

        #region Llamadas
        /// <summary>Liga; si trae un resultado (partido perdido por la red y reenviado), antes lo resuelve como setPartido.</summary>
        static JToken GetLiga(Peticion p)
        {
            if (!string.IsNullOrEmpty(p.Texto("resultado")))
            {
                JObject l = Datos(p);
                string tipo = p.Texto("tocacopa", "False").Equals("True", StringComparison.OrdinalIgnoreCase) ? "copa" : "liga";
                if (Reglas.Lista(p.Estado, "partidosencurso").OfType<JObject>().Any(x => (string)x["tipo"] == tipo))
                    SetPartido(p, tipo == "copa");
            }
            return Liga(p);
        }

        /// <summary>Partido de la jornada (liga) o de la ronda (copa): cuesta los tickets de la jornada o de la copa (sin tickets: código 7).</summary>
        static JToken GetPartido(Peticion p, bool copa)
        {
            JObject l = Datos(p);
            if (((bool?)l["tocacopa"] == true) != copa)
                throw new ErrorJuego(1, copa ? "No toca partido de copa" : "Toca partido de copa");
            JObject rival = JugadorRival(l);
            if (rival == null)
                throw new ErrorJuego(1, "No tienes partido en esta jornada");
            int coste = copa ? (int?)Copa(l)["costetickets"] ?? 0 : (int?)l["costeticketsjornada"] ?? 0;
            Reglas.Gastar(p, "ticketsactual", coste, AreaRetos.SinTickets, "sin_tickets");
            return AreaRetos.NuevoPartido(p, copa ? "copa" : "liga", rival, new JObject { ["jornada"] = copa ? (int?)Copa(l)["rondaactual"] : Jornada(l) });
        }

        /// <summary>Resuelve el partido del jugador (factor de recompensa reglas.partido.factorliga), simula el resto de la jornada
        /// o ronda y avanza. Liga.DatosAvanceJornada.</summary>
        static JToken SetPartido(Peticion p, bool copa)
        {
            JObject l = Datos(p);
            AreaRetos.Resultado res = AreaRetos.LeerResultado(p, copa ? "copa" : "liga", p.Entero("idpartido", -1));
            float factor = (float?)p.Estado["reglas"]?["partido"]?["factor" + (copa ? "copa" : "liga")] ?? 1f;
            JObject recompensa = AreaRetos.Recompensa(p, res, factor);
            return copa ? AvanzarCopa(p, l, res, recompensa) : AvanzarLiga(p, l, res, recompensa);
        }

        static JObject AvanzarLiga(Peticion p, JObject l, AreaRetos.Resultado res, JObject recompensa)
        {
            int j = Jornada(l);
            JArray jornada = JornadaLiga(l);
            JObject mio = CruceMio(l, jornada);
            bool local = (int)mio["id1"] == IdMio(l);
            mio["r1"] = local ? res.GolesFavor : res.GolesContra;
            mio["r2"] = local ? res.GolesContra : res.GolesFavor;
            mio["jugado"] = true;
            foreach (JObject c in jornada.OfType<JObject>().Where(c => c != mio))
            {
                Simular(l, c, j, false);
                c["jugado"] = true;
            }
            l["jornadaactual"] = j + 1;
            // Fin de liga: ofertas de los equipos de la división en la que jugará la próxima temporada.
            if (j + 1 >= Calendario(l).Count)
                l["ofertaspendientes"] = Ofertas(p, l);
            // Toca copa tras las jornadas de copa.jornadascopa (eliminado, para ver la ronda sin él).
            int ronda = (int?)Copa(l)["rondaactual"] ?? 0;
            JArray jc = Reglas.Lista(Copa(l), "jornadascopa");
            l["tocacopa"] = ronda < jc.Count && (int)jc[ronda] == j + 1;
            // Los resultados de la propia división ya los ha jugado el cliente en pantalla (sumarlos otra vez los contaría dos veces):
            // solo irían los de otras divisiones, y aquí no hay más.
            return Avance(l, recompensa, new JObject(), JornadaLiga(l), j + 1 < Calendario(l).Count);
        }

        static JObject Avance(JObject l, JObject recompensa, JObject resultados, JArray proxima, bool hayProxima)
        {
            JObject rival = JugadorRival(l);
            bool copa = (bool?)l["tocacopa"] == true;
            return new JObject
            {
                ["proximospartidos"] = hayProxima && proxima != null ? Partidos(proxima) : null,
                ["resultados"] = resultados,
                ["proximorival"] = rival != null ? AreaRetos.Rival(rival) : null,
                ["proximorivaldetalles"] = rival != null ? AreaRetos.Detalle(rival) : null,
                ["ofertas"] = l["ofertaspendientes"]?.DeepClone(),
                ["recompensas"] = recompensa,
                ["tocacopa"] = copa,
                ["addproximajornada"] = false
            };
        }

        /// <summary>Cierra la ronda de copa: el partido del jugador (si juega) con su resultado, el resto simulado; los ganadores forman la siguiente ronda.</summary>
        static void CerrarRonda(JObject l, AreaRetos.Resultado res)
        {
            JObject copa = Copa(l);
            int ronda = (int?)copa["rondaactual"] ?? 0;
            JArray cruces = RondaCopa(l);
            if (cruces == null)
                throw new ErrorJuego(1, "La copa ha terminado");
            foreach (JObject c in cruces.OfType<JObject>())
            {
                if (res != null && Mio(l, c))
                {
                    bool local = (int)c["id1"] == IdMio(l);
                    int favor = res.GolesFavor * 10 + res.PenaltisFavor, contra = res.GolesContra * 10 + res.PenaltisContra;
                    if (favor == contra)
                        contra++; // empate sin penaltis: pasa el rival
                    c["r1"] = local ? res.GolesFavor : res.GolesContra;
                    c["r2"] = local ? res.GolesContra : res.GolesFavor;
                    c["pasa"] = favor > contra ? IdMio(l) : (local ? (int)c["id2"] : (int)c["id1"]);
                    c["jugado"] = true;
                }
                else
                {
                    Simular(l, c, ronda, true);
                    c["pasa"] = Ganador(c);
                    c["jugado"] = true;
                }
            }
            List<int> pasan = cruces.OfType<JObject>().Select(c => (int)c["pasa"]).ToList();
            if (pasan.Count >= 2)
                Reglas.Lista(copa, "rondas").Add(new JArray(Enumerable.Range(0, pasan.Count / 2).Select(i => Cruce(pasan[2 * i], pasan[2 * i + 1]))));
            copa["rondaactual"] = ronda + 1;
            PresimularRonda(l, ronda + 1);
            l["tocacopa"] = ronda + 1 >= RondasTotales(l); // acabada, sigue la copa hasta recoger su premio
        }

        static JObject AvanzarCopa(Peticion p, JObject l, AreaRetos.Resultado res, JObject recompensa)
        {
            CerrarRonda(l, res);
            return Avance(l, recompensa, null, RondaCopa(l), true);
        }

        /// <summary>Ronda de copa en la que el jugador ya no juega (visto en pantalla el resto): se cierra.</summary>
        static JToken ConfirmarRonda(Peticion p)
        {
            JObject l = Datos(p);
            if (RondaCopa(l) == null || CruceMio(l, RondaCopa(l)) != null)
                throw new ErrorJuego(1, "No hay ronda de copa que confirmar");
            CerrarRonda(l, null);
            return Avance(l, null, null, RondaCopa(l), true);
        }

        /// <summary>Premio de la liga según la posición final (PremioLiga: escudos, fama, creditos, puntoshabilidad) y nueva temporada.
        /// RecogidoPremioLiga {nivelsubido, habilidades}.</summary>
        static JToken SetLigaFinalizada(Peticion p)
        {
            JObject l = Datos(p);
            if (Jornada(l) < Calendario(l).Count || (bool?)l["premiorecogido"] == true)
                throw new ErrorJuego(2, "La liga no ha terminado");
            JObject premio = PremioPosicion(l, MiPosicion(l));
            int nivel = Nivel(p);
            Premiar(p, premio);
            JObject ofertas = new JObject { ["o"] = l["ofertaspendientes"]?.DeepClone() };
            CambiarDivision(p, l, (string)premio?["ascensodescenso"]);
            l["premiorecogido"] = true;
            NuevaTemporada(l, ((int?)l["temporada"] ?? 1) + 1);
            // Las ofertas de fin de temporada siguen pendientes hasta que el jugador elija (ligas/seleccionarOferta).
            if (ofertas["o"] is JArray o && o.Count > 0)
                l["ofertaspendientes"] = o;
            return new JObject { ["nivelsubido"] = Nivel(p) - nivel, ["habilidades"] = AreaJugador.Habilidades(p) };
        }

        /// <summary>Premio de copa según la posición (1 campeón, 2 finalista, 3 semifinalista); una vez por temporada.</summary>
        static JToken SetCopaFinalizada(Peticion p)
        {
            JObject l = Datos(p);
            JObject copa = Copa(l);
            int ronda = (int?)copa["rondaactual"] ?? 0;
            if (ronda < RondasTotales(l) || (bool?)l["premiocoparecogido"] == true)
                throw new ErrorJuego(2, "La copa no ha terminado");
            JArray rondas = Reglas.Lista(copa, "rondas");
            int pos = 1;
            for (int r = RondasTotales(l) - 1; r >= 0; r--)
            {
                JObject c = r < rondas.Count ? CruceMio(l, (JArray)rondas[r]) : null;
                if (c != null && (int?)c["pasa"] == IdMio(l))
                    break;
                pos = RondasTotales(l) - r + 1;
                if (c != null)
                    break;
            }
            JObject premio = Reglas.Lista(copa, "premios").OfType<JObject>().FirstOrDefault(x => (int?)x["posmax"] == 0 || ((int)x["posmin"] <= pos && pos <= (int)x["posmax"]));
            int nivel = Nivel(p);
            Premiar(p, premio);
            l["premiocoparecogido"] = true;
            l["tocacopa"] = false;
            return new JObject { ["nivelsubido"] = Nivel(p) - nivel, ["habilidades"] = AreaJugador.Habilidades(p) };
        }

        static JToken SetAbandonarLiga(Peticion p)
        {
            JObject l = Datos(p);
            Reglas.Lista(p.Estado, "partidosencurso").OfType<JObject>().Where(x => (string)x["tipo"] == "liga" || (string)x["tipo"] == "copa").ToList().ForEach(x => x.Remove());
            NuevaTemporada(l, ((int?)l["temporada"] ?? 1) + 1);
            return Liga(p);
        }

        #region Ascensos y ofertas
        /// <summary>Divisiones de la liga de mejor a peor (liga.divisiones {iddivision, nombredivision}); sin escalera, solo la actual.</summary>
        static List<JObject> Escalera(JObject l)
        {
            List<JObject> d = Reglas.Lista(l, "divisiones").OfType<JObject>().ToList();
            return d.Count > 0 ? d : new List<JObject> { new JObject { ["iddivision"] = l["iddivision"], ["nombredivision"] = l["nombredivision"] } };
        }

        /// <summary>La división que toca tras un premio (PremioLigaAscensoDescenso): ascenso1 sube una, ascenso2 dos, descenso
        /// baja una, nada se queda; sin pasar de la primera ni de la última.</summary>
        static JObject DivisionTras(JObject l, string ascensodescenso)
        {
            List<JObject> escalera = Escalera(l);
            int actual = Math.Max(0, escalera.FindIndex(d => (string)d["iddivision"] == (string)l["iddivision"]));
            int salto = ascensodescenso == "ascenso1" ? -1 : ascensodescenso == "ascenso2" ? -2 : ascensodescenso == "descenso" ? 1 : 0;
            return escalera[Math.Min(escalera.Count - 1, Math.Max(0, actual + salto))];
        }

        static void CambiarDivision(Peticion p, JObject l, string ascensodescenso)
        {
            JObject d = DivisionTras(l, ascensodescenso);
            l["iddivision"] = d["iddivision"];
            l["nombredivision"] = d["nombredivision"];
            p.Estado["cuenta"]["equipoactual"]["niveldivision"] = d["iddivision"];
        }

        /// <summary>Fichado por el equipo de una oferta (Liga.OfertaEquipo): pasa a ser el actual y el jugador juega en la liga y
        /// división de la oferta; si es de otra liga (estado.ligas), esa pasa a ser la suya y la que deja vuelve a estado.ligas.</summary>
        public static void Fichar(Peticion p, JObject oferta)
        {
            Reglas.Objeto(p.Estado, "cuenta")["equipoactual"] = oferta["datosequipo"].DeepClone();
            JObject l = Reglas.Objeto(p.Estado, "liga");
            JArray ligas = Reglas.Lista(p.Estado, "ligas");
            JObject otra = ligas.OfType<JObject>().FirstOrDefault(x => (int?)x["idliga"] == (int?)oferta["idliga"]);
            if (otra != null)
            {
                otra.Remove();
                ligas.Add(l);
                p.Estado["liga"] = l = otra;
            }
            l["iddivision"] = oferta["iddivision"];
            l["nombredivision"] = oferta["nombredivision"];
        }

        /// <summary>El premio de la posición final del jugador en la liga.</summary>
        static JObject PremioPosicion(JObject l, int pos)
        {
            return Reglas.Lista(l, "premios").OfType<JObject>().FirstOrDefault(x => (int?)x["posmax"] == 0 || ((int)x["posmin"] <= pos && pos <= (int)x["posmax"]));
        }

        /// <summary>Liga.OfertaEquipo[] de fin de temporada: los dos rivales que acabaron más cerca por encima del jugador (el campeón,
        /// los dos siguientes) le ofrecen contrato para la división en la que jugará (tras su ascenso o descenso); se pueden rechazar.
        /// Dinero: 100 por punto de fuerza del equipo.</summary>
        static JArray Ofertas(Peticion p, JObject l)
        {
            List<JObject> tabla = Clasificacion(l).OfType<JObject>().ToList();
            int mia = tabla.FindIndex(e => (int)e["id"] == IdMio(l));
            JObject destino = DivisionTras(l, (string)PremioPosicion(l, mia + 1)?["ascensodescenso"]);
            IEnumerable<JObject> encima = tabla.Take(mia).Reverse().Take(2);
            IEnumerable<JObject> interesados = mia == 0 ? tabla.Skip(1).Take(2) : encima;
            JArray ofertas = new JArray();
            foreach (JObject t in interesados)
            {
                JObject e = Equipo(l, (int)t["id"]);
                int fuerza = (int?)e["fuerza"] ?? 3;
                ofertas.Add(new JObject
                {
                    ["idliga"] = l["idliga"],
                    ["iddivision"] = destino["iddivision"],
                    ["nombredivision"] = destino["nombredivision"],
                    ["puesto"] = t["posicion"],
                    ["imagenpais"] = l["imagenpais"]?.DeepClone(),
                    ["rechazable"] = 1,
                    ["temporadas"] = 1,
                    ["creditos"] = 100 * fuerza,
                    ["escudos"] = 0,
                    ["costeescudos"] = 0,
                    ["datosequipo"] = new JObject
                    {
                        ["idequipo"] = e["id"],
                        ["niveldivision"] = destino["iddivision"],
                        ["datosbaseequipo"] = e["datosbaseequipo"]?.DeepClone(),
                        ["equipacionoficial"] = e["jugador"]?["equipacionoficial"]?.DeepClone(),
                        ["imagenlow"] = e["jugador"]?["imagenlow"]?.DeepClone(),
                        ["imagenultralow"] = e["jugador"]?["imagenultralow"]?.DeepClone(),
                        ["bonusequipo"] = new JObject { ["ataque"] = fuerza / 3, ["defensa"] = fuerza / 3, ["velocidad"] = fuerza / 4, ["tecnica"] = fuerza / 4 }
                    }
                });
            }
            return ofertas;
        }
        #endregion

        static int Nivel(Peticion p)
        {
            return (int)Reglas.Recursos(p.Estado, p.Ahora)["nivel"];
        }

        static void Premiar(Peticion p, JObject premio)
        {
            if (premio == null)
                return;
            Reglas.DarRecompensa(p, new JObject
            {
                ["escudos"] = (int?)premio["escudos"] ?? 0,
                ["fama"] = (int?)premio["fama"] ?? 0,
                ["creditos"] = (int?)premio["creditos"] ?? 0,
                ["phabilidad"] = (int?)premio["puntoshabilidad"] ?? 0
            });
        }
        #endregion
    }
}
