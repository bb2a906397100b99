// Stand-in for UnityEngine's MonoBehaviour, coroutines and yield instructions (Unity can't be had here):
// StartCoroutine runs to the first yield at once; null or a number waits a frame, WaitForSeconds scaled time,
// WaitForSecondsRealtime unscaled time, a Coroutine/IEnumerator/AsyncOperation until it is done.
// Invoke/InvokeRepeating/CancelInvoke by method name on scaled time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableCalled, started;

        /// <summary>
        /// A null routine throws NullReferenceException here at once, with no further checks before
        /// the routine is queued.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in Engine.coroutines) if (co.owner == this && co.root == routine) co.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Engine.coroutines) if (co.owner == this) co.Stop();
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// This derives from YieldInstruction, whereas Unity's WaitForSecondsRealtime is a
    /// CustomYieldInstruction, an IEnumerator with keepWaiting, so code that enumerates it or reads
    /// keepWaiting behaves differently here.
    /// </summary>
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal Action<AsyncOperation> completedHandlers;
        public event Action<AsyncOperation> completed
        {
            add { if (done) value(this); else completedHandlers += value; }
            remove { completedHandlers -= value; }
        }
        internal void Complete() { done = true; var h = completedHandlers; completedHandlers = null; h?.Invoke(this); }
    }

    /// <summary>A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        int waitFrame = -1;        // resume after this frame
        float waitScaled = -1, waitRealtime = -1;
        object waitOn;             // Coroutine or AsyncOperation

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal void Stop() { done = true; stack.Clear(); }

        internal bool Ready()
        {
            if (done) return false;
            if (waitFrame >= 0 && Time.frameCount <= waitFrame) return false;
            if (waitScaled >= 0 && Time.time < waitScaled) return false;
            if (waitRealtime >= 0 && Time.unscaledTime < waitRealtime) return false;
            if (waitOn is Coroutine c && !c.done) return false;
            if (waitOn is AsyncOperation a && !a.done) return false;
            return true;
        }

        /// <summary>Runs the coroutine until its next yield (or its end).</summary>
        internal void Step()
        {
            waitFrame = -1; waitScaled = waitRealtime = -1; waitOn = null;
            while (!done)
            {
                if (owner == null || !owner.gameObject.activeInHierarchy) { Stop(); return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); Stop(); return; }
                if (done) return; // stopped from inside
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                switch (top.Current)
                {
                    case null: waitFrame = Time.frameCount; return;
                    case WaitForSeconds w: waitScaled = Time.time + w.seconds; return;
                    case WaitForSecondsRealtime r: waitRealtime = Time.unscaledTime + r.seconds; return;
                    case Coroutine c: if (c.done) continue; waitOn = c; return;
                    case AsyncOperation a: if (a.done) continue; waitOn = a; return;
                    case IEnumerator nested: stack.Push(nested); continue;
                    default: waitFrame = Time.frameCount; return; // numbers and anything else: one frame
                }
            }
        }
    }
}
