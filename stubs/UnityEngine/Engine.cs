// Stand-in for the Unity engine: the lifecycle and the frame loop, which the player drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the engine does between the scripts: wakes, starts and updates them, runs their coroutines
    /// and invokes, and destroys objects. The player runs one frame at a time through RunFrame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static bool loading;
        private static bool _inFrame, _inEndOfFrame;

        /// <summary>Runs after the coroutines of each frame (the tween replacement hangs on it).</summary>
        public static event Action FrameTick;

        public static IReadOnlyList<GameObject> Objects => objects.Where(o => !o.destroyed).ToList();

        /// <summary>Objects built between BeginLoad and EndLoad wake together at EndLoad, as a loaded scene does.</summary>
        public static void BeginLoad() => loading = true;

        public static void EndLoad()
        {
            loading = false;
            foreach (GameObject go in objects.ToList())
                if (go.activeInHierarchy) WakeObject(go);
        }

        public static void RunFrame(float deltaTime)
        {
            _inFrame = true;
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            // Behaviours that have not started get Start here, and started ones get Update below.
            // A Start that returns an IEnumerator runs as a coroutine, as in Unity. Unlike Unity,
            // this loop never sends OnEnable, OnDisable, LateUpdate or FixedUpdate.
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList())
            {
                if (!b.isActiveAndEnabled || b.started || b.destroyed) continue;
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList())
                if (b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
            foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.target.destroyed) Call(invoke.target, invoke.method);
            }
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && !(c.waiting is WaitForEndOfFrame) && c.frame < Time.frameCount && (!(c.waiting is WaitForSeconds) || Time.time >= c.until))
                    Step(c);
            FrameTick?.Invoke();
            _inEndOfFrame = true;
            List<Coroutine> endOfFrame;
            while ((endOfFrame = coroutines.Where(c => !c.done && c.waiting is WaitForEndOfFrame && c.frame <= Time.frameCount).ToList()).Count > 0)
                endOfFrame.ForEach(Step);
            coroutines.RemoveAll(c => c.done);
            Input.EndFrame();
            _inFrame = _inEndOfFrame = false;
        }

        /// <summary>Destroys every object of the current scene and restarts the level's clock.</summary>
        public static void DestroyScene()
        {
            foreach (GameObject go in objects.ToList())
                if (go.transform.parent == null) Destroy(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            Time.timeSinceLevelLoad = 0;
        }

        private static IEnumerable<MonoBehaviour> Behaviours() => objects.ToList().SelectMany(o => o.components.ToList()).OfType<MonoBehaviour>();

        internal static void Step(Coroutine c)
        {
            if (c.done) return;
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
                return;
            }
            c.waiting = c.routine.Current;
            c.frame = c.waiting is WaitForEndOfFrame && (!_inFrame || _inEndOfFrame) ? Time.frameCount + 1 : Time.frameCount;
            if (c.waiting is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        internal static object Call(MonoBehaviour target, string method)
        {
            var key = (target.GetType(), method);
            if (!_methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = target.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _methods[key] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Wake(Component component)
        {
            if (component is MonoBehaviour b && !b.awoken && !b.destroyed)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        private static void WakeObject(GameObject go)
        {
            foreach (Component c in go.components.ToList()) Wake(c);
        }

        internal static void WakeTree(GameObject go)
        {
            if (loading || !go.activeInHierarchy) return;
            WakeObject(go);
            foreach (Transform child in go.transform) WakeTree(child.gameObject);
        }

        internal static void StopTreeCoroutines(GameObject go)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner.transform.IsChildOf(go.transform)) c.done = true;
        }

        /// <summary>
        /// Destruction takes effect at once: before this returns, OnDestroy has run, the object has
        /// left the list and it compares equal to null. Unity's Object.Destroy waits until the
        /// current frame's update loop has finished.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) Destroy(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                go.transform.SetParent(null);
                objects.Remove(go);
            }
            else if (obj is Component c) DestroyComponent(c);
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.awoken) Call(b, "OnDestroy");
                coroutines.Where(co => co.owner == b).ToList().ForEach(co => co.done = true);
            }
            if (!(c is Transform)) c.gameObject.components.Remove(c);
            c.destroyed = true;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
