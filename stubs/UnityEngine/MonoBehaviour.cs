// Stand-in for Unity's UnityEngine.MonoBehaviour and its coroutines: StartCoroutine, Coroutine, WaitForSeconds
// (game time), WaitForEndOfFrame, AsyncOperation; nested IEnumerators run in place, WWW and AsyncOperation
// are waited on until isDone. Coroutines stop when their object is destroyed or deactivated.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;   // onEnabled: OnEnable sent and no OnDisable since

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Coroutine.running.Add(co);
            co.Step();
            return co;
        }
    }

    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly MonoBehaviour owner;
        internal bool done;
        object wait;
        long waitFrame, endFrame;
        double until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { done = true; Engine.LogException(e); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count > 0) continue;
                    done = true;
                    foreach (var waiting in running.ToArray())
                        if (!waiting.done && waiting.wait == this) waiting.Step();
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = y;
                waitFrame = Engine.frameIndex;
                if (y is WaitForSeconds ws) until = Engine.now + ws.seconds;
                endFrame = Engine.inFrame && !Engine.inEndPhase ? Engine.frameIndex : Engine.frameIndex + 1;
                return;
            }
        }

        bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame && Engine.frameIndex >= endFrame;
            if (endOfFrame) return false;
            if (wait is WaitForSeconds) return Engine.now >= until - 1e-5;
            if (wait is Coroutine c) return c.done;
            if (Engine.frameIndex <= waitFrame) return false;
            if (wait is AsyncOperation op) return op.isDone;
            if (wait is WWW www) return www.isDone;
            return true;
        }

        /// <summary>Resumes, in start order, the coroutines whose wait is over in this phase of the frame.</summary>
        internal static void Resume(bool endOfFrame)
        {
            foreach (var co in running.ToArray())
                if (!co.done && co.Ready(endOfFrame)) co.Step();
            running.RemoveAll(co => co.done);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running)
                if (ReferenceEquals(co.owner, owner)) co.done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame
    {
        public WaitForEndOfFrame() { }
    }

    /// <summary>
    /// Only isDone is kept here, set when the pending load finishes in Engine.LoadPendingScenes.
    /// Unity's AsyncOperation also has progress, priority, allowSceneActivation and the completed
    /// event.
    /// </summary>
    public class AsyncOperation
    {
        internal AsyncOperation() { }
        public bool isDone { get; internal set; }
    }
}
