// The scene table's World Cup scene: the hub (GUIWorldCup), the match hub (GUIWorldCupMatch with its match, ranking,
// chat, round and prize views), the play event (GUIWorldCupPlayEvent with RetosPlayer and the two 3D players) and my
// national squad (GUIMySelection), with the prefabs their lists instantiate.
using System;
using System.Reflection;
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        /// <summary>WorldCup: the states of the World Cup, the full-screen panels and the HUD bars.</summary>
        static void EscenaMundial()
        {
            GameObject sm = GestorEstados("GUIWorldCup");
            Estado(sm, "GUIWorldCup");

            // La cámara principal del estadio: se ancla al punto del partido (CamaraAnclable)
            GameObject camara = Objeto("CamaraPrincipal", null, typeof(Camera), Tipo("CamaraAnclable"));

            GameObject partido = Estado(sm, "GUIWorldCupMatch");
            if (partido != null)
            {
                Component gm = partido.GetComponent(Tipo("GUIWorldCupMatch"));
                Poner(gm, "CamaraPrincipal", camara.GetComponent<Camera>());
                CamposJuego(gm, 0);

                // Vista del partido: la animación de los puntos ganados y los jugadores del campo
                Component mv = (Component)Campo(gm, "MatchViewController");
                foreach (string lado in new[] { "LocalTeamView", "VisitorTeamView" })
                {
                    object tv = Campo(mv, lado);
                    Animation anim = (Animation)Campo(tv, "Animation");
                    anim.AddClip(new AnimationClip { name = "puntos", length = 0.5f }, "puntos");
                    Poner(tv, "AnimationName", "puntos");
                }
                Component campo = (Component)Campo(mv, "RandomPlayersRoot");
                // El campo: límites del objetivo común y cada cuánto se mueve
                Poner(campo, "xMin", -30f); Poner(campo, "xMax", 30f); Poner(campo, "zMin", -20f); Poner(campo, "zMax", 20f);
                Poner(campo, "XGoalJitter", 15f); Poner(campo, "ZGoalJitter", 10f);
                Poner(campo, "TimeInterval", 3f); Poner(campo, "TimeIntervalJitter", 1f);
                Poner(campo, "Locals", JugadoresCampo(campo.gameObject, "Local", 2));
                Poner(campo, "Visitors", JugadoresCampo(campo.gameObject, "Visitante", 2));

                // Clasificación de selecciones (una fila por país) y el chat de la selección
                Component rv = (Component)Campo(gm, "RankingViewController");
                Component fila = PrefabDe(rv, "RankingPrefab", Tipo("WorldCupRankingCountryRow"));
                CamposJuego(fila, 0);
                // Colores por puesto (1º, 2º, 3º, 4-5, 6-10, 11-15, resto) y la animación del botón de unirse
                Poner(fila, "PositionColors", new[] { Color.yellow, Color.white, Color.red, Color.green, Color.cyan, Color.blue, Color.grey });
                Poner(fila, "BackgroundSprites", new[] { Objeto("Fondo", fila.gameObject, typeof(UISprite)).GetComponent<UISprite>() });
                Animation boton = (Animation)Campo(fila, "JoinButtonAnimation");
                boton.AddClip(new AnimationClip { name = "WCRankingButtonAnimation", length = 0.5f }, "WCRankingButtonAnimation");
                Component chat = (Component)Campo(rv, "Chat");
                CamposJuego(chat, 0);
                Objeto("Label", PrefabDe(chat, "PrefabMensaje", typeof(UIWidget)).gameObject, typeof(UILabel));

                // Partidos de la ronda y premios de la temporada
                Component info = (Component)Campo(gm, "InfoViewController");
                CamposJuego(PrefabDe(info, "RowPrefab", Tipo("WorldCupRoundInfoRow")), 0);
                Component premios = (Component)Campo(gm, "RewardsViewController");
                Component filaPremio = PrefabDe(premios, "RowPrefab", Tipo("WorldCupPrizeCategoryRow"));
                CamposJuego(filaPremio, 0);
                Lista(filaPremio, "RewardContainers", 4);
                object[] tipos = { 1, 3, 4, 9 };
                Array cont = (Array)Campo(filaPremio, "RewardContainers");
                Type tTipo = Tipo("WorldCup").GetNestedType("SeasonRewardType");
                for (int i = 0; i < cont.Length; i++) Poner(cont.GetValue(i), "RewardType", Enum.ToObject(tTipo, tipos[i]));
            }

            // RetosPlayer va en el propio estado (GUIWorldCupPlayEvent lo busca con GetComponent)
            GameObject jugada = Tipo("GUIWorldCupPlayEvent") == null ? null
                : Objeto("GUIWorldCupPlayEvent", sm, false, Tipo("GUIWorldCupPlayEvent"), Tipo("RetosPlayer"));
            if (jugada != null)
            {
                Component ge = jugada.GetComponent(Tipo("GUIWorldCupPlayEvent"));
                CamposJuego(ge, 0);
                // Los botones de las dos opciones avisan al estado (SeleccionarOpcion1/2), como sus UIButtonMessage
                Component vc = (Component)Campo(ge, "ViewController");
                Component botones = (Component)Campo(vc, "ButtonsContainer");
                Poner(botones, "ReceptorEventos", jugada);
                Poner(botones, "MensajeBotonIzquierdo", "SeleccionarOpcion1");
                Poner(botones, "MensajeBotonDerecho", "SeleccionarOpcion2");

                // RetosPlayer en el propio estado, con los dos jugadores 3D y las escenas de juego
                GameObject[] perso = JugadoresDeJuego();
                GameObject jugador = perso[0], oponente = perso[1];
                jugador.SetActive(false);
                oponente.SetActive(false);
                Component player = jugada.GetComponent(Tipo("RetosPlayer"));
                Poner(player, "Jugador", jugador.transform);
                Poner(player, "Oponente", oponente.transform);
                Poner(player, "Camara", camara.transform);
                Poner(player, "PrefabsEscena", EscenasDeJuego(jugada));
                Poner(player, "PrefabsJugadores", new GameObject[0]);
            }

            GameObject seleccion = Estado(sm, "GUIMySelection");
            if (seleccion != null)
            {
                Component gs = seleccion.GetComponent(Tipo("GUIMySelection"));
                CamposJuego(gs, 0);
                Component sv = (Component)Campo(gs, "SelectionViewController");
                Component filaSel = PrefabDe(sv, "RowPrefab", Tipo("WorldCupSelectionPlayerRow"));
                Campos(EscudoDe(filaSel.gameObject), "spIcono");
                Poner(filaSel, "ShieldConfig", filaSel.GetComponentInChildren(Tipo("UIEscudoConfigurable"), true));
            }

            PanelesFullscreen();
            BarraRecursos();
            BarraMenu("WorldCup");
        }

        /// <summary>A prefab held by a component of a view (not the state): an object carrying that class, under the
        /// view's inactive "Prefabs" holder, set in its field; returns its component.</summary>
        static Component PrefabDe(Component c, string campo, Type clase)
        {
            Transform t = c.transform.Find("Prefabs");
            GameObject holder = t != null ? t.gameObject : EngineHost.CreateSceneObject("Prefabs", c.gameObject, false);
            GameObject p = Objeto(campo, holder, true, clase);
            Poner(c, campo, p);
            return p.GetComponent(clase);
        }

        /// <summary>The low-poly players of one side of the field (FieldRandomPlayers): a body that moves to the goal.</summary>
        static GameObject[] JugadoresCampo(GameObject campo, string nombre, int n)
        {
            GameObject[] l = new GameObject[n];
            for (int i = 0; i < n; i++)
            {
                l[i] = Objeto(nombre + (i + 1), campo, false, typeof(Animation), Tipo("UltralowMovementController"), Tipo("UltralowAnimationController"));
                l[i].transform.position = new Vector3((i - n / 2f) * 10f, 0f, nombre == "Local" ? -10f : 10f);
                Animation anim = l[i].GetComponent<Animation>();
                foreach (string a in new[] { "ultralow_prepared_loop", "ultralow_walk_loop", "ultralow_run_loop" })
                    anim.AddClip(new AnimationClip { name = a, length = 1f, wrapMode = WrapMode.Loop }, a);
                l[i].SetActive(true);
                Objeto("Cuerpo", l[i], typeof(MeshRenderer));
            }
            return l;
        }
    }
}
