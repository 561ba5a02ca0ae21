// Stand-in for the Unity player loop: the engine host API (frames, scenes, prefabs, resources), Time, message dispatch, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameStep = 0.02f;
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();
        internal static readonly List<(Object obj, double at)> pendingDestroy = new List<(Object, double)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static bool building, prefabMode;
        internal static int suspend;
        internal static Scene activeScene = new Scene(-1, "", 0);
        static int pendingLoad = -1, sceneHandles;
        public static bool QuitRequested { get; private set; }

        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);
        public static void RegisterResource(string path, Object asset) => resources[path] = asset;
        public static void BeginPrefabs() => prefabMode = true;
        public static void EndPrefabs() => prefabMode = false;

        public static void Reset()
        {
            building = prefabMode = false;
            suspend = 0;
            foreach (var go in all.ToArray()) if (!go.ueDead && go.tr.par == null) DestroyNow(go);
            all.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear(); agents.Clear();
            pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear(); scenes.Clear(); resources.Clear();
            activeScene = new Scene(-1, "", 0);
            pendingLoad = -1;
            QuitRequested = false;
            Time.Reset(); Input.Reset(); GUI.Reset(); Physics.Reset(); Application.Reset(); SceneManager.Reset();
            // Every reset seeds Random with the same fixed value, so runs repeat exactly. Unity
            // seeds its generator differently on each launch, so its random sequences vary from
            // run to run.
            Random.InitState(12345);
            PlayerPrefs.Reload();
        }

        public static void Run(float seconds)
        {
            double end = Time.rt + seconds - 1e-5;
            while (Time.rt < end && !QuitRequested) Frame();
        }

        public static void Frame()
        {
            Time.BeginFrame();
            Input.NewFrame();
            GUI.NewFrame();
            Sweep();
            RunStarts();
            // Each frame's game-time advance is always exactly FrameStep times timeScale. The
            // fixed-step catch-up therefore depends only on timeScale and fixedDeltaTime: at scale
            // 1 and 0.02, one FixedUpdate runs per frame. In Unity, uneven real frame times make
            // the count vary.
            while (Time.fdt > 0 && Time.ft + Time.FixedStep <= Time.t + 1e-6)
            {
                Time.ft += Time.FixedStep;
                Time.inFixed = true;
                try { Each("FixedUpdate"); Physics.Step(Time.fdt); RunCoroutines(3); }
                finally { Time.inFixed = false; }
            }
            RunStarts();
            Each("Update");
            foreach (var a in agents.ToArray()) if (a.isActiveAndEnabled && !a.go.IsTemplate) a.Step(Time.deltaTime);
            RunCoroutines(0);
            RunInvokes();
            Each("LateUpdate");
            // As Unity: what the frame destroyed is gone before rendering, and so before OnGUI.
            ProcessDestroys();
            GUI.BeginRecord();
            // OnGUI gets exactly one call per frame here. Unity calls it at least twice a frame,
            // once for layout and once for repaint, plus once for each input event. Code that
            // counts calls or changes state inside OnGUI therefore runs fewer times in this stub
            // than in Unity.
            Each("OnGUI");
            GUI.EndRecord();
            RunCoroutines(2);
            ProcessDestroys();
            if (pendingLoad >= 0) LoadNow();
        }

        // ---- objects and life cycle ----
        internal static List<GameObject> SceneObjects() => all.Where(g => !g.ueDead && !g.IsTemplate).ToList();
        internal static void Register(Component c)
        {
            switch (c)
            {
                case MonoBehaviour mb: behaviours.Add(mb); break;
                case Collider col: colliders.Add(col); break;
                case Rigidbody rb: bodies.Add(rb); break;
                case NavMeshAgent ag: agents.Add(ag); break;
            }
        }
        static void Sweep()
        {
            all.RemoveAll(o => o.ueDead); behaviours.RemoveAll(o => o.ueDead); colliders.RemoveAll(o => o.ueDead);
            bodies.RemoveAll(o => o.ueDead); agents.RemoveAll(o => o.ueDead);
        }
        internal static bool CanWake(GameObject go) => !building && suspend == 0 && !go.IsTemplate;
        internal static void WakeComponent(Component c) { if (c is MonoBehaviour mb && c.go.activeInHierarchy && CanWake(c.go)) Wake(mb); }
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.ueAwoken) { mb.ueAwoken = true; Message(mb, "Awake"); }
            if (mb.enabledField && !mb.ueLive && !mb.ueDead && mb.go.activeInHierarchy) { mb.ueLive = true; Message(mb, "OnEnable"); }
        }
        static void Activate(GameObject go)
        {
            if (!CanWake(go)) return;
            foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour mb && !mb.ueDead && go.activeInHierarchy) Wake(mb);
        }
        internal static void WakeTree(GameObject root) { foreach (var t in root.tr.Subtree()) if (t.go.activeInHierarchy) Activate(t.go); }
        static void Disable(MonoBehaviour mb) { if (mb.ueLive) { mb.ueLive = false; Message(mb, "OnDisable"); } }
        internal static void ChangeActivity(Transform root, Action change)
        {
            var nodes = root.Subtree();
            var before = nodes.Select(n => n.go.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < nodes.Count; i++)
            {
                var go = nodes[i].go;
                if (go.activeInHierarchy == before[i]) continue;
                if (before[i]) foreach (var c in go.comps.ToArray()) { if (c is MonoBehaviour mb) { Disable(mb); StopCoroutines(mb); } }
                else Activate(go);
            }
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b is not MonoBehaviour mb || mb.ueDead || mb.go == null) return;
            if (!mb.enabledField) Disable(mb);
            else if (mb.ueAwoken && !mb.ueLive && mb.go.activeInHierarchy && CanWake(mb.go)) { mb.ueLive = true; Message(mb, "OnEnable"); }
        }
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.ueDead) return;
            switch (o)
            {
                case GameObject go:
                    var nodes = go.tr.Subtree();
                    foreach (var t in nodes) foreach (var c in t.go.comps.ToArray()) if (c is MonoBehaviour mb) Disable(mb);
                    foreach (var t in nodes) foreach (var c in t.go.comps.ToArray()) if (c is MonoBehaviour mb && mb.ueAwoken && !mb.ueDead) Message(mb, "OnDestroy");
                    foreach (var t in nodes) { foreach (var c in t.go.comps) Kill(c); t.go.ueDead = true; }
                    go.tr.SetParentRaw(null);
                    break;
                case Transform:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour m) { Disable(m); if (m.ueAwoken) Message(m, "OnDestroy"); }
                    Kill(comp);
                    comp.go.comps.Remove(comp);
                    break;
                default: o.ueDead = true; break;
            }
        }
        static void Kill(Component c)
        {
            c.ueDead = true;
            if (c is MonoBehaviour mb) { StopCoroutines(mb); invokes.RemoveAll(i => ReferenceEquals(i.owner, mb)); }
        }
        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = pendingDestroy.Where(p => p.at <= Time.t + 1e-5).ToList();
                if (due.Count == 0) break;
                pendingDestroy.RemoveAll(p => p.at <= Time.t + 1e-5);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }
        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var mb in behaviours.ToArray())
                    if (!mb.ueStarted && mb.ueLive && !mb.ueDead && !Doomed(mb)) { mb.ueStarted = true; any = true; Message(mb, "Start"); }
                if (!any) break;
            }
        }
        // A component already passed to Destroy this frame is never started.
        static bool Doomed(MonoBehaviour mb) => pendingDestroy.Any(p => p.at <= Time.t + 1e-5 && (ReferenceEquals(p.obj, mb) || ReferenceEquals(p.obj, mb.go)));
        static void Each(string name)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.ueLive && mb.ueStarted && !mb.ueDead) { var m = Pick0(mb.GetType(), name); if (m != null) Invoke(mb, m, null, false); }
        }

        // ---- messages by name ----
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Type[] baseTypes = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(ScriptableObject), typeof(object) };
        static MethodInfo[] Methods(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var r)) return r;
            var l = new List<MethodInfo>();
            for (var t = type; t != null && Array.IndexOf(baseTypes, t) < 0; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) l.Add(m);
            return methodCache[(type, name)] = l.ToArray();
        }
        static readonly Dictionary<(Type, string, int), MethodInfo> pickCache = new Dictionary<(Type, string, int), MethodInfo>();
        /// <summary>mode 0: no parameter only; 1: one parameter preferred; 2: none preferred.</summary>
        static MethodInfo Pick(Type type, string name, int mode)
        {
            if (pickCache.TryGetValue((type, name, mode), out var r)) return r;
            var ms = Methods(type, name);
            r = ms.FirstOrDefault(m => m.GetParameters().Length == (mode == 1 ? 1 : 0)) ?? (mode == 0 ? null : ms.FirstOrDefault());
            return pickCache[(type, name, mode)] = r;
        }
        static MethodInfo Pick0(Type type, string name) => Pick(type, name, 0);
        internal static MethodInfo Pick(Type type, string name, bool withArg) => Pick(type, name, withArg ? 1 : 2);
        /// <summary>Calls a message method; an IEnumerator result runs as a coroutine unless asked for; exceptions are logged.</summary>
        internal static object Invoke(object target, MethodInfo m, object arg, bool returnRoutine)
        {
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                var r = m.Invoke(target, args);
                if (returnRoutine) return r;
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCo(mb, e, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }
        internal static void Message(object target, string name) { var m = Pick0(target.GetType(), name); if (m != null) Invoke(target, m, null, false); }
        internal static bool Send(GameObject go, string name, object value, bool hasArg, SendMessageOptions opt, bool broadcast)
        {
            bool any = false;
            if (go is not null && !go.ueDead)
                foreach (var t in broadcast ? go.tr.Subtree() : new List<Transform> { go.tr })
                {
                    if (!t.go.activeInHierarchy) continue;
                    foreach (var c in t.go.comps.ToArray())
                        if (c is MonoBehaviour mb && !mb.ueDead && Pick(mb.GetType(), name, hasArg) is MethodInfo m) { any = true; Invoke(mb, m, value, false); }
                }
            if (!any && opt == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
            return any;
        }

        // ---- coroutines ----
        internal static Coroutine StartCo(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null"); return null; }
            if (owner.ueDead || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.go?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, name = name };
            coroutines.Add(c);
            Step(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            if (c.done) return;
            if (c.owner.ueDead) { c.done = true; return; }
            object cur;
            try
            {
                if (!c.routine.MoveNext()) { Finish(c); return; }
                cur = c.routine.Current;
            }
            catch (Exception e) { Debug.LogException(e); Finish(c); return; }
            if (c.done) return;
            c.kind = 0; c.readyFrame = Time.frames + 1; c.waitFor = null;
            switch (cur)
            {
                case WaitForSeconds w: c.kind = 1; c.until = Time.timeD + w.seconds; break;
                case WaitForEndOfFrame: c.kind = 2; c.readyFrame = Time.frames; break;
                case WaitForFixedUpdate: c.kind = 3; c.readyFrame = Time.frames; break;
                case Coroutine o when !o.done: c.kind = 4; c.waitFor = o; break;
                case IEnumerator e:
                    var n = StartCo(c.owner, e, null);
                    if (n != null && !n.done) { c.kind = 4; c.waitFor = n; }
                    break;
            }
        }
        static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (var w in coroutines.ToArray()) if (!w.done && w.kind == 4 && w.waitFor == c) Step(w);
        }
        static void RunCoroutines(int phase)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || Time.frames < c.readyFrame) continue;
                bool ready = phase == 0 ? c.kind == 0 || (c.kind == 1 && Time.t >= c.until - 1e-5) || (c.kind == 4 && c.waitFor.done) : c.kind == phase;
                if (ready) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
        internal static void StopCoroutines(MonoBehaviour mb) { foreach (var c in coroutines) if (ReferenceEquals(c.owner, mb)) c.done = true; }

        // ---- Invoke ----
        internal sealed class Invocation { internal MonoBehaviour owner; internal string name; internal MethodInfo m; internal double at; internal float rate; }
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            var m = Pick0(mb.GetType(), name);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new Invocation { owner = mb, name = name, m = m, at = Time.timeD + time, rate = rate });
        }
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i)) continue;
                if (i.owner.ueDead) { invokes.Remove(i); continue; }
                if (Time.t + 1e-5 < i.at) continue;
                if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
                Invoke(i.owner, i.m, null, false);
            }
        }

        // ---- scenes and quit ----
        internal static void RequestLoad(int index)
        {
            if (scenes.ContainsKey(index)) pendingLoad = index;
            else Debug.LogError("Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
        }
        internal static void RequestLoad(string name)
        {
            foreach (var kv in scenes) if (kv.Value.name == name) { pendingLoad = kv.Key; return; }
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
        }
        static void LoadNow()
        {
            int index = pendingLoad;
            pendingLoad = -1;
            var old = activeScene;
            foreach (var go in all.ToArray()) if (!go.ueDead && go.tr.par == null && !go.template && !go.keep) DestroyNow(go);
            pendingDestroy.RemoveAll(p => p.obj.ueDead);
            SceneManager.Unloaded(old);
            activeScene = new Scene(index, scenes[index].name, ++sceneHandles);
            Time.levelStart = Time.t;
            building = true;
            try { scenes[index].build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = false; }
            foreach (var go in SceneObjects()) if (go.activeInHierarchy) Activate(go);
            SceneManager.Loaded(old, activeScene);
            foreach (var mb in behaviours.ToArray())
                if (mb.ueLive && !mb.ueDead && Methods(mb.GetType(), "OnLevelWasLoaded").FirstOrDefault(m => m.GetParameters().Length == 1) is MethodInfo m) Invoke(mb, m, index, false);
        }
        internal static void Quit()
        {
            if (QuitRequested) return;
            foreach (var mb in behaviours.ToArray()) if (!mb.ueDead && !mb.go.IsTemplate) Message(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }

    public static class Time
    {
        internal static double t, ft, rt, levelStart;
        internal static float dt, scale = 1f, fdt = 0.02f;
        internal static int frames;
        internal static bool inFixed;
        internal static double timeD => inFixed ? ft : t;
        public static float time => (float)timeD;
        public static float deltaTime => inFixed ? fdt : dt;
        /// <summary>
        /// Returns the frame's deltaTime with no smoothing, unlike Unity, which averages recent
        /// frame times. Every simulated frame step is equal, so the two values differ only in
        /// Unity.
        /// </summary>
        public static float smoothDeltaTime => dt;
        /// <summary>
        /// Gives the fixed FrameStep of 0.02 after the first frame and 0 before it, not Unity's
        /// measured real time between frames.
        /// </summary>
        public static float unscaledDeltaTime => frames > 0 ? Host.FrameStep : 0;
        public static float unscaledTime => (float)rt;
        /// <summary>
        /// Counts simulated real time, adding FrameStep each frame, not wall-clock seconds since
        /// launch as in Unity. A slow or paused machine leaves it unchanged.
        /// </summary>
        public static float realtimeSinceStartup => (float)rt;
        public static float fixedDeltaTime { get => fdt; set => fdt = value; }
        public static float fixedTime => (float)ft;
        public static int frameCount => frames;
        public static float timeSinceLevelLoad => (float)(timeD - levelStart);
        public static float timeScale
        {
            get => scale;
            set { if (value < 0) throw new ArgumentException("Time.timeScale can't be negative"); scale = value; }
        }
        internal static double FixedStep => Math.Round(fdt, 7);
        /// <summary>
        /// Game time advances by FrameStep times timeScale and real time by FrameStep, whatever the
        /// wall clock does. Unity instead measures the real time between frames. Example: at
        /// timeScale 0.5, dt becomes 0.01 and t grows by 0.01 each frame.
        /// </summary>
        internal static void BeginFrame() { frames++; dt = Host.FrameStep * scale; t += Math.Round((double)Host.FrameStep, 7) * scale; rt += Math.Round((double)Host.FrameStep, 7); }
        internal static void Reset() { t = ft = rt = levelStart = 0; dt = 0; scale = 1; fdt = 0.02f; frames = 0; inFixed = false; }
    }
}
