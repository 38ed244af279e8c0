// The scene table's league/cup screen (state GUILigas of the "Retos" scene): its league and cup page blocks (a page
// controller over the season page and the matchday page or the cup round page), the match row prefab, the prize table
// and the collect panel.
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        /// <summary>GUILigas under the Retos StateManager, with what its prefab holds.</summary>
        static void EstadoLigas(GameObject sm)
        {
            GameObject estado = Estado(sm, "GUILigas");
            if (estado == null) return;
            GUILigas gl = estado.GetComponent<GUILigas>();
            // [HideInInspector]: vacíos en la escena; el juego los busca (GameObject.Find, la órbita de camGeneral)
            gl.personalizacionCompeticiones.banderas = null;
            gl.personalizacionCompeticiones.orbCamara = null;
            gl.panelesLiga = PaginasLiga(estado, gl.bloquePanelesLiga, "Pagina2Jornada", typeof(WidgetsLigaJornada));
            gl.panelesCopa = PaginasLiga(estado, gl.bloquePanelesCopa, "Pagina2Copa", typeof(WidgetsLigaCopa));

            // Tabla de premios: una fila (WidetsPremioLiga) por rango de posiciones
            GameObject premios = Objeto("pnPremios", estado, typeof(GUIPremiosLiga));
            Prefab(premios, "PrefabPremioLiga", typeof(WidetsPremioLiga));
            gl.pnPremios = premios.GetComponent<GUIPremiosLiga>();

            // Recoger recompensas de fin de liga/copa (con el trofeo de la copa)
            gl.pnRecogerRecompensas = Objeto("pnRecogerRecompensas", estado, typeof(GUIRecogerRecompensas)).GetComponent<GUIRecogerRecompensas>();
        }

        /// <summary>The pages of a block: a UIPanelPageController (its page changes send OnCambiarPanel(page) to the state) over a
        /// grid with page 0 the season (WidgetsLigaTemporada) and page 1 the matchday (WidgetsLigaJornada) or the cup round (WidgetsLigaCopa).</summary>
        static PanelLiga[] PaginasLiga(GameObject estado, GameObject bloque, string nombre, System.Type pagina)
        {
            UIPanelPageController pc = Objeto("Paginas", bloque, typeof(UIPanelPageController)).GetComponent<UIPanelPageController>();
            pc.InvokeTarget = estado;
            pc.InvokeMessage = "OnCambiarPanel";
            GameObject grid = Objeto("Grid", pc.gameObject, typeof(UIGrid));
            pc.Grid = grid.GetComponent<UIGrid>();

            WidgetsLigaTemporada temporada = Objeto("Pagina1Temporada", grid, typeof(WidgetsLigaTemporada), typeof(UIPanelPageElement)).GetComponent<WidgetsLigaTemporada>();
            temporada.ultimoPartido = PartidoLiga(Objeto("ultimoPartido", temporada.gameObject, typeof(WidgetsPartidoLiga)));

            GameObject partidos = Objeto(nombre, grid, pagina, typeof(UIPanelPageElement));
            PartidoLiga(Prefab(partidos, "PrefabPartidoLiga", typeof(WidgetsPartidoLiga)));
            return new PanelLiga[] { temporada, partidos.GetComponent<PanelLiga>() };
        }

        /// <summary>A match row: both teams' crests get their remote image.</summary>
        static WidgetsPartidoLiga PartidoLiga(GameObject go)
        {
            WidgetsPartidoLiga w = go.GetComponent<WidgetsPartidoLiga>();
            Campos(w.EquipoIzquierdo.ecEscudo, "spIcono");
            Campos(w.EquipoDerecho.ecEscudo, "spIcono");
            return w;
        }
    }
}
