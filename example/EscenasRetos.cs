// The scene table's challenge scenes: "Retos" (hub, tournaments, rival list, rival sheet, leagues), "JugarReto"
// (line-up, the match with its 3D play scenes and HUD) and "FinalReto" (result, extras, level up, player sheet),
// with what their prefabs hold (labels by name, cells, crests, the two 3D players, the play-scene prefabs).
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        // ---------------------------------------------------------------- Retos

        /// <summary>Retos: GUIRetos first (or PlayerPrefs StateManager_InitialState, as StateManager reads it).</summary>
        static void Retos()
        {
            GameObject sm = GestorEstados("GUIRetos");

            GameObject retos = Estado(sm, "GUIRetos");
            if (retos != null)
            {
                // La cámara del estadio: su camino y su órbita automática
                Component gr = retos.GetComponent(Tipo("GUIRetos"));
                Campos(gr, "AnimCamara");
                Campos(((Component)Campo(gr, "AnimCamara")).gameObject.AddComponent(Tipo("CamaraAutoOrbit")), "Objetivo");
                // La textura del estadio de fondo (UITexture que se rellena desde un asset bundle)
                Poner(gr, "spEstadio", Objeto("spEstadio", retos, typeof(UITexture), Tipo("UIAssetBundleTexture")).GetComponent(Tipo("UIAssetBundleTexture")));

                // El estadio de fondo: se carga aditivamente al empezar y arranca el camino de la cámara
                GameObject cargador = Objeto("CargadorEstadio", null, Tipo("CargadorEstadioRetos"));
                Component ce = cargador.GetComponent(Tipo("CargadorEstadioRetos"));
                Poner(ce, "AnimCamara", Campo(gr, "AnimCamara"));
                Campos(ce, "Fader");
            }

            GameObject torneo = Estado(sm, "GUISeleccionarTorneo");
            if (torneo != null)
            {
                Component gt = torneo.GetComponent(Tipo("GUISeleccionarTorneo"));
                Celdas(gt, "CeldasTorneos", 3, "Torneo", "LabelNombre", "LabelDescripcion", "LabelProgreso", "LabelTiempo");
                foreach (GameObject celda in (GameObject[])Campo(gt, "CeldasTorneos"))
                {
                    Objeto("BotonJugar", celda);
                    Objeto("BotonRecoger", celda);
                }
            }

            GameObject rival = Estado(sm, "GUISeleccionarRival");
            if (rival != null)
            {
                Component gs = rival.GetComponent(Tipo("GUISeleccionarRival"));
                // Los dos jugadores 3D (el propio y el rival)
                Reponer(gs, "Jugador1", Avatar("Jugador1", rival, "jugador").transform);
                Reponer(gs, "Jugador2", Avatar("Jugador2", rival, "rival").transform);
                // Carteles de habilidades: su valor en "Valor Jugador", candado si hay rival
                foreach (string cartel in new[] { "CartelAtaque", "CartelDefensa", "CartelMoral", "CartelTecnica", "CartelVelocidad" })
                {
                    GameObject c = (GameObject)Campo(gs, cartel);
                    Objeto("Valor Jugador", c, typeof(UILabel));
                    Objeto("Candado", c);
                }
                foreach (string escudo in new[] { "EscudoJugador", "EscudoOponente" })
                {
                    EscudoDe((GameObject)Campo(gs, escudo));
                }
                GameObject jugar = (GameObject)Campo(gs, "BotonJugar");
                Objeto("IconoTicket", jugar, typeof(UISprite));
                Objeto("IconoCosteCarrera", jugar, typeof(UISprite));
                Objeto("LabelTickets", jugar, typeof(UILabel));
                Objeto("Fondo", (GameObject)Campo(gs, "BotonSeleccionar"), typeof(UISprite));
            }

            GameObject menu = Estado(sm, "GUIMenuRival");
            if (menu != null)
            {
                Component gm = menu.GetComponent(Tipo("GUIMenuRival"));
                Celdas(gm, "CeldasRivales", 6, "Rival", "LabelNombre", "LabelNivel", "LabelPosicion");
                foreach (GameObject celda in (GameObject[])Campo(gm, "CeldasRivales"))
                {
                    EscudoDe(celda);
                }
                Objeto("Giro", (GameObject)Campo(gm, "Spinner"), Tipo("TweenRotationAlternative"));
            }

            EstadoLigas(sm);
            PanelesFullscreen();
            BarraRecursos();
            BarraMenu("Retos");
        }

        // ---------------------------------------------------------------- JugarReto

        /// <summary>Los dos jugadores 3D de un partido (jugador y rival) con las poses de las escenas de juego
        /// (Character.PlayAnimation): clips con su duración.</summary>
        static GameObject[] JugadoresDeJuego()
        {
            GameObject[] perso = { Avatar("PersoJugador", null, "jugador"), Avatar("PersoOponente", null, "rival") };
            foreach (GameObject p in perso)
            {
                Animation anim = p.GetComponentInChildren<Animation>(true);
                foreach (string pose in new[] { "pose", "regate", "disparo", "celebracion" })
                    anim.AddClip(new AnimationClip { name = pose, length = 2f }, pose);
            }
            return perso;
        }

        /// <summary>JugarReto: GUIAlineacion (downloads the match, dresses both players) then the state "JugarReto"
        /// (GUIJugarReto + SceneSequencer, with RetosPlayer and its play-scene prefabs). The two 3D players are scene
        /// objects shared by the line-up, the match and the play scenes. The stadium is loaded additively.</summary>
        static void JugarReto()
        {
            GameObject sm = GestorEstados("GUIAlineacion");
            GameObject[] perso = JugadoresDeJuego();
            GameObject jugador = perso[0], oponente = perso[1];

            GameObject alineacion = Estado(sm, "GUIAlineacion");
            if (alineacion != null)
            {
                Component ga = alineacion.GetComponent(Tipo("GUIAlineacion"));
                Poner(ga, "Jugador", jugador.GetComponent(Tipo("Character")));
                Poner(ga, "Oponente", oponente.GetComponent(Tipo("Character")));
            }

            GameObject partido = Estado(sm, "JugarReto", "GUIJugarReto");
            if (partido != null)
            {
                // RequireComponent(SceneSequencer): el motor ya lo puso al crear el estado
                Component sq = partido.GetComponent(Tipo("SceneSequencer")) ?? partido.AddComponent(Tipo("SceneSequencer"));
                Poner(sq, "Datos", Secuencias());

                Component gj = partido.GetComponent(Tipo("GUIJugarReto"));
                Reponer(gj, "PersoJugador", jugador.transform);
                Reponer(gj, "PersoOponente", oponente.transform);
                // Los widgets propios del juego (botones radiales, mensajes, balón a la olla, penaltis, faders...)
                CamposJuego(gj, 0);
                foreach (string c in new[] { "PenaltisJugador", "PenaltisOponente" })
                {
                    Component cp = (Component)Campo(gj, c);
                    Lista(cp, "Penaltis", 5);
                    CamposJuego(cp, 1);
                }
                // El balón a la olla y la tienda sólo salen al final del partido
                ((Component)Campo(gj, "UIBalonOlla")).gameObject.SetActive(false);
                VentanaCompraStandalone((GameObject)Campo(gj, "VentanaCompra"), partido);
                ((GameObject)Campo(gj, "VentanaCompra")).SetActive(false);
                Poner(gj, "GradienteColorFlecha", new Gradient());
                Prefab(partido, "PrefabGOAL", typeof(Transform));
                GameObject flecha = Prefab(partido, "PrefabFlechaCorner", typeof(MeshRenderer));
                Prefab(partido, "PrefabFlechaSombra", typeof(MeshRenderer));
                // Los botones de las opciones avisan al estado (SeleccionarOpcion1/2), como sus UIButtonMessage
                Component botones = (Component)Campo(gj, "UIBotones");
                Poner(botones, "ReceptorEventos", partido);
                Poner(botones, "MensajeBotonIzquierdo", "SeleccionarOpcion1");
                Poner(botones, "MensajeBotonDerecho", "SeleccionarOpcion2");
                BarrasPrecision(botones);
                // Las etiquetas de los contenedores que el juego busca por nombre
                Objeto("LabelGol", (GameObject)Campo(gj, "ContenedorGol"), typeof(UILabel));

                GameObject rp = Objeto("RetosPlayer", partido, Tipo("RetosPlayer"));
                Component player = rp.GetComponent(Tipo("RetosPlayer"));
                Poner(player, "Jugador", jugador.transform);
                Poner(player, "Oponente", oponente.transform);
                Poner(player, "PrefabsEscena", EscenasDeJuego(partido));
                Poner(player, "PrefabsJugadores", new GameObject[0]);
            }

            PanelesFullscreen();
        }

        /// <summary>The match's 3D play scenes (RetosPlayer.PrefabsEscena), named "categoria-escena": an animated
        /// root (its clip's length is the scene's) with the spots where the players, cameras and ball go.</summary>
        static GameObject[] EscenasDeJuego(GameObject estado)
        {
            var nombres = new System.Collections.Generic.List<string> { "saque-inical", "prejugada-bucle", "prejugada-olla",
                "prejugada-faltader", "prejugada-faltaizq", "prejugada-cornerder", "prejugada-cornerizq", "prejugada-penalty",
                "final-celebracion", "jugada-punyos", "jugada-palomita", "jugada-cabezazo", "jugada-malcabezazo",
                "jugada-corte", "jugada-disparo", "jugada-entrada", "regate", "pase", "disparo", "entrada", "corte" };
            for (int i = 4; i < 10; i++) nombres.Add("prejugada-" + i);
            for (int i = 1; i < 4; i++) nombres.Add("jugada-gol_red" + i);
            foreach (string lado in new[] { "izq", "der" })
            {
                foreach (string tipo in new[] { "ar", "larguero", "palo", "pic" })
                    nombres.Add("jugada-gol_" + lado + "_" + tipo);
                // Falta, córner y penalti: el lanzamiento y cómo acaba
                foreach (string fin in new[] { "", "barrera", "fuera", "parada" })
                    nombres.Add("jugada-falta" + lado + fin);
                nombres.Add("jugada-corner" + lado);
                nombres.Add("jugada-corner" + lado + "fallo");
                foreach (string fin in new[] { "gol", "golalt", "parada", "fuera" })
                    nombres.Add("jugada-penalty" + fin.Replace("alt", "") + lado + (fin.EndsWith("alt") ? "alt" : ""));
            }
            nombres.AddRange(new[] { "jugada-cabeza", "jugada-cabeza_inv", "jugada-disparo_inv", "jugada-volea", "jugada-volea_inv",
                "oponente-disparo", "oponente-corte" });

            GameObject holder = EngineHost.CreateSceneObject("EscenasDeJuego", estado, false);
            GameObject[] escenas = new GameObject[nombres.Count];
            for (int i = 0; i < escenas.Length; i++)
            {
                GameObject e = EngineHost.CreateSceneObject(nombres[i], holder, typeof(Animation));
                Animation anim = e.GetComponent<Animation>();
                anim.AddClip(new AnimationClip { name = nombres[i], length = 2f }, nombres[i]);
                anim.clip = anim.GetClip(nombres[i]);
                EngineHost.CreateSceneObject("jugador@pose", e);
                EngineHost.CreateSceneObject("oponente@pose", e);
                EngineHost.CreateSceneObject("camara@45", e);
                EngineHost.CreateSceneObject("balon", e);
                if (nombres[i].StartsWith("prejugada-corner"))
                    EngineHost.CreateSceneObject("AnclaFlechaPrejugada", e);
                escenas[i] = e;
            }
            return escenas;
        }

        /// <summary>The scene sequencer's data asset: after a won or lost play on any spot, a close-up sequence.</summary>
        static ScriptableObject Secuencias()
        {
            Type tDatos = Tipo("SceneSequencerData");
            Type tSeq = Tipo("SceneSequencer").GetNestedType("Sequence");
            Type tEsc = Tipo("SceneSequencer").GetNestedType("Scene");
            Type tAncla = Tipo("RetosPlayer").GetNestedType("AnclasJugada");
            ScriptableObject datos = ScriptableObject.CreateInstance(tDatos);
            object seq = Activator.CreateInstance(tSeq);
            Array anclas = Array.CreateInstance(tAncla, 9);
            for (int i = 0; i < 9; i++) anclas.SetValue(Enum.ToObject(tAncla, i), i);
            Poner(seq, "Nombre", "primerplano");
            Poner(seq, "Anclas", anclas);
            Poner(seq, "Jugadas", new[] { "*" });
            Poner(seq, "SituacionAtaque", Enum.Parse(tSeq.GetField("SituacionAtaque").FieldType, "AMBOS"));
            object esc = Activator.CreateInstance(tEsc);
            Poner(esc, "Nombre", "remate");
            Poner(esc, "Seccion", "jugada");
            Poner(esc, "Jugadas", new[] { "disparo" });
            Poner(esc, "Ancla", Enum.ToObject(tAncla, 4));
            Poner(esc, "TiempoAnimacion", 1f);
            Array escenas = Array.CreateInstance(tEsc, 1);
            escenas.SetValue(esc, 0);
            Poner(seq, "Escenas", escenas);
            Array secuencias = Array.CreateInstance(tSeq, 1);
            secuencias.SetValue(seq, 0);
            Poner(datos, "Secuencias", secuencias);
            return datos;
        }

        /// <summary>The stadium (loaded additively): ControlEstadio with its goal nets.</summary>
        static void Estadio()
        {
            GameObject go = Objeto("Estadio", null, Tipo("ControlEstadio"));
            Component ce = go.GetComponent(Tipo("ControlEstadio"));
            Poner(ce, "RedesPorteria", new[] { Objeto("RedLocal", go), Objeto("RedVisitante", go) });
        }

        // ---------------------------------------------------------------- FinalReto

        /// <summary>FinalReto: the result (GUIFinalReto), the extras after it (career city unlock), the player/rival
        /// sheet, level up and skill points.</summary>
        static void FinalReto()
        {
            GameObject sm = GestorEstados("GUIFinalReto");

            GameObject final = Estado(sm, "GUIFinalReto");
            if (final != null)
            {
                Component gf = final.GetComponent(Tipo("GUIFinalReto"));
                Reponer(gf, "Jugador1", Avatar("Jugador1", final, "jugador").transform);
                Reponer(gf, "Jugador2", Avatar("Jugador2", final, "rival").transform);
                CamposJuego(gf, 0);
                foreach (string c in new[] { "ContenedorAtaque", "ContenedorDefensa", "ContenedorMoral", "ContenedorTecnica", "ContenedorVelocidad" })
                {
                    GameObject cont = (GameObject)Campo(gf, c);
                    Objeto("Valor Jugador", cont, typeof(UILabel));
                    Objeto("Valor Oponente", cont, typeof(UILabel));
                }
                foreach (string c in new[] { "EscudoJugador", "EscudoOponente" })
                {
                    EscudoDe((GameObject)Campo(gf, c));
                }
                foreach (string c in new[] { "EstrellasCalidad", "EstrellasAcierto", "EstrellasReaccion" })
                {
                    Component estrellas = (Component)Campo(gf, c);
                    Lista(estrellas, "Estrellas", 3);
                    Poner(estrellas, "NombreEstrellaVerde", "estrella_verde");
                    Poner(estrellas, "NombreEstrellaRoja", "estrella_roja");
                }
                Prefab(final, "PrefabLineaGol", Tipo("UILineaGolFinReto"));
            }

            GameObject extras = Estado(sm, "GUIExtrasFinalReto");
            if (extras != null)
            {
                Component ge = extras.GetComponent(Tipo("GUIExtrasFinalReto"));
                Campos(ge, "spIconoDesbloqueo");
                Reponer(ge, "goJugador", Avatar("JugadorExtras", extras, "jugador"));
            }

            GameObject detalles = Estado(sm, "GUIDetallesJugador");
            if (detalles != null)
            {
                Component gd = detalles.GetComponent(Tipo("GUIDetallesJugador"));
                Reponer(gd, "Jugador", Avatar("JugadorDetalles", detalles, "jugador"));
                Poner(gd, "EsJugador", false);
                CamposJuego(gd, 1);
                // Bajo su PanelGUI: las habilidades y el bonus de equipo del rival, y el giro del jugador
                GameObject panel = Objeto("PanelGUI", detalles);
                Reponer(gd, "PanelGUI", panel);
                PanelesHabilidadesYBonus(panel);
                Objeto("Rotacion", panel, Tipo("RotacionPersonaje"));
            }

            GameObject subida = Estado(sm, "GUISubidaNivel");
            if (subida != null)
            {
                CamposJuego(subida.GetComponent(Tipo("GUISubidaNivel")), 0);
            }
            Estado(sm, "GUIAsignarPuntosFinalReto");
            PanelesFullscreen();
            BarraRecursos();
        }

        /// <summary>Fields of the game's own component types left null: each gets a child named after the field
        /// carrying that component (filled as a scene object), and so on inside it, as the prefab holds them.</summary>
        static void CamposJuego(Component c, int profundidad)
        {
            if (c == null || profundidad > 2) return;
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type ft = f.FieldType;
                if (ft.Assembly != Juego || ft.IsAbstract || !typeof(Component).IsAssignableFrom(ft)) continue;
                Component hijo = f.GetValue(c) as Component;
                if (hijo == null)
                {
                    hijo = Objeto(f.Name, c.gameObject, ft).GetComponent(ft);
                    f.SetValue(c, hijo);
                }
                CamposJuego(hijo, profundidad + 1);
            }
        }

        /// <summary>A team crest (UIEscudoConfigurable with its remote image) under parent.</summary>
        static Component EscudoDe(GameObject parent)
        {
            Component e = Objeto("Escudo", parent, Tipo("UIEscudoConfigurable")).GetComponent(Tipo("UIEscudoConfigurable"));
            Campos(e, "spIcono");
            return e;
        }

        /// <summary>n cells (inactive objects named prefijo1..n under the state) with the labels the state looks for by
        /// name, set in the array field campo.</summary>
        static void Celdas(Component c, string campo, int n, string prefijo, params string[] etiquetas)
        {
            GameObject[] celdas = new GameObject[n];
            for (int i = 0; i < n; i++)
            {
                celdas[i] = Objeto(prefijo + (i + 1), c.gameObject, false);
                foreach (string e in etiquetas)
                {
                    Objeto(e, celdas[i], typeof(UILabel));
                }
            }
            Poner(c, campo, celdas);
        }
    }
}
