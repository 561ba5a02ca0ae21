// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour (components, activity, messages, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeSelfField = true, template, keep;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, where setting a tag that is
        /// not defined is an error.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted here, unlike Unity, which rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            template = Host.prefabMode;
            Host.all.Add(this);
            tr = new Transform();
            Attach(tr);
        }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }

        internal void Attach(Component c) { c.go = this; comps.Add(c); Host.Register(c); }
        internal bool IsTemplate => tr.root.gameObject.template;
        internal bool IsKept => tr.root.gameObject.keep;

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy { get { if (ueDead) return false; for (var t = tr; t != null; t = t.par) if (!t.go.activeSelfField) return false; return true; } }
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value) { if (activeSelfField != value && !ueDead) Host.ChangeActivity(tr, () => activeSelfField = value); }
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Host.WakeComponent(c);
            return c;
        }

        public Component GetComponent(Type t) { foreach (var c in comps) if (t.IsInstanceOfType(c)) return c; return null; }
        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(string type) { foreach (var c in comps) if (c.GetType().Name == type) return c; return null; }
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public Component[] GetComponents(Type t) => comps.Where(t.IsInstanceOfType).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { foreach (var c in InChildren(includeInactive)) if (c is T t) return t; return default; }
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => InChildren(includeInactive).FirstOrDefault(t.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(includeInactive).OfType<T>().ToArray();
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => InChildren(includeInactive).Where(t.IsInstanceOfType).ToArray();
        public T GetComponentInParent<T>() { for (var t = tr; t != null; t = t.par) if (t.go.activeInHierarchy) foreach (var c in t.go.comps) if (c is T r) return r; return default; }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            for (var t = tr; t != null; t = t.par) if (includeInactive || t.go.activeInHierarchy) l.AddRange(t.go.comps.OfType<T>());
            return l.ToArray();
        }
        IEnumerable<Component> InChildren(bool inactive)
        {
            foreach (var t in tr.Subtree())
                if (inactive || t.go.activeInHierarchy) foreach (var c in t.go.comps.ToArray()) yield return c;
        }

        public void SendMessage(string methodName) => Host.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, false);
        public void SendMessage(string methodName, object value) => Host.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver, false);
        public void SendMessage(string methodName, SendMessageOptions options) => Host.Send(this, methodName, null, false, options, false);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Host.Send(this, methodName, value, true, options, false);
        public void BroadcastMessage(string methodName) => Host.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, true);
        public void BroadcastMessage(string methodName, object value) => Host.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver, true);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => Host.Send(this, methodName, null, false, options, true);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => Host.Send(this, methodName, value, true, options, true);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (var t = tr; t != null; t = t.par) any |= Host.Send(t.go, methodName, value, value != null, SendMessageOptions.DontRequireReceiver, false);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            var parts = name.TrimStart('/').Split('/', 2);
            foreach (var go in Host.SceneObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (name.StartsWith("/") && go.tr.par != null)) continue;
                if (parts.Length == 1) return go;
                var t = go.tr.Find(parts[1]);
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) => Host.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public Component GetComponent(Type t) => go.GetComponent(t);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(string type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public Component[] GetComponents(Type t) => go.GetComponents(t);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => go.GetComponentInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => go.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object value) => go.BroadcastMessage(methodName, value);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => go.BroadcastMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled { get => enabledField; set { if (enabledField != value) { enabledField = value; Host.EnabledChanged(this); } } }
        public bool isActiveAndEnabled => enabledField && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool ueAwoken, ueLive, ueStarted;
        /// <summary>
        /// Nothing in this stub reads this flag. In Unity, setting it to false skips the GUILayout
        /// pass of OnGUI.
        /// </summary>
        public bool useGUILayout { get; set; } = true;
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCo(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Host.Pick(GetType(), methodName, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var r = Host.Invoke(this, m, value, true);
            return r is IEnumerator e ? Host.StartCo(this, e, methodName) : null;
        }
        public void StopCoroutine(string methodName) { foreach (var c in Host.coroutines) if (ReferenceEquals(c.owner, this) && c.name == methodName) c.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Host.coroutines) if (ReferenceEquals(c.owner, this) && c.routine == routine) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && ReferenceEquals(routine.owner, this)) routine.Stop(); }
        public void StopAllCoroutines() => Host.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.name == methodName);
        public bool IsInvoking() => Host.invokes.Any(i => ReferenceEquals(i.owner, this));
        public bool IsInvoking(string methodName) => Host.invokes.Any(i => ReferenceEquals(i.owner, this) && i.name == methodName);
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal bool done;
        internal int kind, readyFrame; // kind: 0 next frame, 1 seconds, 2 end of frame, 3 fixed update, 4 other coroutine
        internal double until;
        internal Coroutine waitFor;
        internal void Stop() => done = true;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float wait; double end = -1;
        public WaitForSecondsRealtime(float time) { wait = time; }
        public override bool keepWaiting { get { if (end < 0) end = Time.rt + wait; return Time.rt < end; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => !p(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => p(); }
}
