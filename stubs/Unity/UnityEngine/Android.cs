// Stand-in for UnityEngine (Unity engine): plain, enough for the game's code to run. The Java bridge: there is no
// Java VM here, so a call does nothing and answers default(T). The calls are virtual: a plugin stand-in can subclass
// AndroidJavaObject and answer the methods its Java class would.
using System;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
        public static int DetachCurrentThread() { return 0; }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected AndroidJavaObject() { className = ""; }
        public AndroidJavaObject(string className, params object[] args) { this.className = className ?? ""; }

        // The Java class this object stands for.
        public string className { get; protected set; }

        public virtual void Call(string methodName, params object[] args) { }
        public virtual T Call<T>(string methodName, params object[] args) { return default(T); }
        public virtual void CallStatic(string methodName, params object[] args) { }
        public virtual T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public virtual T Get<T>(string fieldName) { return default(T); }
        public virtual void Set<T>(string fieldName, T val) { }
        public virtual T GetStatic<T>(string fieldName) { return default(T); }
        public virtual void SetStatic<T>(string fieldName, T val) { }
        public virtual IntPtr GetRawObject() { return IntPtr.Zero; }
        public virtual IntPtr GetRawClass() { return IntPtr.Zero; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing) { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
        public readonly string javaInterface;
        public virtual AndroidJavaObject Invoke(string methodName, object[] args) { return null; }
    }
}
