// The scene table's "Tienda" scene (shop): the hub, packs store, older packs screen, item shop, locker and item
// upgrade states, the 3D player they all dress (Character + ControlesJugador with one camera anchor per framing),
// the prefabs the states instantiate and the array lengths the placeholder rule can't know.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        static void Tienda()
        {
            GameObject jugador = JugadorVestible("Jugador");
            Component personaje = jugador.GetComponent(Tipo("Character"));
            Component controles = jugador.GetComponent(Tipo("ControlesJugador"));

            GameObject sm = GestorEstados("GUITienda");

            GameObject hub = Estado(sm, "GUITienda");
            Reponer(Componente(hub, "GUITienda"), "ControlesJugador", controles);

            GameObject packs = Estado(sm, "GUIPacksStore");
            if (packs != null)
            {
                // El controlador de la lista de packs: otra parte del mismo estado
                Component gps = Componente(packs, "GUIPacksStore");
                Component vc = ControladorDeVista(gps, jugador);
                GameObject pack = Prefab(vc.gameObject, "PackItemPrefab", Tipo("StorePackView"));
                Lista(pack.GetComponent(Tipo("StorePackView")), "RemoteTextures", 4);
                Poner(pack.GetComponent(Tipo("StorePackView")), "DragPanelContents", pack.AddComponent<UIDragPanelContents>());
                EfectoPack(vc.gameObject, "PrefabPackBought");
                ((GameObject)Campo(vc, "PanelPackBought")).SetActive(false);
            }

            GameObject viejos = Estado(sm, "GUITiendaPacks");
            if (viejos != null)
            {
                Component gtp = Componente(viejos, "GUITiendaPacks");
                Reponer(gtp, "PersonajeVestible", personaje);
                Prefab(viejos, "PrefabPacks", Tipo("WidgetsPackTienda"));
                GameObject detalle = Prefab(viejos, "PrefabItemsPack", Tipo("WidgetsDetallesItemPack"));
                Campos(detalle.GetComponent(Tipo("WidgetsDetallesItemPack")), "txIcono");
                EfectoPack(viejos, "PrefabEfectoPackObtenido");
            }

            GameObject objetos = Estado(sm, "GUITiendaObjetos");
            if (objetos != null)
            {
                Component gto = Componente(objetos, "GUITiendaObjetos");
                Reponer(gto, "PersonajeVestible", personaje);
                Prefab(objetos, "PrefabItems", Tipo("ObjetoComprableTienda"));
                Prefab(objetos, "PrefabItemsLimitados", Tipo("ObjetoComprableTienda"));
            }

            GameObject locker = Estado(sm, "GUILocker");
            if (locker != null)
            {
                // Vista del vestuario: páginas infinitas de celdas LockerItem (6 por página)
                Component gl = Componente(locker, "GUILocker");
                Component vc = ControladorDeVista(gl, jugador);
                Lista(vc, "NewCheckboxSprites", 5);
                Campos(vc, "PageController");
                Component pc = (Component)Campo(vc, "PageController");
                Serializados(pc, pc.gameObject, 0);
                Poner(pc, "DataSource", vc);
                Poner(pc, "ElementsPerPage", 6);
                Poner(pc, "Animated", false);
                GameObject celda = Prefab(pc.gameObject, "ElementPrefab", Tipo("LockerItem"));
                Campos(celda.GetComponent(Tipo("LockerItem")), "RemoteTexture");
            }

            GameObject mejora = Estado(sm, "GUIMejoraObjetos");
            if (mejora != null)
            {
                Component gmo = Componente(mejora, "GUIMejoraObjetos");
                Reponer(gmo, "PersonajeVestible", personaje);
                // El selector de atributo: casillas de opción única dentro de su panel
                GameObject selector = (GameObject)Campo(gmo, "pnSelectorAtributo");
                foreach (string cb in new[] { "cbAtaque", "cbDefensa", "cbMoral", "cbTecnica", "cbVelocidad" })
                {
                    GameObject casilla = Objeto(cb, selector, Tipo("WidgetsCheckboxSelectorHabilidades"), typeof(UICheckbox));
                    casilla.GetComponent<UICheckbox>().radioButtonRoot = selector.transform;
                    Poner(gmo, cb, casilla.GetComponent(Tipo("WidgetsCheckboxSelectorHabilidades")));
                }
                // Cada deslizador avisa al estado al moverlo (Slider1OnChange...)
                for (int i = 1; i <= 3; i++)
                {
                    UISlider sld = (UISlider)Campo(Campo(gmo, "wSlider" + i), "sldIncremento");
                    sld.eventReceiver = mejora;
                    sld.functionName = "Slider" + i + "OnChange";
                }
            }

            // Al destruirse la escena sin compra, pide un intersticial
            Objeto("AdWatcherTienda", null, Tipo("AdWatcherTienda"));

            PanelesFullscreen();
            BarraRecursos();
            BarraMenu("Tienda");
        }

        /// <summary>The shop's popups under "Root FullScreen" (every scene has them): the shields and the cash shops (the
        /// same GUICompraEscudos prefab, Dinero set on the cash one) with their package rows, the abilities summary shown
        /// after buying, and the free shields panel with its three pages (link account, video, offerwall).</summary>
        static void PanelesTienda(PanelesFullscreen pf, GameObject raiz)
        {
            Type compra = Tipo("GUICompraEscudos");
            if (compra != null)
            {
                // La tienda de dinero: el mismo panel con Dinero; la de escudos se queda con TiendaEscudos
                pf.lsPanelesFront.RemoveAll(x => x.tipo == TiposPanelesMensajes.TiendaDinero);
                Mensaje(pf, raiz, "CompraDinero", compra, TiposPanelesMensajes.TiendaDinero);
                foreach (ParejaPaneleMensaje pm in pf.lsPanelesFront.Where(x => x.panel.GetType() == compra))
                {
                    GameObject panel = pm.panel.gameObject;
                    Poner(pm.panel, "Dinero", pm.tipo == TiposPanelesMensajes.TiendaDinero);
                    GameObject fila = Prefab(panel, "PrefabPaquete", Tipo("PaqueteEscudos"));
                    Prefab(panel, "PrefabPaqueteGratis", Tipo("PaqueteGratis"));
                    // Sus botones de comprar mandan OnComprar a la fila
                    Component w = fila.GetComponent(Tipo("PaqueteEscudos"));
                    object widgets = Campo(w, "widgets");
                    foreach (string boton in new[] { "btComprar", "btComprarEspecial" })
                    {
                        UIButtonMessage bm = ((Component)Campo(widgets, boton)).gameObject.AddComponent<UIButtonMessage>();
                        bm.target = fila;
                        bm.functionName = "OnComprar";
                    }
                }
            }

            // Habilidades: el resumen con lo que se lleva puesto (tras comprar o ponerse objetos)
            Type habilidades = Tipo("GUIMensajeHabilidades");
            if (habilidades != null && !pf.lsPanelesFront.Any(x => x.tipo == TiposPanelesMensajes.Habilidades))
            {
                Mensaje(pf, raiz, "MensajeHabilidades", habilidades, TiposPanelesMensajes.Habilidades);
                Component panel = pf.lsPanelesFront.Last().panel;
                Campos(panel, "resumenHabilidades");
                Component resumen = (Component)Campo(panel, "resumenHabilidades");
                Serializados(resumen, resumen.gameObject, 0);
            }

            ParejaPaneleMensaje gratis = pf.lsPanelesFront.FirstOrDefault(x => x.tipo == TiposPanelesMensajes.EscudosGratis);
            if (gratis != null)
            {
                Component panel = gratis.panel;
                Campos(panel, "menu");
                Component menu = (Component)Campo(panel, "menu");
                Serializados(menu, menu.gameObject, 0);
                Lista(menu, "PageMarkers", 3);
                foreach (UICheckbox marca in (UICheckbox[])Campo(menu, "PageMarkers"))
                {
                    marca.radioButtonRoot = menu.transform;
                }
                Reponer(menu, "InvokeTarget", panel.gameObject);
                Poner(menu, "InvokeMessage", "OnCambiar");
                UIGrid grid = (UIGrid)Campo(menu, "Grid");
                string[] botones = { "BotonPRINOTRA", "BotonVerVideo", "BotonTapjoy" };
                for (int i = 0; i < botones.Length; i++)
                {
                    GameObject pagina = Objeto("Pagina" + i, grid.gameObject, Tipo("UIPanelPageElement"));
                    GameObject boton = Objeto(botones[i], pagina, Tipo("ElementoTiendaGratis"));
                    Poner(panel, botones[i], boton.GetComponent(Tipo("ElementoTiendaGratis")));
                }
            }
        }

        /// <summary>The shields shop inside a match (GUIJugarReto.VentanaCompra, opened with OnConfigurar): a
        /// GUICompraStandalone with its own message box and package rows; closing it sends OcultarTienda to the match.
        /// For the Retos scene's builder to call on its VentanaCompra.</summary>
        internal static void VentanaCompraStandalone(GameObject ventana, GameObject partido)
        {
            Type tipo = Tipo("GUICompraStandalone");
            if (tipo == null || ventana == null) return;
            GameObject go = Objeto("CompraStandalone", ventana, tipo);
            Component c = go.GetComponent(tipo);
            Poner(c, "Controlador", partido);
            Poner(c, "MensajeCerrar", "OcultarTienda");
            Campos(c, "MensajeStandalone");
            Component mensaje = (Component)Campo(c, "MensajeStandalone");
            Serializados(mensaje, mensaje.gameObject, 0);
            Campos(mensaje, "TexturaRemota");
            Prefab(go, "PrefabPaquete", Tipo("PaqueteEscudos"));
            Prefab(go, "PrefabPaqueteGratis", Tipo("PaqueteGratis"));
        }

        /// <summary>The pack-bought effect prefab (EfectoPackObtenido) of that state's field: its entry, loop and exit
        /// animations and one item icon (a root and its 3D icon) per item a pack holds.</summary>
        static void EfectoPack(GameObject estado, string campo)
        {
            Component efecto = Prefab(estado, campo, Tipo("EfectoPackObtenido")).GetComponent(Tipo("EfectoPackObtenido"));
            Lista(efecto, "elementos", 4);
            Animaciones((Animation)Campo(efecto, "animador"), ("entrada", 0.5f), ("bucle", 1f), ("salida", 0.3f));
        }

        /// <summary>The 3D player the shop dresses: Character (its model prefab) and ControlesJugador with its camera
        /// and one anchor per framing (general and one per wardrobe slot).</summary>
        static GameObject JugadorVestible(string nombre)
        {
            Type tControles = Tipo("ControlesJugador");
            GameObject jugador = Objeto(nombre, null, Tipo("Character"), tControles);
            Component controles = jugador.GetComponent(tControles);
            FieldInfo fAnclas = tControles.GetField("ListadoAnclas");
            System.Collections.IList anclas = (System.Collections.IList)fAnclas.GetValue(controles);
            Type tAncla = Tipo("AnclaCamaraJugador");
            Type tPosicion = Tipo("EPosicionesCamaraJugador");
            GameObject raiz = EngineHost.CreateSceneObject("Anclas", jugador);
            foreach (object posicion in Enum.GetValues(tPosicion))
            {
                object ancla = Activator.CreateInstance(tAncla);
                Poner(ancla, "ParteAnclada", posicion);
                Poner(ancla, "Ancla", EngineHost.CreateSceneObject("Ancla" + posicion, raiz).transform);
                anclas.Add(ancla);
            }
            return jugador;
        }

        /// <summary>The view controller of a shop state (its ViewController field, filled as the scene holds it),
        /// pointing back at the state and at the wearable player.</summary>
        static Component ControladorDeVista(Component estado, GameObject jugador)
        {
            Campos(estado, "ViewController");
            Component vc = (Component)Campo(estado, "ViewController");
            Serializados(vc, vc.gameObject, 0);
            Poner(vc, "Controller", estado);
            Reponer(vc, "Player", jugador);
            return vc;
        }

        static Component Componente(GameObject go, string clase)
        {
            return go != null ? go.GetComponent(Tipo(clase)) : null;
        }

        static object Campo(object obj, string campo)
        {
            FieldInfo f = obj.GetType().GetField(campo, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            return f != null ? f.GetValue(obj) : null;
        }
    }
}
