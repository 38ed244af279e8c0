// Stand-in for the Unity engine's player loop (Unity engine): object registry, MonoBehaviour messages by reflection,
// activation, coroutines, Invoke, Destroy at the end of the frame, level loading, placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Runs a simulated engine frame over static registries of scene objects, behaviours,
    /// coroutines, pending Invoke calls, delayed destroys and queued level loads. Frame advances
    /// time, then calls Start on newly live behaviours, the FixedUpdate steps, Update, due Invokes,
    /// ready coroutines, LateUpdate, OnGUI, end-of-frame coroutines, due destroys and queued level
    /// loads, in that order. Lifecycle messages are found by reflection on the concrete type and
    /// its bases up to the engine base classes, and cached per type and name. AddComponent and
    /// Reconcile send Awake and OnEnable as objects become active in the hierarchy. Between
    /// BeginDefer and EndDefer these calls are queued, and each queued batch gets Awake for all its
    /// behaviours before any of them gets OnEnable. Destroying an object sends OnDisable and
    /// OnDestroy, stops coroutines and cancels Invokes for every component in its subtree, and
    /// ResetAll destroys the remaining root objects and clears every registry.
    /// </summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();      // scene objects, creation order
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<PendingDestroy> s_PendingDestroy = new List<PendingDestroy>();
        internal static readonly List<LevelLoad> s_PendingLoads = new List<LevelLoad>();
        static int s_DeferDepth;
        static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
        static bool s_InEndOfFrame;

        sealed class InvokeEntry { internal MonoBehaviour mb; internal string name; internal double due; internal float repeat; internal bool cancelled; }
        sealed class PendingDestroy { internal Object obj; internal double due; }
        internal sealed class LevelLoad { internal string name; internal bool additive; internal AsyncOperation op; }

        // =============== reflection: messages ===============
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_MethodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        internal static bool IsCoreBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
                || t == typeof(Object) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        // Every method of that name, most-derived first; an override appears once (as its most-derived version).
        internal static MethodInfo[] FindMethods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_MethodCache.TryGetValue(type, out byName)) { byName = new Dictionary<string, MethodInfo[]>(); s_MethodCache[type] = byName; }
            MethodInfo[] result;
            if (byName.TryGetValue(name, out result)) return result;
            List<MethodInfo> found = new List<MethodInfo>();
            List<string> sigs = new List<string>();
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition || mi.IsAbstract) continue;
                    string sig = Signature(mi);
                    if (sigs.Contains(sig)) continue;   // overridden or hidden by a more-derived one
                    sigs.Add(sig);
                    found.Add(mi);
                }
            }
            result = found.ToArray();
            byName[name] = result;
            return result;
        }
        static string Signature(MethodInfo mi)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (ParameterInfo p in mi.GetParameters()) sb.Append(p.ParameterType.FullName).Append(';');
            return sb.ToString();
        }

        internal static MethodInfo FindMessage(Type type, string name, int paramCount)
        {
            foreach (MethodInfo mi in FindMethods(type, name))
                if (mi.GetParameters().Length == paramCount) return mi;
            return null;
        }

        internal static object Invoke(Object target, MethodInfo mi, object[] args)
        {
            try { return mi.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // Calls a lifecycle message (0 or 1 argument); a coroutine-returning Start etc. is started as a coroutine.
        internal static void CallMessage(Object target, string name, params object[] args)
        {
            int n = args == null ? 0 : args.Length;
            MethodInfo mi = FindMessage(target.GetType(), name, n);
            if (mi == null) return;
            object r = Invoke(target, mi, n == 0 ? null : args);
            IEnumerator e = r as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            if (e != null && !ReferenceEquals(mb, null)) StartCoroutine(mb, e, name);
        }

        internal static object DefaultOf(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

        internal static T[] Cast<T>(Component[] cs)
        {
            T[] r = new T[cs.Length];
            for (int i = 0; i < cs.Length; i++) r[i] = (T)(object)cs[i];
            return r;
        }

        internal static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { List<Type> l = new List<Type>(); foreach (Type t in e.Types) if (t != null) l.Add(t); return l; }
        }

        // =============== SendMessage ===============
        // mode 0: this object, 1: upwards, 2: broadcast (children)
        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options, int mode)
        {
            List<GameObject> targets = new List<GameObject>();
            if (mode == 0) targets.Add(go);
            else if (mode == 1) for (Transform t = go.transform; !ReferenceEquals(t, null); t = t.m_Parent) targets.Add(t.gameObject);
            else foreach (Transform t in Subtree(go.transform)) targets.Add(t.gameObject);
            bool received = false;
            foreach (GameObject g in targets)
            {
                if (g.m_Destroyed || !g.activeInHierarchy) continue;   // messages are not sent to inactive objects
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (ReferenceEquals(mb, null) || mb.m_Destroyed) continue;
                    MethodInfo chosen = null; object[] args = null;
                    MethodInfo[] ms = FindMethods(mb.GetType(), name);
                    if (hasValue)
                        foreach (MethodInfo mi in ms)
                        {
                            ParameterInfo[] ps = mi.GetParameters();
                            if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                            { chosen = mi; args = new object[] { value }; break; }
                        }
                    if (chosen == null)
                        foreach (MethodInfo mi in ms)
                            if (mi.GetParameters().Length == 0) { chosen = mi; break; }
                    if (chosen == null) continue;
                    received = true;
                    object r = Invoke(mb, chosen, args);
                    if (r is IEnumerator) StartCoroutine(mb, (IEnumerator)r, name);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // =============== hierarchy helpers ===============
        internal static List<Transform> Subtree(Transform root)
        {
            List<Transform> l = new List<Transform>();
            AddSubtree(root, l);
            return l;
        }
        static void AddSubtree(Transform t, List<Transform> l)
        {
            if (ReferenceEquals(t, null)) return;
            l.Add(t);
            foreach (Transform c in t.m_Children.ToArray()) AddSubtree(c, l);
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.m_Parent;
                    if (ReferenceEquals(t, null) || t.name != parts[i]) { ok = false; break; }
                }
                if (ok && rooted && !ReferenceEquals(t.m_Parent, null)) ok = false;
                if (ok) return go;
            }
            return null;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool first)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; if (first) yield break; continue; }
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) { yield return c; if (first) yield break; }
            }
        }

        // =============== components and activation ===============
        // Creates the component with its gameObject already set (so field initializers and constructors can use it).
        internal static Component AddComponentRaw(GameObject go, Type type, bool lifecycle)
        {
            Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            // Unity does not allow gameObject to be read from a MonoBehaviour constructor, so a
            // constructor that works here can fail there.
            c.m_GameObject = go;
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                try { ctor.Invoke(c, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null) && !go.m_IsAsset)
            {
                s_Behaviours.Add(mb);
                if (lifecycle) Activate(mb);
                else if (s_DeferDepth > 0) s_Deferred.Add(mb);
            }
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null) { Debug.LogError("AddComponent with a null type"); return null; }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: '" + type.Name + "' can't be added (abstract or not a Component)");
                return null;
            }
            if (type == typeof(Transform)) return go.transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && typeof(Component).IsAssignableFrom(req) && HasComponent(go, req) == null)
                        AddComponent(go, req);
            return AddComponentRaw(go, type, s_DeferDepth == 0);
        }

        static Component HasComponent(GameObject go, Type t)
        {
            foreach (Component c in go.m_Components) if (!c.m_Destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }

        // Awake (once) then OnEnable, if the object is active in the scene.
        static void Activate(MonoBehaviour mb)
        {
            GameObject go = mb.m_GameObject;
            if (mb.m_Destroyed || !go.m_LiveActive || !go.activeInHierarchy) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallMessage(mb, "Awake");
            }
            EnableIfNeeded(mb);
        }

        static void EnableIfNeeded(MonoBehaviour mb)
        {
            if (mb.m_Live || mb.m_Destroyed || !mb.m_Awoken || !mb.m_Enabled) return;
            GameObject go = mb.m_GameObject;
            if (!go.m_LiveActive || !go.activeInHierarchy) return;
            mb.m_Live = true;
            CallMessage(mb, "OnEnable");
        }

        static void DisableIfLive(MonoBehaviour mb)
        {
            if (!mb.m_Live) return;
            mb.m_Live = false;
            CallMessage(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Enabled) { if (s_DeferDepth == 0 || mb.m_Awoken) EnableIfNeeded(mb); }
            else DisableIfLive(mb);
        }

        // After SetActive or a parent change: Awake/OnEnable or OnDisable (and coroutines stop) where activeInHierarchy changed.
        internal static void Reconcile(GameObject root)
        {
            if (ReferenceEquals(root, null) || root.m_IsAsset || root.m_Destroyed) return;
            foreach (Transform t in Subtree(root.transform))
            {
                GameObject g = t.gameObject;
                if (g.m_Destroyed) continue;
                bool now = g.activeInHierarchy;
                if (now == g.m_LiveActive) continue;
                g.m_LiveActive = now;
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (ReferenceEquals(mb, null) || mb.m_Destroyed) continue;
                    if (now)
                    {
                        if (s_DeferDepth > 0 && !mb.m_Awoken) { if (!s_Deferred.Contains(mb)) s_Deferred.Add(mb); }
                        else Activate(mb);
                    }
                    else
                    {
                        DisableIfLive(mb);
                        StopCoroutines(mb, co => true);
                    }
                }
            }
        }

        // Scene building and Instantiate: create everything first, then Awake for all, then OnEnable for all.
        internal static void BeginDefer() { s_DeferDepth++; }
        internal static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            while (s_Deferred.Count > 0)
            {
                MonoBehaviour[] batch = s_Deferred.ToArray();
                s_Deferred.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    GameObject go = mb.m_GameObject;
                    if (mb.m_Destroyed || mb.m_Awoken || !go.m_LiveActive || !go.activeInHierarchy) continue;
                    mb.m_Awoken = true;
                    CallMessage(mb, "Awake");
                }
                foreach (MonoBehaviour mb in batch) EnableIfNeeded(mb);
            }
        }

        // =============== placeholders ===============
        static readonly Assembly s_UnityAssembly = typeof(Component).Assembly;

        internal static bool CanPlaceholder(Type t)
        {
            return t != null && t.Assembly == s_UnityAssembly && typeof(Component).IsAssignableFrom(t)
                && !t.IsAbstract && !t.IsInterface && t != typeof(Transform);
        }

        // Null public/[SerializeField] fields of type GameObject, Transform or an engine/NGUI component get a child
        // object named after the field (carrying a component of the field's type), filled the same way.
        internal static void FillPlaceholders(Component c, int depth)
        {
            // Unity creates no placeholder children: an unassigned serialized reference field
            // stays unassigned there and compares equal to null, so code that relies on these
            // generated objects can behave differently in Unity.
            if (depth > 3) return;
            for (Type t = c.GetType(); t != null && !IsCoreBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || !Cloner.IsSerialized(f)) continue;
                    if (f.IsDefined(typeof(HideInInspector), true)) continue;
                    Type ft = f.FieldType;
                    bool isGo = ft == typeof(GameObject), isTr = ft == typeof(Transform);
                    if (!isGo && !isTr && !CanPlaceholder(ft)) continue;
                    if (!ReferenceEquals(f.GetValue(c), null)) continue;
                    GameObject child = new GameObject(f.Name);
                    child.m_Placeholder = true;
                    child.transform.SetParent(c.transform, false);
                    if (isGo) f.SetValue(c, child);
                    else if (isTr) f.SetValue(c, child.transform);
                    else
                    {
                        Component nc = child.AddComponent(ft);
                        f.SetValue(c, nc);
                        if (!ReferenceEquals(nc, null)) FillPlaceholders(nc, depth + 1);
                    }
                }
            }
        }

        // =============== destroy ===============
        internal static void ScheduleDestroy(Object obj, float t)
        {
            foreach (PendingDestroy p in s_PendingDestroy) if (ReferenceEquals(p.obj, obj) && t <= 0f) return;
            s_PendingDestroy.Add(new PendingDestroy { obj = obj, due = Time.s_Time + t });
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<PendingDestroy> due = s_PendingDestroy.FindAll(p => p.due <= Time.s_Time);
                if (due.Count == 0) return;
                s_PendingDestroy.RemoveAll(p => p.due <= Time.s_Time);
                foreach (PendingDestroy p in due) DestroyNow(p.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (!ReferenceEquals(go, null)) { DestroyGameObject(go); return; }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            Component c = obj as Component;
            if (!ReferenceEquals(c, null)) { DestroyComponent(c); return; }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                DisableIfLive(mb);
                if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
                StopCoroutines(mb, co => true);
                CancelInvoke(mb, null);
            }
            c.m_Destroyed = true;
            if (!ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.m_Components.Remove(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            List<Transform> all = Subtree(go.transform);
            // OnDisable for what is live, then OnDestroy for what was awoken.
            foreach (Transform t in all)
                foreach (Component c in t.gameObject.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (ReferenceEquals(mb, null)) continue;
                    DisableIfLive(mb);
                    StopCoroutines(mb, co => true);
                }
            foreach (Transform t in all)
                foreach (Component c in t.gameObject.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null) && mb.m_Awoken && !mb.m_Destroyed)
                    {
                        mb.m_Awoken = false;
                        CallMessage(mb, "OnDestroy");
                    }
                }
            foreach (Transform t in all)
            {
                GameObject g = t.gameObject;
                foreach (Component c in g.m_Components.ToArray())
                {
                    c.m_Destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null)) { StopCoroutines(mb, co => true); CancelInvoke(mb, null); }
                }
                g.m_Destroyed = true;
                g.m_LiveActive = false;
            }
            Transform tr = go.transform;
            if (!ReferenceEquals(tr.m_Parent, null)) { tr.m_Parent.m_Children.Remove(tr); tr.m_Parent = null; }
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        // =============== coroutines ===============
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (mb.m_Destroyed || ReferenceEquals(mb.m_GameObject, null) || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = mb, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_Coroutines)
                if (ReferenceEquals(c.m_Owner, mb) && !c.m_Done && which(c)) c.m_Done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    c.m_Stack.Push((IEnumerator)y);   // a nested routine runs at once, its parent waits for it
                    continue;
                }
                c.m_Wait = y;
                c.m_WaitFrame = Time.frameCount;
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null) c.m_WaitUntil = Time.s_Time + ws.m_Seconds;
                if (y is WaitForEndOfFrame) c.m_EndOfFrameFrame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                return;
            }
        }

        static bool IsReady(Coroutine c, bool endOfFrame)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= c.m_EndOfFrameFrame;
            if (endOfFrame) return false;
            if (w == null) return Time.frameCount > c.m_WaitFrame;
            if (w is WaitForSeconds) return Time.frameCount > c.m_WaitFrame && Time.s_Time >= c.m_WaitUntil;
            Coroutine other = w as Coroutine;
            if (other != null) return other.m_Done;
            CustomYieldInstruction cy = w as CustomYieldInstruction;
            if (cy != null)
            {
                try { return !cy.keepWaiting; }
                catch (Exception e) { Debug.LogException(e); return true; }
            }
            AsyncOperation ao = w as AsyncOperation;
            if (ao != null) return ao.isDone;
            return Time.frameCount > c.m_WaitFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                MonoBehaviour mb = c.m_Owner;
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) { c.m_Done = true; continue; }
                if (IsReady(c, endOfFrame)) Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // =============== Invoke ===============
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.s_Time + Math.Max(0f, time), repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (ReferenceEquals(e.mb, mb) && (name == null || e.name == name)) e.cancelled = true;
        }
        internal static bool IsInvoking(MonoBehaviour mb, string name)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (!e.cancelled && ReferenceEquals(e.mb, mb) && (name == null || e.name == name)) return true;
            return false;
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.mb.m_Destroyed) { e.cancelled = true; continue; }
                if (e.due > Time.s_Time) continue;
                if (e.repeat > 0f) e.due += e.repeat;
                else if (e.repeat == 0f) e.due = Time.s_Time + 1e-6;
                else e.cancelled = true;
                MethodInfo mi = FindMessage(e.mb.GetType(), e.name, 0);
                if (mi == null) { Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called."); continue; }
                object r = Invoke(e.mb, mi, null);
                if (r is IEnumerator && !e.mb.m_Destroyed && e.mb.m_GameObject.activeInHierarchy) StartCoroutine(e.mb, (IEnumerator)r, e.name);
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        // =============== frame ===============
        static void RunStarts()
        {
            for (int guard = 0; guard < 20; guard++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_Live || mb.m_Destroyed) continue;
                    mb.m_Started = true;
                    any = true;
                    CallMessage(mb, "Start");
                }
                if (!any) return;
            }
        }

        static void RunMessage(string name)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Live || !mb.m_Started || mb.m_Destroyed) continue;
                MethodInfo mi = FindMessage(mb.GetType(), name, 0);
                if (mi != null) Invoke(mb, mi, null);
            }
        }

        static float s_FixedPendiente;

        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            RunStarts();
            // Physics: the fixed steps that fit in this frame
            for (s_FixedPendiente += dt * Time.timeScale; s_FixedPendiente >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f; s_FixedPendiente -= Time.fixedDeltaTime)
                RunMessage("FixedUpdate");
            RunMessage("Update");
            RunInvokes();
            RunCoroutines(false);
            RunMessage("LateUpdate");
            GUI.Pasada(() => RunMessage("OnGUI"));
            s_InEndOfFrame = true;
            try { RunCoroutines(true); }
            finally { s_InEndOfFrame = false; }
            ProcessDestroys();
            ProcessLevelLoads();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        // =============== levels ===============
        internal static readonly List<string> s_SceneOrder = new List<string>();
        internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();

        internal static AsyncOperation QueueLoad(string name, bool additive, bool async)
        {
            if (name == null || !s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            LevelLoad l = new LevelLoad { name = name, additive = additive, op = async ? new AsyncOperation() : null };
            s_PendingLoads.Add(l);
            return l.op;
        }

        static void ProcessLevelLoads()
        {
            if (s_PendingLoads.Count == 0) return;
            LevelLoad[] loads = s_PendingLoads.ToArray();
            s_PendingLoads.Clear();
            foreach (LevelLoad l in loads)
            {
                if (l.op != null && !l.op.allowSceneActivation) { l.op.progress = 0.9f; s_PendingLoads.Add(l); continue; }
                LoadNow(l.name, l.additive);
                if (l.op != null) l.op.Complete();
            }
        }

        internal static bool LoadNow(string name, bool additive)
        {
            Action build;
            if (name == null || !s_Scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            int index = s_SceneOrder.IndexOf(name);
            if (!additive)
            {
                foreach (GameObject go in s_Objects.ToArray())
                    if (!go.m_Destroyed && ReferenceEquals(go.transform.m_Parent, null) && !go.m_DontDestroy) DestroyNow(go);
                Application.s_LoadedLevelName = name;
                Application.s_LoadedLevel = index;
                Time.s_LevelLoadTime = Time.s_Time;
            }
            BeginDefer();
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { EndDefer(); }
            if (!additive)
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (mb.m_Live && !mb.m_Destroyed) CallMessage(mb, "OnLevelWasLoaded", index);
            return true;
        }

        internal static void SendToAll(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Live && !mb.m_Destroyed) CallMessage(mb, name, args);
        }

        internal static void ResetAll()
        {
            // OnDestroy of one object may create another (a lazy singleton): destroy until nothing is left alive
            for (int vuelta = 0; vuelta < 5 && s_Objects.Exists(go => !go.m_Destroyed); vuelta++)
                foreach (GameObject go in s_Objects.ToArray())
                    if (!go.m_Destroyed && ReferenceEquals(go.transform.m_Parent, null)) DestroyNow(go);
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            s_PendingLoads.Clear();
            s_Deferred.Clear();
            s_DeferDepth = 0;
            s_InEndOfFrame = false;
        }
    }
}
