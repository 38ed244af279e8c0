// The scene table, player screens: the Home states GUIJugador (player card with its skills, team bonus and
// personalise panels) and GUIInventario, the 3D player avatar (Character + ControlesJugador) and the Crafting scene.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        // ---------------------------------------------------------------- Home: player card and inventory

        /// <summary>Fills the Home states GUIJugador and GUIInventario (created by Home()) with what their prefabs hold.</summary>
        static void EstadosJugador(GameObject sm)
        {
            GameObject avatar = Avatar("Jugador", null, "Jugador");

            Transform t = sm.transform.Find("GUIJugador");
            if (t != null)
            {
                FichaJugador(t.gameObject, avatar);
            }
            t = sm.transform.Find("GUIInventario");
            if (t != null)
            {
                GameObject prefab = Prefab(t.gameObject, "PrefabItem", Tipo("ItemInventarioController"));
                Campos(prefab.GetComponent(Tipo("ItemInventarioController")), "spImagen");
            }
        }

        /// <summary>GUIJugador: the avatar, the ability summary and, under its PanelGUI, the skills, team bonus,
        /// personalise (look, redistribute points, name) and change-name panels.</summary>
        static void FichaJugador(GameObject estado, GameObject avatar)
        {
            Component gj = estado.GetComponent(Tipo("GUIJugador"));
            Reponer(gj, "Jugador", avatar);
            PiezaJugador(gj, "resumenHabilidades");
            GameObject textura = Objeto("TexturaJugador", estado, Tipo("RotacionPersonaje"));
            Reponer(textura.GetComponent(Tipo("RotacionPersonaje")), "Jugador", avatar);
            Reponer(gj, "TexturaJugador", textura);
            UILabel lbNombre = (UILabel)Campo(gj, "lbNombre");

            GameObject panel = Objeto("PanelGUI", estado);
            Reponer(gj, "PanelGUI", panel);

            PanelesHabilidadesYBonus(panel);

            // Personalise: the three pages start hidden (the panel shows its main page on enable)
            GameObject pers = Objeto("PanelPersonalizar", panel, Tipo("PanelPersonalizarController"));
            Component ppc = pers.GetComponent(Tipo("PanelPersonalizarController"));
            GameObject aspecto = Objeto("PaginaPersonaje", pers, false, Tipo("PanelPersonalizarAspecto"));
            Component ppa = aspecto.GetComponent(Tipo("PanelPersonalizarAspecto"));
            Reponer(ppa, "Jugador", avatar.GetComponent(Tipo("Character")));
            // Each option list pages through icon elements and tells the page which one is chosen (OnCambiarX(page))
            string[] paginas = { "Cabeza", "Pelo", "Barba", "Piel", "ColorPelo" };
            foreach (string p in paginas)
            {
                Component pagina = PiezaJugador(ppa, "Panel" + p);
                Poner(pagina, "InvokeTarget", aspecto);
                Poner(pagina, "InvokeMessage", "OnCambiar" + p);
            }
            GameObject elemento = Prefab(aspecto, "PrefabElemento", Tipo("UIPanelPageElement"));
            Objeto("Icono", elemento, typeof(UITexture));
            IconosJugador(ppa, "IconosCabeza", 4);
            IconosJugador(ppa, "IconosPelo", 3);
            IconosJugador(ppa, "IconosBarba", 4);
            IconosJugador(ppa, "IconosPiel", 3);
            IconosJugador(ppa, "IconosColorPelo", 3);
            Reponer(ppc, "PaginaPersonaje", aspecto);
            GameObject redist = Objeto("PaginaRedist", pers, false, Tipo("PanelRedistPuntos"));
            PiezaJugador(redist.GetComponent(Tipo("PanelRedistPuntos")), "Resumen");
            Reponer(ppc, "PaginaRedist", redist);
            GameObject nombre = Objeto("PaginaNombre", pers, false);
            Reponer(ppc, "PaginaNombre", nombre);
            Entrada(nombre, "InputNombre", pers, "OnValidarNombre");
            Reponer(ppc, "InputNombre", nombre.transform.Find("InputNombre").GetComponent<UIInput>());
            Reponer(ppc, "LabelNombreExterno", lbNombre);

            // The change-name panel of the old prefab (its own name input, shown by the prefab's tab)
            GameObject cambiar = Objeto("PanelCambiarNombre", panel, false, Tipo("PanelCambiarNombre"));
            Component pcn = cambiar.GetComponent(Tipo("PanelCambiarNombre"));
            Entrada(cambiar, "InputNombre", cambiar, "OnCambiarNombre");
            Reponer(pcn, "InputNombre", cambiar.transform.Find("InputNombre").GetComponent<UIInput>());
            Reponer(pcn, "LabelNombreExterno", lbNombre);
        }

        /// <summary>The 3D player: Character (its part model, heads, hair and skin textures, idle animation) and
        /// ControlesJugador (camera anchors for every EPosicionesCamaraJugador) on one object, with its shadow.
        /// The drawing itself is the engine stand-in's (no renderer); the parts shown and their textures are real.</summary>
        public static GameObject Avatar(string nombre, GameObject parent, string prefijo)
        {
            Type tCharacter = Tipo("Character");
            GameObject go = Objeto(nombre, parent, tCharacter, Tipo("ControlesJugador"));
            Component ch = go.GetComponent(tCharacter);
            Poner(ch, "ConfigPrefix", prefijo);

            // The model: an animated object whose renderers are named after the parts ("tipo-n")
            GameObject holder = EngineHost.CreateSceneObject("Prefabs", go, false);
            GameObject modelo = EngineHost.CreateSceneObject("PersonajeBase", holder, typeof(Animation));
            Animation anim = modelo.GetComponent<Animation>();
            foreach (string a in new[] { "home", "levelup", "idle" })
            {
                anim.AddClip(new AnimationClip { name = a, length = 2f }, a);
            }
            string[] partes = { "camisa-1", "pantalon-1", "medias-1", "botas-1", "balon-1", "amuleto-1",
                "cabeza-1", "cabeza-2", "cabeza-3", "cabeza-4", "pelo-1", "pelo-2", "pelo-3",
                "manos-1", "brazosenteros-1", "mangas-1", "muslos-1" };
            foreach (string p in partes)
            {
                EngineHost.CreateSceneObject(p, modelo, typeof(SkinnedMeshRenderer));
            }
            Reponer(ch, "CharacterPrefab", modelo);

            Material material = new Material(Shader.Find("Diffuse"));
            Poner(ch, "DefaultShader", material);
            Poner(ch, "BlitShader", material);
            Poner(ch, "TransparentShader", material);
            Poner(ch, "DefaultTexture", TexturaJugador("textura_defecto"));
            Poner(ch, "RemoteDefaultTexture", TexturaJugador("textura_remota_defecto"));
            Poner(ch, "SkinTextures", TexturasJugador("piel", 3));

            // Heads (each with its skin textures and hair pieces with their colours)
            Type tCabeza = tCharacter.GetNestedType("Cabeza");
            Type tPelo = tCharacter.GetNestedType("Pelo");
            Array cabezas = Array.CreateInstance(tCabeza, 4);
            for (int i = 0; i < 4; i++)
            {
                object cabeza = Activator.CreateInstance(tCabeza);
                Poner(cabeza, "Pieza", "cabeza-" + (i + 1));
                Poner(cabeza, "TexturasPiel", TexturasJugador("cabeza" + (i + 1) + "_piel", 3));
                Array pelos = Array.CreateInstance(tPelo, 3);
                for (int j = 0; j < 3; j++)
                {
                    object pelo = Activator.CreateInstance(tPelo);
                    Poner(pelo, "Pieza", "pelo-" + (j + 1));
                    Poner(pelo, "Texturas", TexturasJugador("pelo" + (j + 1) + "_color", 3));
                    pelos.SetValue(pelo, j);
                }
                Poner(cabeza, "Pelos", pelos);
                cabezas.SetValue(cabeza, i);
            }
            Poner(ch, "Cabezas", cabezas);

            // Camera anchors
            Component cj = go.GetComponent(Tipo("ControlesJugador"));
            Type tAncla = Tipo("AnclaCamaraJugador");
            IList anclas = (IList)Campo(cj, "ListadoAnclas");
            foreach (object pos in Enum.GetValues(Tipo("EPosicionesCamaraJugador")))
            {
                object ancla = Activator.CreateInstance(tAncla);
                Poner(ancla, "ParteAnclada", pos);
                Poner(ancla, "Ancla", EngineHost.CreateSceneObject("Ancla" + pos, go).transform);
                anclas.Add(ancla);
            }

            Objeto("Sombra", go, Tipo("SombraJugador"));
            return go;
        }

        // ---------------------------------------------------------------- Crafting

        static void Crafting()
        {
            Pantallas("Crafting", "GUICrafting", "GUICrafting");
            GameObject sm = UnityEngine.Object.FindObjectOfType<StateManager>().gameObject;
            Transform t = sm.transform.Find("GUICrafting");
            if (t != null)
            {
                GameObject prefab = Prefab(t.gameObject, "PrefabReceta", Tipo("RecetaCraftingController"));
                Campos(prefab.GetComponent(Tipo("RecetaCraftingController")), "spImagen");
            }
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>Sets a field of a scene component to the scene's own object, removing the engine's placeholder that
        /// stood in it (a child of the component's object).</summary>
        static void Reponer(Component c, string campo, object valor)
        {
            object anterior = Campo(c, campo);
            GameObject viejo = anterior is Component ac ? ac.gameObject : anterior as GameObject;
            GameObject nuevo = valor is Component nc ? nc.gameObject : valor as GameObject;
            if (viejo != null && viejo != nuevo && viejo.transform.parent == c.transform)
            {
                UnityEngine.Object.DestroyImmediate(viejo);
            }
            Poner(c, campo, valor);
        }

        /// <summary>A child named after the field carrying the field's component type, with its own serialized fields
        /// filled as the prefab's (Objeto), set in the field (for game types, which the engine's placeholders don't cover).</summary>
        static Component PiezaJugador(Component dueño, string campo)
        {
            FieldInfo f = dueño.GetType().GetField(campo, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            GameObject go = Objeto(campo, dueño.gameObject, f.FieldType);
            Component c = go.GetComponent(f.FieldType);
            f.SetValue(dueño, c);
            return c;
        }

        static Texture2D TexturaJugador(string nombre)
        {
            return new Texture2D(4, 4) { name = nombre };
        }

        static Texture2D[] TexturasJugador(string nombre, int n)
        {
            Texture2D[] r = new Texture2D[n];
            for (int i = 0; i < n; i++)
            {
                r[i] = TexturaJugador(nombre + "_" + i);
            }
            return r;
        }

        /// <summary>An icon array of the prefab (one texture per option).</summary>
        static void IconosJugador(Component c, string campo, int n)
        {
            Poner(c, campo, TexturasJugador(campo, n));
        }

        /// <summary>Under a player sheet's PanelGUI: the skills summary panel and the team bonus panel.</summary>
        static void PanelesHabilidadesYBonus(GameObject panel)
        {
            Component hab = Objeto("PanelHabilidades", panel, Tipo("PanelHabilidadesController")).GetComponent(Tipo("PanelHabilidadesController"));
            PiezaJugador(hab, "resumenHabilidades");
            Component mejoras = Objeto("PanelMejorasEquipo", panel, Tipo("PanelMejorasEquipoController")).GetComponent(Tipo("PanelMejorasEquipoController"));
            Campos(PiezaJugador(mejoras, "escEquipo"), "spIcono");
            PiezaJugador(mejoras, "resumenHabilidades");
        }
    }
}
