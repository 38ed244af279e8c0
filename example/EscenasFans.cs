// The scene table's fans screen (the GUIFans state of Home and Opciones: its three tabs, the pages of fan rows with
// their widgets, the reward rows) and the "HomeVisita" scene (visiting a fan's house: the loading state, the visit
// with both players and the fan's house, the gift picker with a row per material).
using System;
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        /// <summary>Completes the GUIFans state of the scene just built: its panels (my fans, get more, rewards), each
        /// answering to the state; the fan rows in pages of four; the reward rows.</summary>
        static void EstadoFans()
        {
            GameObject sm = GameObject.Find("StateManager");
            GameObject estado = sm != null ? Hijo(sm, "GUIFans") : null;
            if (estado == null) return;
            GUIFans gf = estado.GetComponent<GUIFans>();
            Campos(gf, "MisFans", "MasFans", "Premios");
            gf.MisFans.Controlador = gf;
            gf.MasFans.Controlador = gf;
            gf.Premios.Controlador = gf;
            // Lo de cada pestaña cuelga de su panel (se ve solo con su pestaña)
            foreach (Component panel in new Component[] { gf.MisFans, gf.MasFans, gf.Premios })
            {
                Transform pn = panel.transform.Find("pnPanel");
                foreach (Transform hijo in panel.transform)
                {
                    if (hijo != pn) hijo.parent = pn;
                }
            }

            // Mis fans: páginas de cuatro filas; cada fila (FanController) pinta su WidgetFan completo o vacío (invitación)
            MultiPageController mp = Paginas(gf.MisFans.pnPanel.gameObject, "Paginas", typeof(FanController), 4);
            gf.MisFans.mpControlPaginado = mp;
            foreach (string prefab in new[] { "PrefabCompleto", "PrefabNulo" })
            {
                GameObject w = Prefab(mp.ElementPrefab, prefab, typeof(WidgetFan));
                w.GetComponent<WidgetFan>().escudo = EscudoRegistro("escudo", w);
            }

            // Premios: una fila por premio con su progreso
            Prefab(gf.Premios.gameObject, "PrefabPremios", typeof(PremioController));
        }

        /// <summary>HomeVisita: GUIPreparandoVisita (asks for the visit) -> GUIPrincipalVisitas (both players, the fan's
        /// house loaded additively, the drag zone, the wall a gift is dropped on) -> GUIRegalar (the gift picker).</summary>
        static void HomeVisita()
        {
            GameObject sm = GestorEstados("GUIPreparandoVisita");
            GameObject preparando = Estado(sm, "GUIPreparandoVisita");
            GameObject visita = Estado(sm, "GUIPrincipalVisitas");
            GameObject regalar = Estado(sm, "GUIRegalar");
            GUIPrincipalVisitas gv = visita.GetComponent<GUIPrincipalVisitas>();
            preparando.GetComponent<GUIPreparandoVisita>().Principal = gv;
            regalar.GetComponent<GUIRegalar>().Principal = gv;

            // El jugador y el fan visitado, en 3D
            Reponer(gv, "Jugador", Avatar("Jugador", null, "jugador"));
            Reponer(gv, "JugadorVisitado", Avatar("JugadorVisitado", null, "visitado"));

            // La casa del fan: se carga cuando llegan los datos de la visita (su idcasa)
            Campos(gv, "procesoCarga");
            gv.procesoCarga.CasasDisponibles = Casas;
            gv.procesoCarga.AutoCargarAlArrancar = false;

            // Cámara de la casa (mira al fondo) y la pared donde se deja el regalo con doble toque
            GameObject camara = Objeto("CamaraCasa", null, typeof(Camera));
            camara.transform.position = new Vector3(0f, 1f, -10f);
            Reponer(gv, "CamaraJugador", camara.GetComponent<Camera>());
            GameObject pared = Objeto("ParedRegalos", null, typeof(BoxCollider));
            pared.transform.position = new Vector3(0f, 1f, 0f);
            pared.GetComponent<BoxCollider>().size = new Vector3(40f, 20f, 1f);

            // Zona de arrastre sobre la casa: manda el arrastre y el doble toque al estado de la visita
            GameObject zona = Objeto("ZonaScroll", null, typeof(ScrollCasa));
            Reemplazar(zona.GetComponent<ScrollCasa>(), "Controlador", visita);

            // Selector de regalos: una fila por material del inventario
            Campos(regalar.GetComponent<GUIRegalar>(), "spRegaloSeleccionado");
            GameObject fila = Prefab(regalar, "PrefabItems", typeof(WidgetItemRegalable));
            Campos(fila.GetComponent<WidgetItemRegalable>(), "spImagen");

            PanelesFullscreen();
        }
    }
}
