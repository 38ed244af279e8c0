// Stand-in for UnityEngine.MonoBehaviour and UnityEngine.ScriptableObject (Unity engine): scripts, coroutines, Invoke.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Live;       // OnEnable called, OnDisable not yet
        internal bool m_Started;

        public bool useGUILayout { get; set; }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
        public Coroutine StartCoroutine(string methodName) { return StartByName(methodName, null, false); }
        public Coroutine StartCoroutine(string methodName, object value) { return StartByName(methodName, value, true); }

        Coroutine StartByName(string methodName, object value, bool hasValue)
        {
            foreach (MethodInfo mi in Engine.FindMethods(GetType(), methodName))
            {
                if (!typeof(IEnumerator).IsAssignableFrom(mi.ReturnType)) continue;
                int n = mi.GetParameters().Length;
                object[] args;
                if (n == 0) args = null;
                else if (n == 1) args = new object[] { hasValue ? value : Engine.DefaultOf(mi.GetParameters()[0].ParameterType) };
                else continue;
                IEnumerator e;
                try { e = (IEnumerator)mi.Invoke(this, args); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); return null; }
                return Engine.StartCoroutine(this, e, methodName);
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => ReferenceEquals(c.m_Root, routine)); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => ReferenceEquals(c, routine)); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.m_MethodName == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

        // ---- Invoke ----
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Constructing with new runs only this constructor, with no Awake, no OnEnable and no
        /// warning; Unity logs a warning that CreateInstance must be used instead.
        /// </summary>
        public ScriptableObject() { }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in Engine.SafeTypes(a))
                    if ((t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t))
                        return CreateInstance(t);
            Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
            return null;
        }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.CallMessage(so, "Awake");
            Engine.CallMessage(so, "OnEnable");
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
