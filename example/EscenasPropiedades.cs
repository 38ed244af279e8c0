// The scene table's "Propiedades" scene (the player's properties: cells to buy or put on, and the 3D house) and the
// house scenes it loads additively ("Casa1", "Casa2": the loft with its furniture and the vehicle).
using System;
using UnityEngine;

namespace Example
{
    public static partial class Escenas
    {
        /// <summary>House scenes, in the order of the player's houses (CargaCasaJugador.CasasDisponibles).</summary>
        static readonly string[] Casas = { "Casa1", "Casa2" };

        /// <summary>Propiedades: GUIPropiedades with its cell prefab, the house loader, the house camera and the drag zone.</summary>
        static void EscenaPropiedades()
        {
            GameObject sm = GestorEstados("GUIPropiedades");
            GameObject estado = Estado(sm, "GUIPropiedades");
            if (estado != null)
            {
                Component gui = estado.GetComponent(Tipo("GUIPropiedades"));

                // Celda de una propiedad: su PropiedadGUI (widgets) y el botón que la toca
                GameObject celda = Prefab(estado, "PrefabPropiedad", typeof(PropiedadGUI));
                celda.AddComponent<UIButtonMessage>();
                WidgetsPropiedad w = celda.GetComponent<PropiedadGUI>().widgets;
                w.lbMoral.transform.parent = w.Moral.transform;
                w.lbTickets.transform.parent = w.Tickets.transform;

                // La casa en 3D: se carga cuando el estado tiene los datos (no al arrancar)
                Campos(gui, "procesoCarga");
                CargaCasaJugador carga = ((GUIPropiedades)gui).procesoCarga;
                carga.CasasDisponibles = Casas;
                carga.AutoCargarAlArrancar = false;

                // Cámara de la casa: órbita con los dedos y partículas al tocar
                GameObject camara = Objeto("CamaraCasa", null, typeof(Camera), typeof(CamaraOrbit), typeof(DragPropiedades), typeof(ParticleCam));
                Poner(camara.GetComponent<DragPropiedades>(), "_camaraOrbital", camara.GetComponent<CamaraOrbit>());
                Lista(camara.GetComponent<ParticleCam>(), "ParticlePrefabs", 1);
                Reemplazar(gui, "CamaraCasa", camara.GetComponent<Camera>());

                // Zona de arrastre sobre la casa: manda el arrastre y el doble toque al estado
                GameObject zona = Objeto("ZonaScroll", null, typeof(ScrollCasa));
                Reemplazar(zona.GetComponent<ScrollCasa>(), "Controlador", estado);
            }
            PanelesFullscreen();
            BarraRecursos();
            BarraMenu("Propiedades");
        }

        /// <summary>Sets a field of a scene component to the scene's own object, removing the placeholder it held.</summary>
        static void Reemplazar(Component c, string campo, object valor)
        {
            System.Reflection.FieldInfo f = c.GetType().GetField(campo);
            object anterior = f.GetValue(c);
            GameObject go = anterior as GameObject ?? (anterior as Component)?.gameObject;
            if (go != null && go.transform.parent == c.transform) UnityEngine.Object.Destroy(go);
            f.SetValue(c, valor);
        }

        /// <summary>A house (named as its scene): the loft (tag "Loft", camera limits), its furniture merged into one mesh, the vehicle whose
        /// mesh is picked by name, and the baker of the player's poses.</summary>
        static void Casa(string nombre)
        {
            GameObject loft = Objeto(nombre, null, typeof(LoftControl));
            loft.tag = "Loft";
            LoftControl lc = loft.GetComponent<LoftControl>();
            lc.limitePanCamaraIzda = -2f;
            lc.limitePanCamaraDrcha = 2f;

            GameObject muebles = Objeto("Muebles", loft, typeof(MeshFilter), typeof(MeshRenderer), typeof(MergeSubMeshes));
            foreach (string mueble in new[] { "Sofa", "Mesa" })
            {
                GameObject m = Objeto(mueble, muebles, typeof(MeshFilter), typeof(MeshRenderer));
                m.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = mueble, vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, triangles = new[] { 0, 1, 2 } };
            }

            GameObject vehiculo = Objeto("Vehiculo", loft, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshSelector));
            vehiculo.GetComponent<MeshSelector>().Meshes = new[] { new Mesh { name = "vehiculo1" }, new Mesh { name = "vehiculo2" } };

            GameObject poses = Objeto("Poses", loft, typeof(AutoMeshBaker));
            AutoMeshBaker baker = poses.GetComponent<AutoMeshBaker>();
            baker.Poses = new[] { "idle" };
            baker.Meshes = new Mesh[0];
        }
    }
}
