// Stand-in for UnityEngine (Unity engine): plain, enough for the game's code to run. Rays and physics queries
// (no physics world: a ray hits only the active box colliders, as boxes aligned with the axes), colliders that keep their state.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

        static readonly string[] nombres = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static string LayerToName(int layer) { return layer >= 0 && layer < nombres.Length ? nombres[layer] : ""; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(nombres, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
        /// <summary>
        /// Unlike Unity's Physics.Raycast, this one sees only enabled BoxColliders on active
        /// objects. It ignores their rotation and all layers, Ignore Raycast included. It leaves
        /// hitInfo.normal at zero. It also reports a box that holds the ray's origin as a hit at
        /// distance 0, which Unity does not detect.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // The nearest active box collider the ray goes into (its box scaled and moved as its object, not rotated)
            hitInfo = new RaycastHit();
            bool tocado = false;
            foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                Vector3 escala = c.transform.lossyScale;
                Vector3 centro = c.transform.position + Vector3.Scale(c.center, escala);
                Vector3 mitad = Vector3.Scale(c.size, escala) * 0.5f;
                float entrada = 0f, salida = maxDistance;
                bool cruza = true;
                for (int i = 0; i < 3 && cruza; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i], min = centro[i] - Math.Abs(mitad[i]), max = centro[i] + Math.Abs(mitad[i]);
                    if (Math.Abs(d) < 1e-6f)
                    {
                        cruza = o >= min && o <= max;
                        continue;
                    }
                    float t1 = (min - o) / d, t2 = (max - o) / d;
                    entrada = Math.Max(entrada, Math.Min(t1, t2));
                    salida = Math.Min(salida, Math.Max(t1, t2));
                    cruza = entrada <= salida;
                }
                if (cruza && (!tocado || entrada < hitInfo.distance))
                {
                    tocado = true;
                    hitInfo = new RaycastHit { distance = entrada, point = ray.GetPoint(entrada), collider = c };
                }
            }
            return tocado;
        }
        /// <summary>
        /// These overloads return false or an empty array for any input, whereas Unity casts the
        /// ray against the scene; only the two hitInfo overloads above search colliders.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray) { return false; }
        public static bool Raycast(Ray ray, float maxDistance) { return false; }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
        public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return new RaycastHit[0]; }
    }

    public class Collider : Component
    {
        bool habilitado = true;
        public bool enabled { get { return habilitado; } set { habilitado = value; } }
        public bool isTrigger { get; set; }
        /// <summary>
        /// This always returns false here; Unity's Collider.Raycast tests the ray against this one
        /// collider.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
}
