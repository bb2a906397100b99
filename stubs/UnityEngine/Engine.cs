// Stand-in for Unity's player loop and object registry (Unity can't be had here; internal, driven by StandInHost):
// Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate/OnDisable/OnDestroy found by reflection (private and base-class
// methods included) and cached per type, coroutines and Invokes, Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        // the behaviours not started yet, and those with each frame message, so a frame visits only them
        static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        static readonly Dictionary<string, List<MonoBehaviour>> receivers = new[] { "FixedUpdate", "Update", "LateUpdate" }
            .ToDictionary(m => m, m => new List<MonoBehaviour>());
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> rigidbodies = new List<Rigidbody>();
        internal static readonly List<AI.NavMeshAgent> agents = new List<AI.NavMeshAgent>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static GameObject constructingFor;
        internal static int suspended;          // > 0: no Awake/OnEnable yet (scene building, cloning)
        internal static bool inFrame;

        internal sealed class PendingInvoke { internal MonoBehaviour owner; internal string method; internal float due, repeat; }

        internal static Scene SceneForNewObjects => SceneManager.SceneForNewObjects;

        sealed class Resume : IDisposable
        {
            public void Dispose() { if (--suspended == 0) Sweep(); }
        }
        internal static IDisposable SuspendLifecycle() { suspended++; return new Resume(); }

        // ---------- messages by reflection ----------
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Methods of that name on the type and its bases (most derived first), any visibility.</summary>
        internal static MethodInfo[] Methods(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out var ms)) return ms;
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.IsGenericMethodDefinition && !m.IsAbstract));
                return methodCache[(type, name)] = list.ToArray();
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> noArgCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The message method of that name with no parameters, or null.</summary>
        static MethodInfo NoArg(Type type, string name)
        {
            lock (noArgCache)
            {
                if (!noArgCache.TryGetValue((type, name), out var m))
                    noArgCache[(type, name)] = m = Methods(type, name).FirstOrDefault(x => x.GetParameters().Length == 0);
                return m;
            }
        }

        /// <summary>Calls a message method with no parameters; exceptions are logged, as Unity does.</summary>
        internal static object Send(object target, string method)
        {
            var m = NoArg(target.GetType(), method);
            return m == null ? null : Call(m, target, null);
        }

        internal static bool Send(object target, string method, object arg)
        {
            var m = Methods(target.GetType(), method).FirstOrDefault(x => x.GetParameters().Length == 1);
            if (m == null) return false;
            Call(m, target, new[] { arg });
            return true;
        }

        internal static object Call(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); return null; }
        }

        internal static void LogException(Exception e) => StandInHost.Log?.Invoke("Exception: " + e);

        // ---------- life cycle ----------
        internal static void ComponentAdded(Component c)
        {
            switch (c)
            {
                case Collider col: colliders.Add(col); break;
                case Rigidbody rb: rigidbodies.Add(rb); break;
                case AI.NavMeshAgent ag: agents.Add(ag); break;
                case MonoBehaviour mb:
                    behaviours.Add(mb);
                    unstarted.Add(mb);
                    foreach (var r in receivers) if (NoArg(mb.GetType(), r.Key) != null) r.Value.Add(mb);
                    if (suspended == 0 && mb.gameObject.activeInHierarchy) { Awaken(mb); if (mb.enabledField) Enable(mb); }
                    break;
            }
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Send(mb, "Awake");
        }

        static void Enable(MonoBehaviour mb)
        {
            if (mb.enableCalled || mb.destroyed || !mb.enabledField || !mb.gameObject.activeInHierarchy) return;
            mb.enableCalled = true;
            Send(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb, bool stopCoroutines)
        {
            if (stopCoroutines) foreach (var co in coroutines) if (co.owner == mb) co.Stop();
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Send(mb, "OnDisable");
        }

        static List<MonoBehaviour> BehavioursIn(GameObject go)
        {
            var list = new List<MonoBehaviour>();
            void Walk(Transform t)
            {
                foreach (var c in t.gameObject.components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
                foreach (var child in t.children.ToArray()) Walk(child);
            }
            Walk(go.transform);
            return list;
        }

        internal static void HierarchyActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go);
            else foreach (var mb in BehavioursIn(go)) Disable(mb, true);
        }

        /// <summary>Awake (first time) then OnEnable for every behaviour that is now active in the hierarchy.</summary>
        internal static void Activate(GameObject go)
        {
            if (suspended > 0 || !go.activeInHierarchy) return;
            foreach (var mb in BehavioursIn(go))
            {
                if (!mb.gameObject.activeInHierarchy) continue;
                Awaken(mb);
                Enable(mb);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabledField) { if (suspended == 0 && mb.gameObject.activeInHierarchy) { Awaken(mb); Enable(mb); } }
            else Disable(mb, false);
        }

        /// <summary>After scene building: every active behaviour's Awake, then every OnEnable.</summary>
        internal static void Sweep()
        {
            foreach (var mb in behaviours.ToArray()) if (!mb.awoken && mb.gameObject.activeInHierarchy) Awaken(mb);
            foreach (var mb in behaviours.ToArray()) if (mb.awoken && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enableCalled && mb.enabledField && mb.gameObject.activeInHierarchy;

        static void RunStarts()
        {
            foreach (var mb in unstarted.ToArray())
            {
                if (!Live(mb)) continue;
                mb.started = true;
                unstarted.Remove(mb);
                if (Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in receivers[message].ToArray()) if (mb.started && Live(mb)) Send(mb, message);
        }

        // ---------- the frame ----------
        internal static void Frame(float dt)
        {
            inFrame = true;
            try
            {
                ProcessDestroys();   // those asked for between frames (by the host, or while a scene was built)
                Time.frame++;
                Time.unscaledDelta = dt;
                Time.scaledDelta = dt * Time.timeScale;
                Time.unscaledTimeField += dt;
                Time.timeField += Time.scaledDelta;

                RunStarts();
                // Unity limits how much fixed-step catch-up happens per frame through
                // Time.maximumDeltaTime, but this loop has no such limit and runs every fixed step
                // that fits in the elapsed time. For example, with a fixedDeltaTime of 0.02, a
                // single Frame(1f) at time scale 1 runs FixedUpdate and Physics.Step 50 times.
                while (Time.fixedTimeField + Time.fixedDeltaTime <= Time.timeField + 1e-6f)
                {
                    Time.fixedTimeField += Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    try
                    {
                        Broadcast("FixedUpdate");
                        Physics.Step(Time.fixedDeltaTime);
                    }
                    finally { Time.inFixedStep = false; }
                }
                RunStarts();
                Broadcast("Update");
                foreach (var ag in agents.ToArray()) if (ag && ag.enabled && ag.gameObject.activeInHierarchy) ag.Tick(Time.deltaTime);
                foreach (var co in coroutines.ToArray()) if (co.Ready()) co.Step();
                coroutines.RemoveAll(c => c.done);
                RunInvokes();
                Broadcast("LateUpdate");
                ProcessDestroys();
                SceneManager.ProcessPending();
            }
            finally { inFrame = false; }
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.time < inv.due) continue;
                if (inv.owner == null) { invokes.Remove(inv); continue; }
                if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
                var m = Methods(inv.owner.GetType(), inv.method).FirstOrDefault(x => x.GetParameters().Length == 0);
                if (m == null) Debug.LogError($"Trying to Invoke method: {inv.owner.GetType().Name}.{inv.method} couldn't be called.");
                else Call(m, inv.owner, null);
            }
        }

        internal static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            switch (o)
            {
                case GameObject go:
                    var all = BehavioursIn(go);
                    foreach (var mb in all) Disable(mb, true);
                    foreach (var mb in all) if (mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
                    go.transform.parentField?.children.Remove(go.transform);
                    go.transform.parentField = null;
                    MarkDestroyed(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour b) { Disable(b, true); if (b.awoken) Send(b, "OnDestroy"); }
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    Forget(c);
                    break;
                default:
                    Send(o, "OnDisable");
                    Send(o, "OnDestroy");
                    o.destroyed = true;
                    break;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.RemoveAll(x => ReferenceEquals(x, go));
            foreach (var c in go.components) { c.destroyed = true; Forget(c); }
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        static void Forget(Component c)
        {
            switch (c)
            {
                case MonoBehaviour mb:
                    behaviours.RemoveAll(x => ReferenceEquals(x, mb));
                    unstarted.Remove(mb);
                    foreach (var r in receivers.Values) r.Remove(mb);
                    invokes.RemoveAll(i => i.owner == mb);
                    foreach (var co in coroutines) if (co.owner == mb) co.Stop();
                    break;
                case Collider col: colliders.RemoveAll(x => ReferenceEquals(x, col)); break;
                case Rigidbody rb: rigidbodies.RemoveAll(x => ReferenceEquals(x, rb)); break;
                case AI.NavMeshAgent ag: agents.RemoveAll(x => ReferenceEquals(x, ag)); break;
            }
        }

        /// <summary>Destroys every object of a scene (or all scenes) at once, with OnDisable then OnDestroy.</summary>
        internal static void DestroyScene(Func<GameObject, bool> which)
        {
            var roots = objects.Where(g => g.transform.parentField == null && which(g)).ToList();
            var all = roots.SelectMany(BehavioursIn).ToList();
            foreach (var mb in all) Disable(mb, true);
            foreach (var mb in all) if (mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
            foreach (var r in roots) MarkDestroyed(r);
        }

        /// <summary>Moves an object (and its children) out of the scene: a prefab asset, with no life cycle of its own.</summary>
        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            objects.RemoveAll(x => ReferenceEquals(x, go));
            foreach (var child in go.transform.children) MakeAsset(child.gameObject);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void Reset()
        {
            for (int guard = 0; guard < 5 && objects.Count > 0; guard++)
            {
                pendingDestroy.Clear();
                DestroyScene(_ => true);
                foreach (var go in objects.ToArray()) MarkDestroyed(go);
            }
            objects.Clear(); behaviours.Clear(); unstarted.Clear(); foreach (var r in receivers.Values) r.Clear(); colliders.Clear(); rigidbodies.Clear(); agents.Clear();
            coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            suspended = 0; inFrame = false;
        }
    }
}
