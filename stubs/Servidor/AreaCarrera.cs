// Stand-in for the game's server: the career (carrera/*: UtilidadesRedCarrera and retos' getBoss).
// Days last carrera.segundosdia; each day the player assigns up to carrera.maxtrabajos jobs (the
// minigames: entrenar = training, medios = interview, jackpot/vida = slot machine, equipo, descanso =
// rest), plays them in order and collects the day's rewards; every carrera.diasentrepartidos days the
// city's boss is due; beating him moves the player to the next city.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public static class AreaCarrera
    {
        public static void Registrar(ServidorJuego s)
        {
            s.Registrar("carrera/getListado", p => Vista(p));
            s.Registrar("carrera/getBoss", GetBoss);
            s.Registrar("carrera/setAsignarTrabajos", AsignarTrabajos);
            s.Registrar("carrera/iniciarTrabajo", IniciarTrabajo);
            s.Registrar("carrera/setTrabajo", SetTrabajo);
            s.Registrar("carrera/setRecogerRecompensasTrabajos", RecogerRecompensas);
            s.Registrar("carrera/setSaltarDia", SaltarDia);
            s.Registrar("carrera/getTrabajoFinal", GetTrabajoFinal);
            s.Registrar("carrera/setTrabajoFinal", SetTrabajoFinal);
        }

        #region Estado
        /// <summary>La carrera del estado con el día puesto al corriente (los días pasados vacían los trabajos).</summary>
        static JObject Datos(Peticion p)
        {
            JObject c = Reglas.Objeto(p.Estado, "carrera");
            long duracion = Math.Max(1, (long?)c["segundosdia"] ?? 86400);
            long inicio = (long?)c["iniciodia"] ?? 0;
            if (inicio <= 0 || inicio > p.Ahora)
                c["iniciodia"] = inicio = p.Ahora;
            long pasados = (p.Ahora - inicio) / duracion;
            if (pasados > 0)
                PasarDias(c, (int)pasados, inicio + pasados * duracion);
            return c;
        }

        static void PasarDias(JObject c, int dias, long nuevoInicio)
        {
            int total = DiaTotal(c) + dias;
            c["semana"] = (total - 1) / 7 + 1;
            c["dia"] = (total - 1) % 7 + 1;
            c["iniciodia"] = nuevoInicio;
            c["trabajosasignadosprevios"] = dias == 1 ? Reglas.Lista(c, "trabajosasignados").DeepClone() : new JArray();
            c["trabajosasignados"] = new JArray();
            c["jornadaresuelta"] = false;
        }

        static int DiaTotal(JObject c)
        {
            return ((int?)c["dia"] ?? 1) + (((int?)c["semana"] ?? 1) - 1) * 7;
        }

        static int DiasEntrePartidos(JObject c)
        {
            return Math.Max(1, (int?)c["diasentrepartidos"] ?? 3);
        }

        static bool TocaPartido(JObject c)
        {
            return DiaTotal(c) % DiasEntrePartidos(c) == 0;
        }

        static JObject[] Ciudades(JObject c)
        {
            return Reglas.Lista(c, "paises").OfType<JObject>().SelectMany(x => Reglas.Lista(x, "ciudades").OfType<JObject>()).ToArray();
        }

        static JObject CiudadActual(JObject c)
        {
            return Ciudades(c).FirstOrDefault(x => (int?)x["idciudad"] == (int?)c["idciudadactual"]);
        }

        /// <summary>El jefe de la ciudad actual (null si ya se ha pasado la última).</summary>
        static JObject Jefe(JObject c)
        {
            return CiudadActual(c)?["jefe"] as JObject;
        }

        static JObject InfoTrabajo(JObject c, string tipo)
        {
            return Reglas.Lista(c, "infotrabajos").OfType<JObject>().FirstOrDefault(t => (string)t["tipo"] == tipo);
        }

        static JArray Asignados(JObject c)
        {
            return Reglas.Lista(c, "trabajosasignados");
        }

        /// <summary>El trabajo pedido (indice) si es el primero sin terminar. Los empezados antes que él y que el cliente
        /// dio por acabados sin puntuar (una tirada sin premio) se cierran sin recompensa.</summary>
        static JObject TrabajoPedido(Peticion p, JObject c)
        {
            JArray a = Asignados(c);
            int indice = p.Entero("indice", -1);
            CerrarEmpezados(a, indice);
            int actual = a.OfType<JObject>().ToList().FindIndex(t => (bool?)t["terminado"] != true);
            if (indice < 0 || indice != actual)
                throw new ErrorJuego(1, "Ese trabajo no es el que toca");
            return (JObject)a[indice];
        }

        /// <summary>Cierra sin recompensa los trabajos ya empezados (no descansos) antes del índice hasta.</summary>
        static void CerrarEmpezados(JArray a, int hasta)
        {
            for (int i = 0; i < Math.Min(hasta, a.Count); i++)
            {
                JObject t = (JObject)a[i];
                if ((bool?)t["terminado"] != true && t["iniciado"] != null && (string)t["tipo"] != "descanso")
                {
                    t["terminado"] = true;
                    t["recompensa"] = new JObject { ["creditos"] = 0, ["fama"] = 0, ["phabilidad"] = 0, ["tickets"] = 0, ["energia"] = 0, ["items"] = new JArray() };
                }
            }
        }

        static JObject ConfigExtra(JObject info)
        {
            try { return JObject.Parse((string)info?["datosextra"] ?? "{}"); }
            catch (Exception) { return new JObject(); }
        }
        #endregion

        #region Vista
        /// <summary>Carrera tal como la lee el cliente.</summary>
        public static JObject Vista(Peticion p)
        {
            JObject c = Datos(p);
            JArray paises = new JArray();
            foreach (JObject pais in Reglas.Lista(c, "paises").OfType<JObject>())
            {
                JObject copia = (JObject)pais.DeepClone();
                foreach (JObject ciudad in Reglas.Lista(copia, "ciudades").OfType<JObject>())
                {
                    ciudad.Remove("jefe");
                    ciudad.Remove("recompensa");
                }
                paises.Add(copia);
            }
            JObject jefe = Jefe(c);
            JObject records = Reglas.Objeto(c, "records");
            long duracion = Math.Max(1, (long?)c["segundosdia"] ?? 86400);
            return new JObject
            {
                ["paises"] = paises,
                ["countavailableworks"] = (int?)c["maxtrabajos"] ?? 3,
                ["idciudadactual"] = c["idciudadactual"],
                ["primeracceso"] = (bool?)c["primeracceso"] == true,
                ["tiempos"] = new JObject
                {
                    ["dia"] = (int?)c["dia"] ?? 1,
                    ["semana"] = (int?)c["semana"] ?? 1,
                    ["segundosfindia"] = (int)Math.Max(0, (long)c["iniciodia"] + duracion - p.Ahora),
                    ["diasentrepartidos"] = DiasEntrePartidos(c)
                },
                ["amigos"] = new JArray(new JObject
                {
                    // El propio jugador (sin Facebook): solo sus records; el mapa pone en las ciudades a los amigos
                    ["idfacebook"] = null,
                    ["idciudad"] = 0,
                    ["records"] = new JArray(records.Properties().Select(r => new JObject { ["minijuego"] = r.Name, ["record"] = r.Value }))
                }),
                ["infotrabajos"] = new JArray(Reglas.Lista(c, "infotrabajos").OfType<JObject>().Select(InfoCliente)),
                ["trabajosasignados"] = new JArray(Asignados(c).OfType<JObject>().Select(t => TrabajoCliente(p, c, t))),
                ["trabajosasignadosprevios"] = new JArray(Reglas.Lista(c, "trabajosasignadosprevios").OfType<JObject>().Select(t => TrabajoCliente(p, c, t))),
                ["jornadaresuelta"] = (bool?)c["jornadaresuelta"] == true,
                ["proximoenfrentamiento"] = jefe == null ? null : new JObject
                {
                    ["rival"] = AreaRetos.Rival(jefe),
                    ["costeenergia"] = (int?)c["costeenergiajefe"] ?? 0
                }
            };
        }

        /// <summary>TipoTrabajoCarrera {tipo, energia, datosextra}.</summary>
        static JObject InfoCliente(JObject info)
        {
            return new JObject { ["tipo"] = info["tipo"], ["energia"] = info["energia"], ["datosextra"] = info["datosextra"] };
        }

        /// <summary>TrabajoCarreraAsignado; un descanso en marcha lleva los segundos que le quedan.</summary>
        static JObject TrabajoCliente(Peticion p, JObject c, JObject t)
        {
            JObject r = new JObject
            {
                ["terminado"] = (bool?)t["terminado"] == true,
                ["tipo"] = t["tipo"],
                ["recompensa"] = t["recompensa"]?.DeepClone()
            };
            if ((string)t["tipo"] == "descanso" && t["iniciado"] != null && (bool?)t["terminado"] != true)
            {
                r["segundosesperaactualdescanso"] = (int)Math.Max(0, (long)t["iniciado"] + SegundosDescanso(c, (int?)t["indicedescanso"] ?? 1) - p.Ahora);
                r["indiceactualdescanso"] = (int?)t["indicedescanso"] ?? 1;
            }
            return r;
        }

        /// <summary>Sufijo (corto, medio, largo) del descanso elegido por su índice en ConfigMinijuegoDescanso.</summary>
        static string Duracion(JObject extra, int indice)
        {
            foreach (string d in new[] { "corto", "medio", "largo" })
                if ((int?)extra["indice" + d] == indice)
                    return d;
            throw new ErrorJuego(1, "Descanso desconocido");
        }

        static int SegundosDescanso(JObject c, int indice)
        {
            JObject extra = ConfigExtra(InfoTrabajo(c, "descanso"));
            return (int?)extra["segundos" + Duracion(extra, indice)] ?? 0;
        }
        #endregion

        #region Trabajos
        /// <summary>Asigna los trabajos del día (JSON de Carrera.TiposTrabajo): no si ya hay alguno empezado o el día está resuelto.</summary>
        static JToken AsignarTrabajos(Peticion p)
        {
            JObject c = Datos(p);
            JArray tipos;
            try { tipos = JArray.Parse(p.Texto("trabajos", "[]")); }
            catch (Exception) { throw new ErrorJuego(1, "Trabajos mal formados"); }
            if ((bool?)c["jornadaresuelta"] == true || Asignados(c).OfType<JObject>().Any(t => t["iniciado"] != null))
                throw new ErrorJuego(1, "Los trabajos de hoy ya están en marcha");
            if (tipos.Count == 0 || tipos.Count > ((int?)c["maxtrabajos"] ?? 3))
                throw new ErrorJuego(1, "Número de trabajos no válido");
            JArray nuevos = new JArray();
            foreach (JToken t in tipos)
            {
                string tipo = (string)t;
                if (InfoTrabajo(c, tipo) == null)
                    throw new ErrorJuego(1, "Trabajo desconocido: " + tipo);
                nuevos.Add(new JObject { ["tipo"] = tipo, ["terminado"] = false });
            }
            c["trabajosasignados"] = nuevos;
            c["primeracceso"] = false;
            return null;
        }

        /// <summary>Empieza el trabajo que toca gastando su energía (el descanso: la del tramo elegido en extra). Sin energía: código 6.</summary>
        static JToken IniciarTrabajo(Peticion p)
        {
            JObject c = Datos(p);
            JObject t = TrabajoPedido(p, c);
            JObject info = InfoTrabajo(c, (string)t["tipo"]);
            int coste = (int?)info["energia"] ?? 0;
            if ((string)t["tipo"] == "descanso")
            {
                int indice = int.TryParse(p.Texto("extra"), out int i) ? i : -1;
                JObject extra = ConfigExtra(info);
                coste = (int?)extra["coste" + Duracion(extra, indice)] ?? 0;
                t["indicedescanso"] = indice;
            }
            Reglas.Gastar(p, "energiaactual", coste, AreaRetos.SinEnergia, "sin_energia");
            t["iniciado"] = p.Ahora;
            Reglas.AvanzarMisiones(p.Estado, "trabajocarrera");
            return null;
        }

        /// <summary>Termina el trabajo que toca. Regla: recompensa = la base del trabajo (infotrabajos.recompensa) más
        /// porpunto × la puntuación (cifrada con la clave global, como PuntuarTrabajo). El descanso da los puntos de
        /// habilidad de su tramo al pasar su tiempo, o ya pagando costeacabar* escudos (acelerar=1).
        /// La recompensa se guarda en el trabajo y se da al recoger la jornada. RecompensaTrabajo.</summary>
        static JToken SetTrabajo(Peticion p)
        {
            JObject c = Datos(p);
            JObject t = TrabajoPedido(p, c);
            if (t["iniciado"] == null)
                throw new ErrorJuego(1, "El trabajo no ha empezado");
            string tipo = (string)t["tipo"];
            JObject info = InfoTrabajo(c, tipo);
            JObject rec = new JObject { ["creditos"] = 0, ["fama"] = 0, ["phabilidad"] = 0, ["tickets"] = 0, ["energia"] = 0, ["items"] = new JArray(), ["nuevaconfig"] = null };

            if (tipo == "descanso")
            {
                JObject extra = ConfigExtra(info);
                string d = Duracion(extra, (int?)t["indicedescanso"] ?? 1);
                if (p.Texto("acelerar") == "1")
                    Reglas.Gastar(p, "escudos", (int?)extra["costeacabar" + d] ?? 0, Reglas.SinEscudos, "sin_escudos");
                else if (p.Ahora < (long)t["iniciado"] + ((int?)extra["segundos" + d] ?? 0))
                    throw new ErrorJuego(2, "El descanso aún no ha terminado");
                rec["phabilidad"] = (int?)extra["puntoshabilidad" + d] ?? 0;
            }
            else
            {
                string clave = Reglas.ClaveGlobal(p.Estado);
                int puntos;
                if (!int.TryParse(Reglas.Descifrar(p.Texto("puntuacion", string.Empty), clave), NumberStyles.Integer, CultureInfo.InvariantCulture, out puntos) || puntos < 0)
                    throw new ErrorJuego(AreaRetos.FirmaIncorrecta, "Puntuación no válida");
                puntos = Math.Min(puntos, (int?)info["puntuacionmaxima"] ?? 100000);
                JObject b = info["recompensa"] as JObject ?? new JObject();
                JObject pp = b["porpunto"] as JObject ?? new JObject();
                foreach (string campo in new[] { "creditos", "fama", "phabilidad", "tickets", "energia" })
                    rec[campo] = ((int?)b[campo] ?? 0) + (int)Math.Floor(((double?)pp[campo] ?? 0) * puntos);
                JObject records = Reglas.Objeto(c, "records");
                if (puntos > ((int?)records[tipo] ?? 0))
                    records[tipo] = puntos;
            }
            t["terminado"] = true;
            t["recompensa"] = rec;
            return rec.DeepClone();
        }

        /// <summary>Cierra la jornada: todos los trabajos hechos, da la suma de sus recompensas. ResolucionJornada.</summary>
        static JToken RecogerRecompensas(Peticion p)
        {
            JObject c = Datos(p);
            JArray a = Asignados(c);
            CerrarEmpezados(a, a.Count);
            if ((bool?)c["jornadaresuelta"] == true || a.Count == 0 || a.OfType<JObject>().Any(t => (bool?)t["terminado"] != true))
                throw new ErrorJuego(1, "Aún quedan trabajos por hacer");
            int nivelAntes = (int)Reglas.Recursos(p.Estado, p.Ahora)["nivel"];
            foreach (JObject t in a.OfType<JObject>())
                Reglas.DarRecompensa(p, t["recompensa"] as JObject);
            c["jornadaresuelta"] = true;
            int nivel = (int)Reglas.Recursos(p.Estado, p.Ahora)["nivel"];
            return new JObject
            {
                ["inventario"] = Reglas.Lista(Reglas.Objeto(p.Estado, "inventario"), "items").DeepClone(),
                ["nivelsubido"] = nivel - nivelAntes,
                ["nivelPrevio"] = nivelAntes,
                ["habilidades"] = AreaJugador.Habilidades(p)
            };
        }

        /// <summary>Pasa al día siguiente ya, por config.costedesbloqueodiacarrera escudos; el nuevo día dura medio día.</summary>
        static JToken SaltarDia(Peticion p)
        {
            JObject c = Datos(p);
            Reglas.Gastar(p, "escudos", Reglas.Config(p.Estado, "costedesbloqueodiacarrera"), Reglas.SinEscudos, "sin_escudos");
            long duracion = Math.Max(1, (long?)c["segundosdia"] ?? 86400);
            PasarDias(c, 1, p.Ahora - duracion / 2);
            return null;
        }
        #endregion

        #region Jefe
        static JToken GetBoss(Peticion p)
        {
            JObject jefe = Jefe(Datos(p));
            if (jefe == null)
                throw new ErrorJuego(1, "No quedan rivales en la carrera");
            return AreaRetos.Detalle(jefe);
        }

        /// <summary>El partido contra el jefe: solo el día de partido y una vez (con él la jornada queda resuelta); cuesta carrera.costeenergiajefe de energía.</summary>
        static JToken GetTrabajoFinal(Peticion p)
        {
            JObject c = Datos(p);
            JObject jefe = Jefe(c);
            if (jefe == null || !TocaPartido(c) || (int?)c["diajefejugado"] == DiaTotal(c))
                throw new ErrorJuego(1, "Hoy no toca partido de carrera");
            Reglas.Gastar(p, "energiaactual", (int?)c["costeenergiajefe"] ?? 0, AreaRetos.SinEnergia, "sin_energia");
            c["diajefejugado"] = DiaTotal(c);
            c["jornadaresuelta"] = true;
            return AreaRetos.NuevoPartido(p, "jefe", jefe, null);
        }

        /// <summary>Resuelve el partido del jefe (factor reglas.partido.factorjefe). Ganado: la recompensa de la ciudad (objeto) y
        /// se pasa a la siguiente ciudad. ResolucionPartidoCarrera.</summary>
        static JToken SetTrabajoFinal(Peticion p)
        {
            JObject c = Datos(p);
            AreaRetos.Resultado res = AreaRetos.LeerResultado(p, "jefe", -1);
            JObject r = AreaRetos.Recompensa(p, res, (float?)p.Estado["reglas"]?["partido"]?["factorjefe"] ?? 1f);
            JObject ciudad = CiudadActual(c);
            if (res.Gana && ciudad != null)
            {
                JObject[] ciudades = Ciudades(c);
                int i = Array.IndexOf(ciudades, ciudad);
                JObject siguiente = i + 1 < ciudades.Length ? ciudades[i + 1] : null;
                if (ciudad["recompensa"] is JObject objeto)
                    r["objetorecompensa"] = AreaEquipacion.AnadirObjeto(p, objeto).DeepClone();
                r["imagenciudadcompletada"] = ciudad["imagen"]?.DeepClone();
                r["imagenciudaddesbloqueada"] = siguiente?["imagen"]?.DeepClone();
                c["idciudadactual"] = siguiente != null ? siguiente["idciudad"] : -1;
                Reglas.AvanzarMisiones(p.Estado, "ganarjefe");
            }
            r["nuevosdatoscarrera"] = Vista(p);
            r["nuevainfotrabajos"] = null;
            return r;
        }
        #endregion
    }
}
