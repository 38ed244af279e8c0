// Stand-in for UnityEngine's yield instructions (Unity engine): Coroutine, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction, AsyncOperation, AssetBundleRequest. The stepping itself is in CoreEngine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal int m_EndOfFrameFrame;
        internal bool m_Done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_AllowSceneActivation = true;

        public AsyncOperation() { }
        internal AsyncOperation(bool done) { isDone = done; progress = done ? 1f : 0f; }

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        /// <summary>
        /// Priority is only stored in this stub and changes nothing, whereas Unity uses it to order
        /// pending asynchronous operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get { return m_AllowSceneActivation; } set { m_AllowSceneActivation = value; } }

        internal void Complete() { progress = 1f; isDone = true; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public AssetBundleRequest() { }
        // Done at once with that asset (engine-rest's AssetBundle.LoadAssetAsync uses it).
        public AssetBundleRequest(Object asset) : base(true) { this.asset = asset; }

        public Object asset { get; internal set; }
        public Object[] allAssets { get { return ReferenceEquals(asset, null) ? new Object[0] : new Object[] { asset }; } }
    }
}
