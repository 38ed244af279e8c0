// Stand-in for UnityEngine (Unity engine): plain, enough for the game's code to run. A camera keeps its settings and
// does the projection maths (world <-> viewport <-> screen) from its transform; Render only clears its target texture.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        Rect rectNormalizado = new Rect(0f, 0f, 1f, 1f);
        float aspectoFijado = -1f;

        // Enabled cameras of active objects, the one tagged MainCamera first.
        static List<Camera> Activas()
        {
            List<Camera> r = new List<Camera>();
            foreach (Object o in FindObjectsOfType(typeof(Camera)))
            {
                Camera c = o as Camera;
                if (c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy) r.Add(c);
            }
            r.Sort((a, b) => a.depth.CompareTo(b.depth));
            return r;
        }

        public static Camera main
        {
            get
            {
                foreach (Camera c in Activas())
                    if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
        /// <summary>
        /// This is always null here. In Unity it is the camera being rendered, during that camera's
        /// render callbacks.
        /// </summary>
        public static Camera current { get { return null; } }
        public static Camera[] allCameras { get { return Activas().ToArray(); } }
        public static int allCamerasCount { get { return Activas().Count; } }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;

        public Rect rect { get { return rectNormalizado; } set { rectNormalizado = value; } }

        float AnchoDestino { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float AltoDestino { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get
            {
                return new Rect(rectNormalizado.x * AnchoDestino, rectNormalizado.y * AltoDestino,
                                rectNormalizado.width * AnchoDestino, rectNormalizado.height * AltoDestino);
            }
            set
            {
                rectNormalizado = new Rect(value.x / AnchoDestino, value.y / AltoDestino, value.width / AnchoDestino, value.height / AltoDestino);
            }
        }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }

        public float aspect
        {
            get
            {
                if (aspectoFijado > 0f) return aspectoFijado;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { aspectoFijado = value; }
        }
        public void ResetAspect() { aspectoFijado = -1f; }

        // Camera space: looking down +z from the transform.
        Vector3 ALocal(Vector3 mundo)
        {
            Transform t = transform;
            if (t == null) return mundo;
            return Quaternion.Inverse(t.rotation) * (mundo - t.position);
        }

        Vector3 AMundo(Vector3 local)
        {
            Transform t = transform;
            if (t == null) return local;
            return t.rotation * local + t.position;
        }

        float MitadAlto(float distancia)
        {
            return orthographic ? orthographicSize : distancia * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = ALocal(position);
            float mitadAlto = MitadAlto(l.z);
            float mitadAncho = mitadAlto * aspect;
            if (mitadAlto == 0f || mitadAncho == 0f) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3(l.x / mitadAncho * 0.5f + 0.5f, l.y / mitadAlto * 0.5f + 0.5f, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float mitadAlto = MitadAlto(position.z);
            float mitadAncho = mitadAlto * aspect;
            Vector3 l = new Vector3((position.x - 0.5f) * 2f * mitadAncho, (position.y - 0.5f) * 2f * mitadAlto, position.z);
            return AMundo(l);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(o, transform != null ? transform.rotation * Vector3.forward : Vector3.forward);
            }
            // Unity starts a perspective ray on the near clip plane. Here it starts at the
            // camera's position and points the same way.
            Vector3 origen = transform != null ? transform.position : Vector3.zero;
            Vector3 lejos = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(origen, lejos - origen);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // Nothing is drawn: the target texture is cleared as the camera's clear flags say.
        public void Render()
        {
            if (targetTexture == null) return;
            if (clearFlags == CameraClearFlags.SolidColor) targetTexture.Limpiar(backgroundColor);
            else if (clearFlags == CameraClearFlags.Skybox) targetTexture.Limpiar(RenderSettings.fog ? RenderSettings.fogColor : backgroundColor);
        }

        /// <summary>
        /// The shader and tag are ignored here, so this only clears the target texture as Render
        /// does. Setting or resetting a replacement shader has no effect, unlike in Unity.
        /// </summary>
        public void RenderWithShader(Shader shader, string replacementTag) { Render(); }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }
    }
}
