// The scene table's career scenes: "Carrera" (world map GUICarrera with its city nodes and road segments, the city
// day GUICiudad with its job tokens and slots, the minigame states) and the minigames' additive scenes.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        /// <summary>Country keys of the world map's mesh (one child per country under MapaMundi).</summary>
        static readonly string[] PaisesMapa = { "es", "pt", "fr", "gb", "it", "de", "nl", "br", "ar" };

        // ---------------------------------------------------------------- Carrera

        /// <summary>Carrera: GUICarrera first (the map), GUICiudad (the day in the city) and the minigame states.</summary>
        static void EscenaCarrera()
        {
            GameObject sm = GestorEstados("GUICarrera");

            GameObject carrera = Estado(sm, "GUICarrera");
            if (carrera != null)
            {
                Component gc = carrera.GetComponent(Tipo("GUICarrera"));
                // El mapamundi: una malla por país (con su renderer), y la cámara que lo mira
                GameObject mapa = (GameObject)Campo(gc, "MapaMundi");
                foreach (string pais in PaisesMapa)
                    Objeto(pais, mapa, typeof(MeshRenderer));
                ((Component)Campo(gc, "FaderMapa")).gameObject.AddComponent<TweenAlpha>();
                // Hasta dónde se puede llevar el mapa arrastrando (lejos y con un país acercado)
                Poner(gc, "Limites", new Vector2(10f, 10f));
                Poner(gc, "LimitesZoom", new Vector2(5f, 5f));
                // El arrastre sobre el mapa (MapaScroll) mueve el mapa del controlador
                Component scroll = Objeto("MapaScroll", carrera, Tipo("MapaScroll")).GetComponent(Tipo("MapaScroll"));
                Poner(scroll, "Controller", gc);
                Poner(scroll, "CamaraMapa", Campo(gc, "CamaraMapamundi"));
                // El nodo de cada país y ciudad, con sus segmentos de camino
                GameObject nodo = Prefab(carrera, "PrefabCiudad", Tipo("NodoMapa"));
                if (nodo != null)
                {
                    nodo.AddComponent(Tipo("UnitHUD"));
                    Component nm = nodo.GetComponent(Tipo("NodoMapa"));
                    Campos(nm, "txAmigo1", "txAmigo2");
                    Reponer(nm, "segmentoCiudadCaminoCarreraPrefab", SegmentoCamino(carrera, "segmentoCiudadCaminoCarreraPrefab"));
                    Reponer(nm, "segmentoPaisCaminoCarreraPrefab", SegmentoCamino(carrera, "segmentoPaisCaminoCarreraPrefab"));
                }
            }

            GameObject ciudad = Estado(sm, "GUICiudad");
            if (ciudad != null)
            {
                Component gci = ciudad.GetComponent(Tipo("GUICiudad"));
                CamposJuego(gci, 0);
                // La subida de nivel recibe los paneles de la escena al empezar (AnimarNivel)
                Component subida = (Component)Campo(gci, "SubidaNivel");
                UnityEngine.Object.DestroyImmediate(((Component)Campo(subida, "PanelesFS")).gameObject);
                Poner(subida, "PanelesFS", null);
                // Las fichas arrastrables: un controlador por tipo (dos fichas cada uno), la zona donde se sueltan
                Lista(gci, "controlesDragables", 4);
                IList controles = (IList)Campo(gci, "controlesDragables");
                string[] tiposFichas = { "entrenar", "medios", "equipo", "jackpot" };
                for (int i = 0; i < controles.Count; i++)
                {
                    Component ctt = (Component)controles[i];
                    Poner(ctt, "tipo", Enum.Parse(Tipo("Carrera").GetNestedType("TiposTrabajo"), tiposFichas[i]));
                    foreach (string hijo in new[] { "goHijo1", "goHijo2" })
                    {
                        GameObject ficha = Objeto(tiposFichas[i] + (hijo == "goHijo1" ? "1" : "2"), ctt.gameObject, typeof(UIDragDropObject), Tipo("TrabajoDrag"));
                        Poner(ctt, hijo, ficha.GetComponent(Tipo("TrabajoDrag")));
                    }
                }
                GameObject ventana = (GameObject)Campo(gci, "VentanaAsignar");
                Component zona = Objeto("ZonaSoltar", ventana, Tipo("TrabajoDropArea")).GetComponent(Tipo("TrabajoDropArea"));
                Poner(zona, "Parent", ciudad);
                // Huecos: 5 de asignación, 5 de hoy y 5 de ayer
                foreach (string lista in new[] { "elementosAsignacionConfigurados", "elementosAsignacionActuales", "elementosAsignacionAyer" })
                {
                    Lista(gci, lista, 5);
                    foreach (Component w in (IList)Campo(gci, lista))
                    {
                        Poner(w, "ListaActuales", lista == "elementosAsignacionActuales");
                        CamposJuego(w, 1);
                        Lista((Component)Campo(w, "recompensasObtenidas"), "wgItems", 1);
                    }
                }
                Lista((Component)Campo(gci, "recompensasAcumuladas"), "wgItems", 3);
                Lista((Component)Campo(gci, "blRecompensasRecogidas"), "wgItems", 3);
                foreach (string bloque in new[] { "bloquePartidoHoy", "bloquePartidoAyer", "bloquePartidoManana" })
                    Campos((Component)Campo(Campo(gci, bloque), "escudo"), "spIcono");
                // El jugador que sale al subir de nivel
                Reponer(gci, "goJugador", Avatar("JugadorCiudad", ciudad, "jugador"));
                ((GameObject)Campo(gci, "goJugador")).SetActive(false);
            }

            MinijuegosCarrera(sm);

            PanelesFullscreen();
            BarraRecursos();
            BarraMenu("Carrera");
        }

        /// <summary>The minigame states of the Carrera scene (GUICiudad.IrAMinijuego enters them), with their tutorial and
        /// results panels; each loads its own additive scene.</summary>
        static void MinijuegosCarrera(GameObject sm)
        {
            foreach (string nombre in new[] { "GUIMinijuegoEntrenamiento", "GUIMinijuegoMedios", "GUIMinijuegoTragaperras", "GUIMinijuegoEquipo", "GUIMinijuegoDescanso" })
            {
                GameObject estado = Estado(sm, nombre);
                if (estado == null) continue;
                Component c = estado.GetComponent(Tipo(nombre));
                CamposJuego(c, 0);
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    Component r = f.GetValue(c) as Component;
                    if (r == null || r.GetType() != Tipo("ResultadosMinijuego")) continue;
                    // Resultados: tres filas de estadísticas, tres puestos del ranking y sus recompensas
                    Lista(r, "Estadisticas", 3);
                    Lista(r, "EntradasRanking", 3);
                    foreach (object e in (IEnumerable)Campo(r, "EntradasRanking"))
                        Poner(e, "txFoto", Objeto("txFoto", (GameObject)Campo(e, "go"), Tipo("UIRemoteTexture")).GetComponent(Tipo("UIRemoteTexture")));
                    Lista((Component)Campo(r, "blRecompensas"), "wgItems", 2);
                }
                if (nombre == "GUIMinijuegoMedios")
                {
                    // Tres vidas, los colores de los cuatro bocadillos y el prefab del bocadillo
                    Lista(c, "spVidas", 3);
                    Poner(c, "colores", new[] { Color.red, Color.green, Color.yellow, Color.blue });
                    Poner(c, "AreaAparicion", new Rect(-300f, -200f, 600f, 400f));
                    GameObject bocadillo = Prefab(estado, "_prefabSprite", Tipo("BehaviourBocadillo"));
                    Component bb = bocadillo.GetComponent(Tipo("BehaviourBocadillo"));
                    Campos(bb, "lbReferencia");
                }
                if (nombre == "GUIMinijuegoTragaperras")
                {
                    Prefab(estado, "PrefabEfectoPremio", typeof(Transform));
                    Poner(c, "maxGradosPalanca", 40);
                    Poner(c, "velocidadPalanca", 200);
                    Poner(c, "numVueltasExtra", 1);
                    Poner(c, "velocidadCilindro", 720);
                    Poner(c, "ControlTragaperras", null);
                    foreach (Transform t in estado.transform)
                        if (t.name == "ControlTragaperras") UnityEngine.Object.DestroyImmediate(t.gameObject);
                }
            }
        }

        // ---------------------------------------------------------------- minigames' additive scenes

        /// <summary>MinijuegoEntrenamiento: the player juggling the ball (ControlMinijuegoEntrenamiento), its camera and ball;
        /// it loads the stadium itself.</summary>
        static void EscenaMinijuegoEntrenamiento()
        {
            Type tControl = Tipo("ControlMinijuegoEntrenamiento");
            GameObject go = Objeto("MinijuegoEntrenamiento", null, tControl);
            Component control = go.GetComponent(tControl);
            GameObject jugador = Avatar("JugadorEntrenamiento", go, "jugador");
            Animation anim = jugador.GetComponentInChildren<Animation>(true);
            foreach (string clip in new[] { "toque-pie-izq", "toque-pie-der", "toque-muslo-der", "toque-muslo-izq", "toque-cabeza", "toque-respirar", "toque-fallo" })
                anim.AddClip(new AnimationClip { name = clip, length = 0.4f }, clip);
            Reponer(control, "Jugador", jugador.GetComponent(Tipo("Character")));
            // Un hueso de contacto por animación de toque (pies, muslos, cabeza)
            Poner(control, "BoneNames", new[] { "Bip001 L Foot", "Bip001 R Foot", "Bip001 R Thigh", "Bip001 L Thigh", "Bip001 Head" });
            // El balón: cae con su gravedad y avisa al control al tocar el suelo
            Component balon = Objeto("Balon", go, Tipo("ControlBalonEntrenamiento")).GetComponent(Tipo("ControlBalonEntrenamiento"));
            Poner(balon, "ObjetoContacto", go);
            Poner(balon, "MensajeContacto", "ContactoSuelo");
            Reponer(control, "Balon", balon);
            // El pie llega al balón a mitad del toque; la fuerza crece con lo que se mantiene pulsado
            Poner(control, "CurvaContacto", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Poner(control, "CurvaFuerza", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Poner(control, "SonidosBalon", new[] { new AudioClip { name = "balon" } });
        }

        /// <summary>MinijuegoEquipo: penalty/free kick/corner (ControlMinijuegoEquipo) with the player, its camera anchor,
        /// the match HUD widgets (option buttons sending to the control, success messages, score marker, fader) and the
        /// RetosPlayer with the match's 3D play scenes; it loads the stadium itself.</summary>
        static void EscenaMinijuegoEquipo()
        {
            Type tControl = Tipo("ControlMinijuegoEquipo");
            GameObject go = Objeto("MinijuegoEquipo", null, tControl);
            Component control = go.GetComponent(tControl);
            GameObject jugador = Avatar("JugadorEquipo", go, "jugador");
            GameObject oponente = Avatar("PorteroEquipo", go, "rival");
            Reponer(control, "Jugador", jugador.GetComponent(Tipo("Character")));
            CamposJuego(control, 0);
            // El marcador: una casilla (y su brillo) por cada una de las tres rondas
            Component marcador = (Component)Campo(control, "UIMinijuego");
            Lista(marcador, "Marcadores", 3);
            Lista(marcador, "Brillos", 3);
            Poner(control, "GradienteColorFlecha", new Gradient());
            Poner(control, "PrefabFlechaCorner", Objeto("PrefabFlechaCorner", EngineHost.CreateSceneObject("Prefabs", go, false), typeof(MeshRenderer)));
            Poner(control, "PrefabFlechaSombra", Objeto("PrefabFlechaSombra", go.transform.Find("Prefabs").gameObject, typeof(MeshRenderer)));
            // Los botones de las opciones avisan al control, como sus UIButtonMessage
            Component botones = (Component)Campo(control, "UIBotones");
            Poner(botones, "ReceptorEventos", go);
            Poner(botones, "MensajeBotonIzquierdo", "BotonIzquierdoPulsado");
            Poner(botones, "MensajeBotonDerecho", "BotonDerechoPulsado");
            // Los dos botones radiales que se mantienen pulsados (OnPress) en el córner
            Campos(botones, "BotonOpcion1", "BotonOpcion2");
            BarrasPrecision(botones);
            Component player = (Component)Campo(control, "RetosPlayer");
            Poner(player, "Jugador", jugador.transform);
            Poner(player, "Oponente", oponente.transform);
            Poner(player, "PrefabsEscena", EscenasDeJuego(go));
            Poner(player, "PrefabsJugadores", new GameObject[0]);
            foreach (GameObject perso in new[] { jugador, oponente })
            {
                Animation anim = perso.GetComponentInChildren<Animation>(true);
                foreach (string pose in new[] { "pose", "regate", "disparo", "celebracion" })
                    anim.AddClip(new AnimationClip { name = pose, length = 2f }, pose);
            }
        }

        /// <summary>The aim and power bars of a match's option buttons (UIContenedorBotonesReto): the penalty marker
        /// going from side to side, the free kick's power bar and its two aim tweens (across and up) inside their
        /// containers (hidden until a free kick); each goes back and forth until a press stops it.</summary>
        static void BarrasPrecision(Component botones)
        {
            TweenPosition marcador = (TweenPosition)Campo(botones, "MarcadorPrecision");
            marcador.from = new Vector3(-200f, 0f, 0f);
            marcador.to = new Vector3(200f, 0f, 0f);
            TweenScale fuerza = Objeto("BarraFuerza", (GameObject)Campo(botones, "ContenedorFaltaPotencia"), typeof(TweenScale)).GetComponent<TweenScale>();
            fuerza.from = new Vector3(0f, 1f, 1f);
            Reponer(botones, "TweenFuerzaFalta", fuerza);
            GameObject precision = (GameObject)Campo(botones, "ContenedorFaltaPrecision");
            TweenPosition ancho = Objeto("MiraHorizontal", precision, typeof(TweenPosition)).GetComponent<TweenPosition>();
            ancho.from = new Vector3(-100f, 0f, 0f);
            ancho.to = new Vector3(100f, 0f, 0f);
            TweenPosition alto = Objeto("MiraVertical", ancho.gameObject, typeof(TweenPosition)).GetComponent<TweenPosition>();
            alto.from = new Vector3(0f, -60f, 0f);
            alto.to = new Vector3(0f, 60f, 0f);
            Poner(botones, "TweensPrecisionFalta", new UITweener[] { ancho, alto });
            foreach (UITweener t in new UITweener[] { marcador, fuerza, ancho, alto })
                t.style = UITweener.Style.PingPong;
            // Las barras de la falta, ocultas hasta que sale una
            fuerza.transform.parent.gameObject.SetActive(false);
            precision.SetActive(false);
        }

        /// <summary>MinijuegoTragaperras: the slot machine (lever, three reels, exit button with its UIButtonMessage).</summary>
        static void EscenaMinijuegoTragaperras()
        {
            Type tControl = Tipo("ControlMinijuegoTragaperras");
            GameObject go = Objeto("MinijuegoTragaperras", null, tControl);
            Component control = go.GetComponent(tControl);
            GameObject salir = Objeto("btnSalir", go, typeof(UIButtonMessage));
            Reponer(control, "spBtnSalir", Objeto("spBtnSalir", salir, typeof(UISprite)).GetComponent<UISprite>());
        }

        /// <summary>MinijuegoMedios: the interview (EscenaEntrevistaJugador with the player and its reactions).</summary>
        static void EscenaMinijuegoMedios()
        {
            Type tEscena = Tipo("EscenaEntrevistaJugador");
            GameObject go = Objeto("MinijuegoMedios", null, tEscena);
            Component escena = go.GetComponent(tEscena);
            GameObject jugador = Avatar("JugadorEntrevista", go, "jugador");
            Animation anim = jugador.GetComponentInChildren<Animation>(true);
            foreach (string clip in new[] { "medios", "medios-bien", "medios-regular", "medios-mal", "medios-fatal" })
                anim.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
            Reponer(escena, "Jugador", jugador.GetComponent(Tipo("Character")));
            CamposJuego(escena, 1);
        }

        /// <summary>A road segment prefab (SegmentoCamino following its origin with UnitHUD, its tiled texture).</summary>
        static GameObject SegmentoCamino(GameObject estado, string nombre)
        {
            Transform t = estado.transform.Find("Prefabs");
            GameObject holder = t != null ? t.gameObject : EngineHost.CreateSceneObject("Prefabs", estado, false);
            GameObject seg = Objeto(nombre, holder, Tipo("UnitHUD"), Tipo("SegmentoCamino"));
            Objeto("Grafico", seg, typeof(UITexture));
            return seg;
        }
    }
}
