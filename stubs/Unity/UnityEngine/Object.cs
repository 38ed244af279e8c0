// Stand-in for UnityEngine.Object (Unity engine): names, identity, "destroyed == null", Destroy, Instantiate (deep copy), Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceId = 1;

        string m_Name;
        internal bool m_Destroyed;
        internal int m_InstanceId;

        public Object()
        {
            // Every object, whether an asset or a runtime copy, gets the next positive ID counting
            // up from 1; in Unity objects created at run time get negative IDs, so the sign tells
            // nothing here.
            m_InstanceId = s_NextInstanceId++;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name ?? ""; }
        internal virtual void SetName(string value) { m_Name = value; }

        internal bool IsAlive { get { return !m_Destroyed; } }

        public int GetInstanceID() { return m_InstanceId; }

        public override string ToString()
        {
            if (m_Destroyed) return "null";
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode() { return m_InstanceId; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, o);
        }

        static bool CompareBaseObjects(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null);
            bool yNull = ReferenceEquals(y, null);
            if (xNull && yNull) return true;
            if (yNull) return x.m_Destroyed;
            if (xNull) return y.m_Destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null) && !exists.m_Destroyed; }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!ReferenceEquals(obj, null)) Engine.DestroyNow(obj); }
        /// <summary>
        /// allowDestroyingAssets is ignored, so an asset is destroyed like any scene object; Unity
        /// refuses to destroy an asset and logs an error unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component) go = ((Component)target).gameObject;
            if (ReferenceEquals(go, null)) return;
            // Unity keeps the whole root hierarchy alive.
            go.transform.root.gameObject.m_DontDestroy = true;
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, default(Vector3), default(Quaternion));
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, true, position, rotation);
        }
        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false, default(Vector3), default(Quaternion));
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindObjects(type, true)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> l = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T), false)) l.Add((T)o);
            return l.ToArray();
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(Engine.FindObjects(type, false)).ToArray();
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = s_NextInstanceId++;
            return copy;
        }
    }

    // Instantiate: deep copy of a GameObject hierarchy with its components; references to objects inside
    // the copied hierarchy point to the copy, other references are kept (shared assets, outside objects).
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (ReferenceEquals(srcGo, null) && !ReferenceEquals(srcComp, null)) srcGo = srcComp.gameObject;
            if (ReferenceEquals(srcGo, null))
            {
                // Assets (textures, materials, scriptable objects): a memberwise copy.
                Object c = original.ShallowCopy();
                c.m_Destroyed = false;
                c.name = original.name + "(Clone)";
                return c;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copyRoot;
            Engine.BeginDefer();
            try
            {
                copyRoot = CopyObjects(srcGo, null, map, pairs);
                copyRoot.name = srcGo.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> p in pairs)
                    CopyFields(p.Key, p.Value, map);
                Transform t = copyRoot.transform;
                if (!ReferenceEquals(parent, null)) t.SetParent(parent, placed);
                if (placed) { t.position = position; t.rotation = rotation; }
            }
            finally
            {
                Engine.EndDefer();
            }
            if (!ReferenceEquals(srcComp, null)) return map[srcComp];
            return copyRoot;
        }

        static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, src.m_ActiveSelf, false);
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            go.m_Placeholder = src.m_Placeholder;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            if (!ReferenceEquals(parent, null)) t.SetParent(parent, false);
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = Engine.AddComponentRaw(go, c.GetType(), false);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in st.m_Children.ToArray())
                CopyObjects(child.gameObject, t, map, pairs);
            return go;
        }

        static readonly Assembly s_UnityAssembly = typeof(Object).Assembly;

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour) ((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled;
            for (Type t = src.GetType(); t != null && !Engine.IsCoreBase(t); t = t.BaseType)
            {
                // Game scripts: what Unity serializes (public or [SerializeField], not [NonSerialized]).
                // Engine and NGUI stand-ins (this assembly) don't mark their state: all of it is copied.
                bool lenient = t.Assembly == s_UnityAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    if (!lenient && !IsSerialized(f)) continue;
                    bool ok;
                    object nv = CopyValue(f.GetValue(src), map, lenient, 0, out ok);
                    if (ok) f.SetValue(dst, nv);
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized) return false;
            if (f.IsPublic) return true;
            return f.IsDefined(typeof(SerializeField), true);
        }

        // ok=false: leave the copy's own value (what its constructor set), as Unity does for what it does not serialize.
        static object CopyValue(object v, Dictionary<Object, Object> map, bool lenient, int depth, out bool ok)
        {
            ok = true;
            // A null field of a [Serializable] class type stays null in the clone; Unity's
            // serializer has no null for such fields, so there the clone gets a new default
            // instance.
            if (v == null) return null;
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null))
            {
                Object mapped;
                if (map.TryGetValue(uo, out mapped)) return mapped;
                return v;
            }
            Type vt = v.GetType();
            // Any value type, including a struct not marked [Serializable], is copied as it is;
            // for a game script Unity copies only serializable structs and leaves the others at
            // the clone's own value.
            if (vt.IsValueType || v is string) return v;
            if (v is Delegate) { ok = false; return null; }
            if (depth > 7) { ok = lenient; return v; }
            if (v is Array)
            {
                Array a = (Array)v;
                // A multi-dimensional array is copied shallowly even in a game script; Unity does
                // not serialize such arrays, so there the clone would keep the value its
                // constructor set.
                if (a.Rank != 1) return a.Clone();
                Array na = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    bool eok;
                    object e = CopyValue(a.GetValue(i), map, lenient, depth + 1, out eok);
                    if (!eok) { if (!lenient) { ok = false; return null; } e = a.GetValue(i); }
                    na.SetValue(e, i);
                }
                return na;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v)
                {
                    bool eok;
                    object ne = CopyValue(e, map, lenient, depth + 1, out eok);
                    if (!eok) { if (!lenient) { ok = false; return null; } ne = e; }
                    nl.Add(ne);
                }
                return nl;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !(v is IEnumerable))
            {
                object nv;
                try { nv = Activator.CreateInstance(vt, true); }
                catch { nv = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt); }
                for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral) continue;
                        if (!(lenient && t.Assembly == s_UnityAssembly) && !IsSerialized(f)) continue;
                        bool fok;
                        object fv = CopyValue(f.GetValue(v), map, lenient, depth + 1, out fok);
                        if (fok) f.SetValue(nv, fv);
                    }
                }
                return nv;
            }
            // Not serializable: game scripts keep their own (constructor) value; stand-in types share it.
            ok = lenient;
            return v;
        }
    }

    internal sealed class ReferenceComparer : IEqualityComparer<Object>
    {
        internal static readonly ReferenceComparer Instance = new ReferenceComparer();
        public bool Equals(Object x, Object y) { return ReferenceEquals(x, y); }
        public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
    }
}
