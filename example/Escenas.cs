// The scene table: what each scene of the game holds (root objects, state children, first state), given to the
// engine stand-in as Unity's scene files would. As little as the screens need; the rest comes from the game's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Scene table of the game: scene name -> root objects (StateManager with one child per state, the
    /// "Root FullScreen" panels, HUD bars...). Registrar() gives it to the engine stand-in.
    /// </summary>
    public static partial class Escenas
    {
        /// <summary>
        /// Game classes are looked up by name in this assembly, so a class not compiled into it
        /// yields null rather than an error.
        /// </summary>
        static readonly Assembly Juego = typeof(StateManager).Assembly;
        /// <summary>
        /// Engine and NGUI types live here. Serializados stops walking base types at this assembly
        /// and leaves those fields to the engine placeholders.
        /// </summary>
        static readonly Assembly Motor = typeof(GameObject).Assembly;

        /// <summary>Registers every scene of the table with the engine stand-in.</summary>
        public static void Registrar()
        {
            EngineHost.RegisterScene("Preloader", Preloader);
            EngineHost.RegisterScene("LoadScene", CargaEscena);
            EngineHost.RegisterScene("FatalError", PantallaErrorFatal);
            EngineHost.RegisterScene("Login", Login);
            // EstadoFans runs after EscenaHome, on a scene whose objects already exist.
            EngineHost.RegisterScene("Home", () => { EscenaHome(); EstadoFans(); });
            EngineHost.RegisterScene("HomeVisita", HomeVisita);
            EngineHost.RegisterScene("CreadorPersonaje", CreadorPersonaje);
            EngineHost.RegisterScene("Oferta", Oferta);
            EngineHost.RegisterScene("Prensa_1", Prensa);
            EngineHost.RegisterScene("Retos", Retos);
            EngineHost.RegisterScene("Carrera", EscenaCarrera);
            EngineHost.RegisterScene("MinijuegoEntrenamiento", EscenaMinijuegoEntrenamiento);
            EngineHost.RegisterScene("MinijuegoTragaperras", EscenaMinijuegoTragaperras);
            EngineHost.RegisterScene("MinijuegoMedios", EscenaMinijuegoMedios);
            EngineHost.RegisterScene("MinijuegoEquipo", EscenaMinijuegoEquipo);
            EngineHost.RegisterScene("JugarReto", JugarReto);
            EngineHost.RegisterScene("FinalReto", FinalReto);
            // The three stadium levels share one builder.
            foreach (string estadio in new[] { "Estadio_nivel1", "Estadio_nivel2", "Estadio_nivel3" }) EngineHost.RegisterScene(estadio, Estadio);
            EngineHost.RegisterScene("Tienda", Tienda);
            EngineHost.RegisterScene("Crafting", Crafting);
            // EstadoNoticias looks the StateManager up by name, so it must run after Opciones has
            // built the scene.
            EngineHost.RegisterScene("Opciones", () => { Opciones(); EstadoNoticias(GameObject.Find("StateManager")); EstadoFans(); });
            EngineHost.RegisterScene("Propiedades", EscenaPropiedades);
            EngineHost.RegisterScene("WorldCup", EscenaMundial);
            // Since C# 5 the foreach variable is fresh for each iteration, so each lambda keeps
            // its own house name.
            foreach (string casa in Casas) EngineHost.RegisterScene(casa, () => Casa(casa));
            // Login's LoadAdditive loads this scene by the name "Estadio". Its builder adds
            // nothing.
            EngineHost.RegisterScene("Estadio", () => { });
            EngineHost.RegisterScene("EnvSelector", EnvSelector);
            EngineHost.RegisterScene("DeveloperPanel", DeveloperPanel);
        }

        // ---------------------------------------------------------------- scenes

        static void Preloader()
        {
            Objeto("Preloader", null, typeof(Preloader));
            // AppsFlyer's starter (DontDestroyOnLoad): the shop's purchases report to AppsflyerStart.instance
            Objeto("AppsflyerStart", null, Tipo("AppsflyerStart"));
            // Los que viven toda la partida (DontDestroyOnLoad): pausa e inactividad, enlaces abiertos desde fuera,
            // excepciones de Android y el arranque de Crashlytics
            Objeto("MobileEventManager", null, Tipo("MobileEventManager"));
            Objeto("URLManager", null, Tipo("URLManager"));
            Objeto("AndroidExceptionHandler", null, Tipo("AndroidExceptionHandler"));
            Objeto("CrashlyticsInit", null, Tipo("CrashlyticsInit"));
        }

        static void CargaEscena()
        {
            Objeto("LoadScene", null, typeof(LoadSceneStandalone));
        }

        static void FatalError()
        {
            GestorEstados(null);
            Objeto("FatalError", null, typeof(UIFatalError));
        }

        static void Login()
        {
            // GUILogin is the state name stored as the StateManager's initial state.
            GameObject sm = GestorEstados("GUILogin");
            Estado(sm, "GUILogin");
            GameObject select = Estado(sm, "GUILoginSelect");
            if (select != null)
            {
                // Carga aditiva del estadio al entrar; cargado, FadeEstadio lleva la cámara por su camino
                GameObject carga = Objeto("CargaEstadio", select, Tipo("LoadAdditive"));
                Component la = carga.GetComponent(Tipo("LoadAdditive"));
                Poner(la, "Level", "Estadio");
                Poner(la, "InvokeTarget", select);
                Poner(la, "InvokeMsg", "FadeEstadio");
                ((Behaviour)la).enabled = false;
                // The loader was disabled just above, so it does not start with the scene. The
                // state keeps it in its CargaEstadio field.
                Poner(select.GetComponent(Tipo("GUILoginSelect")), "CargaEstadio", la);
                CaminoCamara(select);
            }
            GameObject prinotra = Estado(sm, "GUILoginPRINOTRA");
            if (prinotra != null)
            {
                // Campos de usuario y contraseña: al enviar llaman a OnUser / OnPass del estado
                Entrada(prinotra, "tbUsuario", prinotra, "OnUser");
                Entrada(prinotra, "tbPassword", prinotra, "OnPass");
            }
            Estado(sm, "GUILoginFacebook");
            PanelesFullscreen();
        }

        static void Home()
        {
            GameObject sm = GestorEstados("GUIPrincipal");
            Estado(sm, "GUIPrincipal");
            GameObject mail = Estado(sm, "GUIMail");
            if (mail != null)
            {
                // Prefab de cada correo de la lista: su foto remota y su controlador
                GameObject prefab = Prefab(mail, "PrefabMail", Tipo("MensajeMailController"));
                if (prefab != null)
                {
                    Component mmc = prefab.GetComponent(Tipo("MensajeMailController"));
                    Campos(mmc, "spFoto");
                    Poner(mmc, "Controlador", mail.GetComponent(Tipo("GUIMail")));
                }
            }
            Estado(sm, "GUIMisiones");
            Estado(sm, "GUIJugador");
            Estado(sm, "GUIInventario");
            EstadosJugador(sm);
            Estado(sm, "GUIPhotos");
            GameObject bonus = Estado(sm, "GUIDailyBonus");
            if (bonus != null)
            {
                // Los cinco días del bonus diario
                Lista(bonus.GetComponent(Tipo("GUIDailyBonus")), "widgetsPremios", 5);
            }
            GameObject fans = Estado(sm, "GUIFans");
            if (fans != null)
            {
                Poner(fans.GetComponent(Tipo("GUIFans")), "EsEnHome", true);
            }
            Estado(sm, "GUIVerTrailer");
            PanelesFullscreen();
            BarraRecursos();
            BarraMenu("Home");
        }

        /// <summary>A scene of screens: StateManager with those states ("Nombre" or "Nombre:Clase"), the full-screen
        /// panels and the HUD bars (menu option barra, "Ninguna" = no bars).</summary>
        static void Pantallas(string barra, string estadoInicial, params string[] estados)
        {
            GameObject sm = GestorEstados(estadoInicial);
            foreach (string e in estados)
            {
                // Only the first two parts are used. "GUIA:GUIB" makes a state GUIA carrying class
                // GUIB, while "GUIA" alone carries class GUIA.
                string[] nc = e.Split(':');
                Estado(sm, nc[0], nc.Length > 1 ? nc[1] : null);
            }
            PanelesFullscreen();
            // Any other value is parsed into the menu bar's option enum, so it must be one of that
            // enum's names or Enum.Parse throws.
            if (barra != "Ninguna")
            {
                BarraRecursos();
                BarraMenu(barra);
            }
        }

        static void EnvSelector()
        {
            Objeto("EnvSelector", null, Tipo("EnvSelector"));
        }

        static void DeveloperPanel()
        {
            Objeto("DeveloperPanel", null, Tipo("DeveloperPanel"));
        }

        // ---------------------------------------------------------------- common pieces

        /// <summary>StateManager root; its children are the states.</summary>
        static GameObject GestorEstados(string estadoInicial)
        {
            GameObject sm = Objeto("StateManager", null, typeof(StateManager));
            // A null initial state is stored as an empty string, never as null.
            sm.GetComponent<StateManager>().EstadoInicial = estadoInicial ?? string.Empty;
            return sm;
        }

        /// <summary>A state: an inactive child of the StateManager named as the state, carrying its class
        /// (by default the class of the same name). Null when the class is not in the build.</summary>
        static GameObject Estado(GameObject sm, string nombre, string clase = null)
        {
            // The class defaults to the state's own name.
            Type t = Tipo(clase ?? nombre);
            if (t == null)
            {
                Console.Error.WriteLine("Escenas: la clase " + (clase ?? nombre) + " no está en el juego; estado " + nombre + " omitido");
                return null;
            }
            // Each state is created inactive, so it starts hidden and GameObject.Find cannot reach
            // it; Hijo uses Transform.Find instead.
            return Objeto(nombre, sm, false, t);
        }

        /// <summary>The full-screen panels (loading, background, flash, popup messages), tagged "Root FullScreen".</summary>
        static GameObject PanelesFullscreen()
        {
            GameObject raiz = Objeto("PanelesFullscreen", null, typeof(UIPanel), typeof(PanelesFullscreen));
            raiz.tag = "Root FullScreen";
            PanelesFullscreen pf = raiz.GetComponent<PanelesFullscreen>();

            // pnLoading must already be filled by the engine placeholders when the root is
            // created, because the loading control hangs from it.
            GameObject carga = Objeto("controlLoading", pf.pnLoading.gameObject, typeof(PanelLoading));
            pf.controlLoading = carga.GetComponent<PanelLoading>();

            // A fresh list is made on every call, and only Mensaje below fills it.
            pf.lsPanelesFront = new List<ParejaPaneleMensaje>();
            // One panel can answer several message types. Each type gets its own pair pointing to
            // the same panel.
            Mensaje(pf, raiz, "MensajeBasico", typeof(GUIMensajeBasico), TiposPanelesMensajes.Basico, TiposPanelesMensajes.Confirmacion);
            Mensaje(pf, raiz, "MensajeObtencion", Tipo("GUIMensajeObtencion"), TiposPanelesMensajes.Obtenciones);
            Mensaje(pf, raiz, "MensajeObtencionEspecial", Tipo("GUIMensajeObtencionEspecial"), TiposPanelesMensajes.ObtencionesEspecial);
            Mensaje(pf, raiz, "MensajeRecarga", Tipo("GUIMensajeRecarga"), TiposPanelesMensajes.Recarga);
            Mensaje(pf, raiz, "MensajeSelector", Tipo("GUIMensajeSelector"), TiposPanelesMensajes.Selector);
            Mensaje(pf, raiz, "MensajeTutorial", Tipo("GUIMensajeTutorial"), TiposPanelesMensajes.Tutorial);
            Mensaje(pf, raiz, "MensajeRecompensas", Tipo("GUIMensajeRecompensas"), TiposPanelesMensajes.RecompensaAnimada);
            Mensaje(pf, raiz, "MensajeSubidaNivel", Tipo("MsjSubidaNvlController"), TiposPanelesMensajes.SubidaNvl);
            Mensaje(pf, raiz, "EscudosGratis", Tipo("GUIEscudosGratis"), TiposPanelesMensajes.EscudosGratis);
            Mensaje(pf, raiz, "CompraGenerica", Tipo("GUICompraGenerica"), TiposPanelesMensajes.Tienda);
            Mensaje(pf, raiz, "CompraEscudos", Tipo("GUICompraEscudos"), TiposPanelesMensajes.TiendaDinero, TiposPanelesMensajes.TiendaEscudos);
            PanelesTienda(pf, raiz);
            PanelesPopups(pf);
            return raiz;
        }

        /// <summary>A popup panel under the full-screen root, registered for those message types.</summary>
        static void Mensaje(PanelesFullscreen pf, GameObject raiz, string nombre, Type clase, params TiposPanelesMensajes[] tipos)
        {
            // A class missing from the build skips the panel, so its message types get no entry in
            // lsPanelesFront.
            if (clase == null)
            {
                return;
            }
            GameObject go = Objeto(nombre, raiz, clase);
            // The class must derive from GUIPanelesFront or this cast throws.
            GUIPanelesFront panel = (GUIPanelesFront)go.GetComponent(clase);
            // La ventana entra y sale con sus tweens (grupo 2), como en el prefab: escala y alfa del panel
            TweenScale escala = panel.pMain.gameObject.AddComponent<TweenScale>();
            // Scale starts at 0.8 and alpha at 0, and both run for 0.25 s.
            escala.from = new Vector3(0.8f, 0.8f, 1f);
            TweenPanelAlpha alfa = panel.pMain.gameObject.AddComponent<TweenPanelAlpha>();
            alfa.from = 0f;
            foreach (UITweener tw in new UITweener[] { escala, alfa })
            {
                // The tweens are disabled so that neither plays when the scene starts.
                tw.duration = 0.25f;
                tw.tweenGroup = 2;
                tw.enabled = false;
            }
            foreach (TiposPanelesMensajes tipo in tipos)
            {
                pf.lsPanelesFront.Add(new ParejaPaneleMensaje { tipo = tipo, panel = panel });
            }
        }

        /// <summary>Resource bar (cash, shields, energy, tickets, fame/level) with its buttons.</summary>
        static void BarraRecursos()
        {
            Type barra = Tipo("BarraRecursosBehavior");
            if (barra == null) return;
            GameObject go = Objeto("BarraRecursos", null, barra);
            Type boton = Tipo("BottonBarraRecursosBehavior");
            // Without the button class the bar is still kept, but it has no buttons.
            if (boton == null) return;
            foreach (string opcion in new[] { "Dinero", "Escudos", "Energia", "Tickets" })
            {
                GameObject b = Objeto("btn" + opcion, go, boton);
                // Each option name must be a member of the enum type of the button's public opcion
                // field, or Enum.Parse throws.
                Poner(b.GetComponent(boton), "opcion", Enum.Parse(boton.GetField("opcion").FieldType, opcion));
            }
        }

        /// <summary>Main menu bar; its buttons (btnHome, btnRetos...) load their scenes.</summary>
        static void BarraMenu(string opcionActual)
        {
            Type barra = Tipo("BarraMenuBehavior");
            Type boton = Tipo("BottonBarraMenuBehavior");
            // The button class is checked only after the bar is built, so a missing button class
            // still leaves the bar with its current option set.
            if (barra == null) return;
            GameObject go = Objeto("BarraMenu", null, barra);
            Component c = go.GetComponent(barra);
            Type tipoOpcion = barra.GetField("opcionActual").FieldType;
            Poner(c, "opcionActual", Enum.Parse(tipoOpcion, opcionActual));
            if (boton == null) return;
            foreach (string opcion in new[] { "Home", "Retos", "Carrera", "Propiedades", "Tienda", "Opciones", "WorldCup" })
            {
                // The bar class must declare a public field btnX for each of these seven names. A
                // field left null is skipped.
                GameObject b = barra.GetField("btn" + opcion).GetValue(c) as GameObject;
                if (b == null) continue;
                Component bb = b.AddComponent(boton);
                Poner(bb, "opcion", Enum.Parse(tipoOpcion, opcion));
            }
        }

        /// <summary>A prefab the state instantiates (an object carrying that class, under the state's inactive
        /// "Prefabs" holder), set in its field.</summary>
        static GameObject Prefab(GameObject estado, string campo, Type clase)
        {
            GameObject p = null;
            if (clase == null) return null;
            // Every component with a public field of that name gets its own new prefab. The last
            // one made is returned, or null when no component has the field.
            foreach (Component c in estado.GetComponents<Component>())
            {
                FieldInfo f = c.GetType().GetField(campo);
                if (f == null) continue;
                GameObject anterior = f.GetValue(c) as GameObject;
                // The previous object is destroyed so the field points only to the new copy. Unity
                // removes it at the end of the frame.
                if (anterior != null) UnityEngine.Object.Destroy(anterior);
                // Active itself (its copies are), kept out of view under an inactive holder as an asset would be
                Transform t = estado.transform.Find("Prefabs");
                // The Prefabs holder is made once per state and reused by later calls.
                GameObject holder = t != null ? t.gameObject : EngineHost.CreateSceneObject("Prefabs", estado, false);
                p = Objeto(campo, holder, true, clase);
                f.SetValue(c, p);
            }
            return p;
        }

        /// <summary>Fields of the game's own component types (which the engine's placeholders don't cover) that the
        /// scene sets: each gets a child named after the field carrying that component.</summary>
        public static void Campos(Component c, params string[] campos)
        {
            if (c == null) return;
            foreach (string campo in campos)
            {
                FieldInfo f = c.GetType().GetField(campo, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                // Fields already set are left alone. Non-public fields count too.
                if (f != null && f.GetValue(c) == null)
                {
                    // This starts at depth 0, so a [Serializable] value's own fields are filled
                    // one level down.
                    f.SetValue(c, Elemento(f.FieldType, campo, c.gameObject, 0));
                }
            }
        }

        /// <summary>A text input child of parent whose submit sends funcion (with the text) to receptor.</summary>
        static void Entrada(GameObject parent, string nombre, GameObject receptor, string funcion)
        {
            GameObject go = Objeto(nombre, parent, typeof(UIInput));
            Objeto("Label", go, typeof(UILabel));
            UIInput input = go.GetComponent<UIInput>();
            input.eventReceiver = receptor;
            input.functionName = funcion;
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>A scene object (engine placeholders fill its engine/NGUI fields) whose serialized fields are
        /// then given what Unity's serializer gives them: strings "", empty lists/arrays, [Serializable] class instances.</summary>
        public static GameObject Objeto(string nombre, GameObject parent, params Type[] componentes)
        {
            return Objeto(nombre, parent, true, componentes);
        }

        public static GameObject Objeto(string nombre, GameObject parent, bool activo, params Type[] componentes)
        {
            // Types that Tipo could not find arrive as null and are dropped. The object is still
            // created without them.
            Type[] tipos = componentes.Where(t => t != null).ToArray();
            GameObject go = EngineHost.CreateSceneObject(nombre, parent, activo, tipos);
            foreach (Type t in tipos)
            {
                Component c = go.GetComponent(t);
                if (c != null)
                {
                    Serializados(c, go, 0);
                }
            }
            return go;
        }

        /// <summary>Class of the game by name (null when that file is not in the build).</summary>
        public static Type Tipo(string nombre)
        {
            // This overload returns null for an unknown name instead of throwing. The name must be
            // the full type name, and it is case-sensitive.
            return Juego.GetType(nombre);
        }

        static void Poner(object obj, string campo, object valor)
        {
            // A null target or an unknown field is ignored silently. A value of the wrong type
            // makes SetValue throw.
            if (obj == null) return;
            FieldInfo f = obj.GetType().GetField(campo, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null)
            {
                f.SetValue(obj, valor);
            }
        }

        /// <summary>Gives serialized fields left null what Unity's deserializer would give them.</summary>
        static void Serializados(object obj, GameObject dueño, int profundidad)
        {
            // This limits the nesting of [Serializable] classes. A component is depth 0, so a
            // class four levels down is created but its fields stay null.
            if (profundidad > 3) return;
            // The loop walks up the class chain but stops at MonoBehaviour, at object and at
            // engine types, whose fields the placeholders own.
            for (Type t = obj.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t.Assembly != Motor; t = t.BaseType)
            {
                // DeclaredOnly makes each inherited field get visited once, at the level that
                // declares it.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // This follows Unity's rule: a field is serialized when it is public or marked
                    // [SerializeField], unless it is [NonSerialized] or readonly.
                    bool serializado = (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized && !f.IsInitOnly;
                    // Only null references are filled, so value types and values already set are
                    // never touched.
                    if (!serializado || f.GetValue(obj) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string))
                    {
                        f.SetValue(obj, string.Empty);
                    }
                    else if (ft.IsArray)
                    {
                        f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(obj, Activator.CreateInstance(ft));
                    }
                    else if (obj is Component && ft.IsAbstract && typeof(Component).IsAssignableFrom(ft) && ft.Assembly == Motor)
                    {
                        // Abstract engine/NGUI type (UITweener...): the placeholder carries a concrete one
                        f.SetValue(obj, Elemento(ft, f.Name, dueño, profundidad));
                    }
                    else if (!(obj is Component) && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)))
                    {
                        // Inside a [Serializable] class the engine's placeholder rule doesn't reach: the prefab's object
                        f.SetValue(obj, Elemento(ft, f.Name, dueño, profundidad));
                    }
                    else if (EsSerializable(ft))
                    {
                        // A nested [Serializable] class instance is created, with its own fields
                        // filled one level deeper.
                        f.SetValue(obj, Elemento(ft, f.Name, dueño, profundidad));
                    }
                }
            }
        }

        static bool EsSerializable(Type ft)
        {
            // GetConstructor(Type.EmptyTypes) only finds a public parameterless constructor.
            // Without one, the field stays null.
            return ft.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetCustomAttribute<SerializableAttribute>() != null
                   && ft.Assembly == Juego && ft.GetConstructor(Type.EmptyTypes) != null;
        }

        /// <summary>One serialized value of type ft named nombre under dueño: a GameObject, a component on a child
        /// (a concrete one for an abstract type), or a [Serializable] class whose own fields hang from a child.</summary>
        static object Elemento(Type ft, string nombre, GameObject dueño, int profundidad)
        {
            if (ft == typeof(GameObject))
            {
                // This makes a bare child object named after the field.
                return EngineHost.CreateSceneObject(nombre, dueño);
            }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                // For an abstract type, the first concrete subclass found in the same assembly is
                // used. If none is found, the value stays null.
                Type concreto = ft.IsAbstract ? ft.Assembly.GetTypes().FirstOrDefault(x => ft.IsAssignableFrom(x) && !x.IsAbstract) : ft;
                if (concreto == null) return null;
                GameObject hijo = EngineHost.CreateSceneObject(nombre, dueño, concreto);
                return hijo.GetComponent(concreto);
            }
            if (EsSerializable(ft))
            {
                object valor = Activator.CreateInstance(ft);
                // The instance's own object fields hang from a new child named nombre.
                Serializados(valor, EngineHost.CreateSceneObject(nombre, dueño), profundidad + 1);
                return valor;
            }
            // Any other type yields null.
            return null;
        }

        /// <summary>Sets an array/list field of a scene component to n elements (the scene's own length), each made as
        /// a serialized value named campo[i] under the component's object.</summary>
        public static void Lista(Component c, string campo, int n)
        {
            if (c == null) return;
            FieldInfo f = c.GetType().GetField(campo, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (f == null) return;
            Type ft = f.FieldType;
            // The field must be an array or a generic type whose first argument is the element
            // type, such as List<T>.
            Type et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
            // Elements are named campo[0] to campo[n-1]. With n = 0 the collection is empty.
            Array arr = Array.CreateInstance(et, n);
            for (int i = 0; i < n; i++)
            {
                arr.SetValue(Elemento(et, campo + "[" + i + "]", c.gameObject, 0), i);
            }
            if (ft.IsArray)
            {
                f.SetValue(c, arr);
            }
            else
            {
                // A list field gets a new list holding the same elements. In either case the old
                // value is replaced.
                IList lista = (IList)Activator.CreateInstance(ft);
                foreach (object o in arr) lista.Add(o);
                f.SetValue(c, lista);
            }
        }
    }
}
