// The scene table's part for the popups of "Root FullScreen" (PanelesFullscreen): what each popup prefab holds beyond
// the placeholders (contents inside its pMain panel, option prefab, reward anchors, level-up player and camera, the
// effect prefabs that the game loads from Resources).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        /// <summary>Completes the popup panels built by PanelesFullscreen() as their prefabs hold them.</summary>
        static void PanelesPopups(PanelesFullscreen pf)
        {
            foreach (GUIPanelesFront panel in pf.lsPanelesFront.Select(p => p.panel).Distinct())
            {
                if (panel is GUIMensajeSelector selector) Selector(selector);
                else if (panel is GUIMensajeObtencionEspecial especial) ObtencionEspecial(especial);
                else if (panel is GUIMensajeRecompensas recompensas) Recompensas(recompensas);
                else if (panel is MsjSubidaNvlController subida) SubidaNivel(subida);
                else if (panel is GUIMensajeObtencion obtencion) CantidadesDentro(obtencion.widgets.widgetsRecompensas);
                DentroDePMain(panel);
            }
        }

        /// <summary>"FatalError" scene: the error screen with its pictures (server error, maintenance).</summary>
        static void PantallaErrorFatal()
        {
            FatalError();
            UIFatalError error = GameObject.Find("FatalError").GetComponent<UIFatalError>();
            error.imagenDefault = new Texture2D(1, 1) { name = "error_servidor" };
            error.imagenMantenimiento = new Texture2D(1, 1) { name = "mantenimiento" };
            error.spImagen.mainTexture = error.imagenDefault;
        }

        /// <summary>What a popup shows lives inside its pMain panel (shown and hidden by OnActivar/OnCerrar); prefabs
        /// that it instantiates go to an inactive holder.</summary>
        static void DentroDePMain(GUIPanelesFront panel)
        {
            Transform pMain = panel.pMain.transform;
            foreach (Transform hijo in panel.transform.Cast<Transform>().ToList())
            {
                if (hijo != pMain) hijo.SetParent(pMain, false);
            }
        }

        /// <summary>Holder (inactive) for the prefabs a popup instantiates.</summary>
        static GameObject Prefabs(Component panel)
        {
            Transform t = panel.transform.Find("Prefabs");
            return t != null ? t.gameObject : EngineHost.CreateSceneObject("Prefabs", panel.gameObject, false);
        }

        /// <summary>Selector: the option list inside a draggable panel, and the option prefab (a label and a button
        /// that sends OnSeleccionar with itself to the popup).</summary>
        static void Selector(GUIMensajeSelector selector)
        {
            GameObject lista = Objeto("Lista", selector.gameObject, typeof(UIDraggablePanel));
            selector.tbOpciones.transform.SetParent(lista.transform, false);

            UnityEngine.Object.Destroy(selector.PrefabOpcion);
            GameObject opcion = Objeto("Opcion", Prefabs(selector), typeof(UIButtonMessage));
            Objeto("Label", opcion, typeof(UILabel));
            opcion.GetComponent<UIButtonMessage>().functionName = "OnSeleccionar";
            selector.PrefabOpcion = opcion;
        }

        /// <summary>"Special" obtained popup: the 3D object effect with its entry, loop and exit animations.</summary>
        static void ObtencionEspecial(GUIMensajeObtencionEspecial especial)
        {
            UnityEngine.Object.Destroy(especial.PrefabEfectoObjeto);
            GameObject efecto = Objeto("EfectoObjeto", Prefabs(especial), typeof(EfectoObjetoObtenido));
            efecto.GetComponent<EfectoObjetoObtenido>().Icono = Objeto("Icono", efecto, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            Animaciones(efecto.GetComponent<EfectoObjetoObtenido>().animador, ("entrada", 0.5f), ("bucle", 1f), ("salida", 0.3f));
            especial.PrefabEfectoObjeto = efecto;
        }

        /// <summary>Animated rewards: anchor set i holds i+1 anchors; the effect prefab and its contents (loaded by
        /// path from Resources) carry their scripts.</summary>
        static void Recompensas(GUIMensajeRecompensas recompensas)
        {
            const int conjuntos = 6;
            recompensas.AnclasRecompensa = new GUIMensajeRecompensas.ConjuntoAnclasRecompensa[conjuntos];
            for (int i = 0; i < conjuntos; i++)
            {
                GameObject raiz = Objeto("Anclas" + (i + 1), recompensas.Ventana);
                raiz.SetActive(false);
                GameObject[] anclas = new GameObject[i + 1];
                for (int j = 0; j <= i; j++)
                {
                    anclas[j] = Objeto("Ancla" + (j + 1), raiz);
                }
                recompensas.AnclasRecompensa[i] = new GUIMensajeRecompensas.ConjuntoAnclasRecompensa { Raiz = raiz, Anclas = anclas };
            }

            // The effect: its animation and the object that holds the content (the prefab's root)
            GameObject efecto = Resources.Load<GameObject>(recompensas.PathPrefabRecompensa);
            if (efecto.GetComponent(typeof(EfectoRecompensaGenerico)) == null)
            {
                Animation anim = efecto.AddComponent<Animation>();
                Animaciones(anim, ("entrada_2d", 0.5f), ("bucle_2d", 1f), ("salida_2d", 0.3f));
                EfectoRecompensaGenerico e = efecto.AddComponent<EfectoRecompensaGenerico>();
                e.Anim = anim;
                e.Contenido2D = efecto;
                // Each kind of content: the amount label, the picture and the item's remote picture
                foreach (string ruta in new[] { e.PathPrefabEscudos, e.PathPrefabCash, e.PathPrefabFama, e.PathPrefabItem, e.PathPrefabPHabilidad, e.PathPrefabSubida })
                {
                    GameObject contenido = Resources.Load<GameObject>(ruta);
                    WidgetContenidoRecompensa w = contenido.AddComponent<WidgetContenidoRecompensa>();
                    w.LabelCantidad = contenido.AddComponent<UILabel>();
                    w.Textura = contenido.AddComponent<UITexture>();
                    w.TexturaRemota = contenido.AddComponent<UIRemoteTexture>();
                    w.WidgetsMejora = new WidgetContenidoRecompensa.WidgetMejora[0];
                }
            }
        }

        /// <summary>Rewards block: four item cells, and each amount label inside its holder (lbCreditos in Creditos...),
        /// which Configurar shows or hides.</summary>
        static void CantidadesDentro(UIBloqueRecompensas bloque)
        {
            Lista(bloque, "wgItems", 4);
            foreach (string r in new[] { "Creditos", "Escudos", "Fama", "PuntosHabilidad", "Tickets", "Energia" })
                ((UILabel)Campo(bloque, "lb" + r)).transform.SetParent(((GameObject)Campo(bloque, r)).transform, false);
        }

        /// <summary>Level-up: the effects panel, and the prefab with the player (Character and its controls) and its camera.</summary>
        static void SubidaNivel(MsjSubidaNvlController subida)
        {
            Campos(subida, "efectosSubida");

            UnityEngine.Object.Destroy(subida.jugCamaraSubidaNvl);
            GameObject prefab = Objeto("JugadorCamaraSubidaNvl", Prefabs(subida), typeof(JugadorCamaraSubidaNvl));
            JugadorCamaraSubidaNvl jc = prefab.GetComponent<JugadorCamaraSubidaNvl>();
            GameObject jugador = Objeto("Jugador", prefab, typeof(ControlesJugador), typeof(Character));
            jc.jugador = jugador.GetComponent<Character>();
            jc.controles = jugador.GetComponent<ControlesJugador>();
            // The camera looks at the player from its general anchor
            jc.controles.CamaraJugador = jc.camara;
            jc.controles.ListadoAnclas = new List<AnclaCamaraJugador>
            {
                new AnclaCamaraJugador { ParteAnclada = EPosicionesCamaraJugador.General, Ancla = Objeto("AnclaGeneral", prefab).transform }
            };
            subida.jugCamaraSubidaNvl = prefab;
        }

        /// <summary>Gives an Animation the clips (name, length) that its prefab had.</summary>
        static void Animaciones(Animation anim, params (string nombre, float duracion)[] clips)
        {
            if (anim == null) return;
            foreach (var c in clips)
            {
                anim.AddClip(new AnimationClip { name = c.nombre, length = c.duracion }, c.nombre);
            }
        }
    }
}
