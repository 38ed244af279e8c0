// The scene table, sign-up part: the CreadorPersonaje scene (avatar, player data, signing newspaper, starting league,
// first team, contract) and the Oferta scene (a league's team offer), with the 3D player they share.
using System;
using System.Linq;
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        /// <summary>Scene "CreadorPersonaje": the creation states around one 3D player and its snapshot camera.</summary>
        static void CreadorPersonaje()
        {
            GameObject jugador = PersonajeRegistro("Jugador");
            Character personaje = jugador.GetComponentInChildren<Character>();
            ControlesJugador controles = jugador.GetComponentInChildren<ControlesJugador>();
            GameObject foto = Objeto("CamaraScreenshots", null, typeof(Camera), typeof(ScreenshotCamera));
            ScreenshotCamera camaraFoto = foto.GetComponent<ScreenshotCamera>();
            camaraFoto.Target = jugador.transform;

            GameObject sm = GestorEstados("GUICreadorPersonajes");

            GameObject creador = Estado(sm, "GUICreadorPersonajes");
            GUICreadorPersonajes gc = creador.GetComponent<GUICreadorPersonajes>();
            gc.Jugador = jugador.transform;
            gc.CamaraScreenshots = camaraFoto;
            gc.MaxCaracteresDorsal = 12;
            gc.TotalCabezas = 4;
            gc.TotalPelos = 3;
            gc.TotalColoresPelo = 3;
            gc.TotalPieles = 3;
            gc.TotalVellos = 4;
            gc.TexturasCabeza = TexturasRegistro("cabeza", 4);
            gc.TexturasPelo = TexturasRegistro("pelo", 3);
            gc.TexturasColorPelo = TexturasRegistro("colorpelo", 3);
            gc.TexturasPiel = TexturasRegistro("piel", 3);
            gc.TexturasVellos = TexturasRegistro("vello", 4);
            gc.IconoPorDefecto = new Texture2D(64, 64) { name = "icono" };
            Prefab(creador, "PrefabElemento", typeof(UIPanelPageElement));
            gc.PrefabElemento.AddComponent<UITexture>();
            gc.PrefabElemento.AddComponent<UIRemoteTexture>();
            // Selectores de página del aspecto: cada cambio de página llama al estado con el índice elegido
            gc.PanelCabeza = SelectorPaginas(creador, gc.PanelGUI, "PanelCabeza", "OnCambiarCabeza");
            gc.PanelPelo = SelectorPaginas(creador, gc.PanelGUI, "PanelPelo", "OnCambiarPelo");
            gc.PanelVello = SelectorPaginas(creador, gc.PanelGUI, "PanelVello", "OnCambiarVello");
            gc.PanelColorPiel = SelectorPaginas(creador, gc.PanelGUI, "PanelColorPiel", "OnCambiarColorPiel");
            gc.PanelColorPelo = SelectorPaginas(creador, gc.PanelGUI, "PanelColorPelo", "OnCambiarColorPelo");
            gc.PanelRopa = SelectorPaginas(creador, gc.PanelGUI, "PanelRopa", "OnCambiarRopa");
            // El nombre: al enviar el campo se valida
            UIInput nombre = gc.LabelNombreJugadorInput;
            nombre.eventReceiver = creador;
            nombre.functionName = "OnValidarNombre";

            GameObject datos = Estado(sm, "GUIDatosPersonaje");
            GUIDatosPersonaje gd = datos.GetComponent<GUIDatosPersonaje>();
            gd.LabelNombreJugadorInput.eventReceiver = datos;
            gd.LabelNombreJugadorInput.functionName = "OnValidarNombre";
            // Selector de posición: una casilla por posición de campo, cada una llama a su Seleccionar<Pos>
            foreach (string pos in new[] { "DefensaLateralDerecho", "DefensaLateralIzquierdo", "DefensaCentralDerecho",
                "DefensaCentralIzquierdo", "MedioDerecho", "MedioIzquierdo", "MedioDefensivo", "MedioCentral", "Delantero", "DelanteroExtremo" })
            {
                GameObject chk = Objeto("chk" + pos, gd.SelectorPosicion, typeof(UICheckbox));
                UICheckbox c = chk.GetComponent<UICheckbox>();
                c.eventReceiver = datos;
                c.functionName = "Seleccionar" + pos;
            }

            GameObject periodico = Estado(sm, "GUIPeriodicoFichaje");
            GUIPeriodicoFichaje gp = periodico.GetComponent<GUIPeriodicoFichaje>();
            gp.Jugador = jugador.transform;
            gp.CamaraScreenShotsPeriodico = camaraFoto;

            GameObject ligas = Estado(sm, "GUISeleccionarLiga");
            GUISeleccionarLiga gl = ligas.GetComponent<GUISeleccionarLiga>();
            gl.ControlJugador = controles;
            gl.PageController = Paginas(ligas, "PageController", typeof(SelectorLiga), 3);
            Campos(gl.PageController.ElementPrefab.GetComponent<SelectorLiga>(), "ImagenPais");

            GameObject equipo = Estado(sm, "GUIEquipoInicial", "GUISeleccionarEquipo");
            SeleccionEquipo(equipo, personaje, controles, false);

            GameObject firma = Estado(sm, "GUIFirmaContrato");
            GUIFirmaContrato gf = firma.GetComponent<GUIFirmaContrato>();
            gf.CamaraScreenShots = camaraFoto;
            EscudoRegistro("EscudoEquipo", gf.Escudo);

            PanelesFullscreen();
        }

        /// <summary>The camera path of the login select screen (GUILoginSelect.AnimacionCamara): a camera and the
        /// points it travels over the stadium.</summary>
        static void CaminoCamara(GameObject select)
        {
            GameObject cam = Objeto("CamaraEstadio", select, typeof(Camera), typeof(PathAnimation));
            PathAnimation pa = cam.GetComponent<PathAnimation>();
            pa.Puntos = new[] { new Vector3(0f, 10f, -40f), new Vector3(20f, 8f, -20f), new Vector3(0f, 6f, 0f) }
                .Select((v, i) => { Transform t = Objeto("PuntoCamara" + (i + 1), select).transform; t.position = v; return t; }).ToArray();
            select.GetComponent<GUILoginSelect>().AnimacionCamara = pa;
        }

        /// <summary>Scene "Oferta": the offer of a league team (GUISeleccionarEquipo alone) and the press presentation.</summary>
        static void Oferta()
        {
            GameObject jugador = PersonajeRegistro("Jugador");
            GameObject sm = GestorEstados("GUIEquipoInicial");
            GameObject equipo = Estado(sm, "GUIEquipoInicial", "GUISeleccionarEquipo");
            SeleccionEquipo(equipo, jugador.GetComponentInChildren<Character>(), jugador.GetComponentInChildren<ControlesJugador>(), true);
            Estado(sm, "GUIPresentacionEquipo");
            PanelesFullscreen();
        }

        /// <summary>Scene "Prensa_1", loaded additively by GUISeleccionarEquipo: the press room whose logo panel shows the
        /// offering team's crest.</summary>
        static void Prensa()
        {
            Objeto("prensa_panel_logo", null, typeof(MeshRenderer));
        }

        /// <summary>GUISeleccionarEquipo's scene fields: the player, three offer cards, the crests' remote images.</summary>
        static void SeleccionEquipo(GameObject estado, Character personaje, ControlesJugador controles, bool standalone)
        {
            GUISeleccionarEquipo ge = estado.GetComponent<GUISeleccionarEquipo>();
            ge.PersonajeJugador = personaje;
            ge.ControlJugador = controles;
            ge.Standalone = standalone;
            ge.SelectoresEquipo = new SelectorEquipo[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject s = Objeto("SelectorEquipo" + (i + 1), ge.PanelOfertaMultiple, typeof(SelectorEquipo));
                SelectorEquipo se = s.GetComponent<SelectorEquipo>();
                EscudoRegistro("Escudo", se.Escudo);
                ge.SelectoresEquipo[i] = se;
            }
            Campos(ge.PanelOfertaSimple.Escudo, "spIcono");
            Campos(ge.PanelEquipoActual.Escudo, "spIcono");
        }

        /// <summary>A team crest under parent: UIEscudoConfigurable with its remote image.</summary>
        static UIEscudoConfigurable EscudoRegistro(string nombre, GameObject parent)
        {
            UIEscudoConfigurable e = Objeto(nombre, parent, typeof(UIEscudoConfigurable)).GetComponent<UIEscudoConfigurable>();
            Campos(e, "spIcono");
            return e;
        }

        /// <summary>A UIPanelPageController under parent (the state's PanelGUI, which Reactivar reaches) whose page changes send
        /// mensaje (with the page index) to the state.</summary>
        static UIPanelPageController SelectorPaginas(GameObject estado, GameObject parent, string nombre, string mensaje)
        {
            GameObject go = Objeto(nombre, parent, typeof(UIPanelPageController));
            UIPanelPageController pc = go.GetComponent<UIPanelPageController>();
            pc.InvokeTarget = estado;
            pc.InvokeMessage = mensaje;
            return pc;
        }

        /// <summary>A MultiPageController under parent: pages of porPagina elements, each a copy of an element prefab
        /// carrying the given class.</summary>
        static MultiPageController Paginas(GameObject parent, string nombre, Type elemento, int porPagina)
        {
            GameObject go = Objeto(nombre, parent, typeof(MultiPageController));
            MultiPageController mp = go.GetComponent<MultiPageController>();
            mp.ElementsPerPage = porPagina;
            Prefab(go, "PagePrefab", typeof(UIGrid));
            Prefab(go, "ElementPrefab", elemento);
            return mp;
        }

        /// <summary>Blank textures named nombre-1..n (the art the scene assigns).</summary>
        static Texture2D[] TexturasRegistro(string nombre, int n)
        {
            return Enumerable.Range(1, n).Select(i => new Texture2D(64, 64) { name = nombre + "-" + i }).ToArray();
        }

        /// <summary>
        /// The 3D player of the creation screens: the shared avatar (EscenasJugador.Avatar) under a root "Jugador", plus
        /// what creation uses: the photo pose and the beard decals of every head (as many beards as the creator offers).
        /// </summary>
        static GameObject PersonajeRegistro(string nombre)
        {
            GameObject raiz = Objeto(nombre, null);
            GameObject go = Avatar("Personaje", raiz, "Jugador");
            Character ch = go.GetComponent<Character>();
            ch.CharacterPrefab.GetComponent<Animation>().AddClip(new AnimationClip { name = "posefoto", length = 1f }, "posefoto");
            ch.NumBeards = 4;
            ch.NumColorBeards = 3;
            ch.Vellos = Enumerable.Range(1, 4).Select(c => new Character.ConfigVello
            {
                Pieza = "cabeza-" + c,
                Tipos = Enumerable.Range(1, 4).Select(t => new Character.TexturasVello { Tipo = "barba" + t, Texturas = TexturasRegistro("barba-" + t, 4) }).ToArray()
            }).ToArray();
            return raiz;
        }
    }
}
