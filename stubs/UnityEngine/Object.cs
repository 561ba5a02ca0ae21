// Stand-in for UnityEngine.Object (null-on-destroy, Destroy, Find, Instantiate with serialised-field copying), ScriptableObject and TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int ueId = ++lastId;
        internal bool ueDead;
        string objName = "";
        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => ueId;
        public override string ToString() => ueDead ? "null" : name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object x ? this == x : o == null && ueDead;
        public override int GetHashCode() => ueId;
        static bool Alive(Object o) => o is not null && !o.ueDead;
        public static bool operator ==(Object a, Object b) { bool la = Alive(a), lb = Alive(b); return la && lb ? ReferenceEquals(a, b) : la == lb; }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Host.pendingDestroy.Add((obj, Time.timeD + t)); }
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub; Unity refuses to destroy an asset unless
        /// it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Host.DestroyNow(obj);
        /// <summary>
        /// This stub marks the root of whatever hierarchy the object sits in as kept; Unity applies
        /// DontDestroyOnLoad only to root GameObjects (or components on them) and otherwise warns
        /// and keeps nothing.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keep = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Host.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.comps) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            var arr = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
            found.CopyTo(arr);
            return arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
        public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, null, null, false);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation, null, false);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, position, rotation, parent, true);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, null, null, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, null, null, parent, instantiateInWorldSpace);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);

        /// <summary>Copy of a non-scene object (material, asset); subclasses deep-copy their own state.</summary>
        internal virtual Object CloneAsset() { var o = (Object)MemberwiseClone(); o.ueId = ++lastId; return o; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Host.Message(so, "Awake");
            Host.Message(so, "OnEnable");
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text ?? ""; }
        public string text => content;
        /// <summary>
        /// The bytes are re-encoded from the text as UTF-8 in this stub, whereas Unity returns the
        /// asset's raw file bytes, so binary content does not round-trip here.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(content);
        public override string ToString() => content;
    }

    /// <summary>Instantiate: copies a hierarchy with its serialised fields, remapping references inside it.</summary>
    static class Cloner
    {
        internal static Object Clone(Object orig, Vector3? pos, Quaternion? rot, Transform parent, bool worldStays)
        {
            if (orig is null || orig.ueDead) throw new ArgumentException("The Object you want to instantiate is null.");
            if (orig is not GameObject && orig is not Component)
            {
                var a = orig.CloneAsset();
                a.ueDead = false;
                a.name = orig.name + "(Clone)";
                return a;
            }
            var src = orig as GameObject ?? ((Component)orig).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            Host.suspend++;
            try
            {
                copy = CopyTree(src, map);
                foreach (var kv in new List<KeyValuePair<Object, Object>>(map))
                    if (kv.Key is Component c && c is not Transform) CopyComponent(c, (Component)kv.Value, map);
                copy.name = src.name + "(Clone)";
                var t = copy.transform;
                if (parent != null) t.SetParent(parent, worldStays);
                else { t.localPosition = src.transform.position; t.localRotation = src.transform.rotation; }
                if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            }
            finally { Host.suspend--; }
            Host.WakeTree(copy);
            return orig is GameObject ? copy : map[orig];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfField = src.activeSelfField;
            map[src] = go;
            map[src.transform] = go.transform;
            var st = src.transform;
            go.transform.lp = st.lp; go.transform.lr = st.lr; go.transform.ls = st.ls;
            foreach (var c in src.comps.ToArray())
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in st.kids.ToArray())
                CopyTree(child.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool builtin = src is not MonoBehaviour;
            if (src is Behaviour b) ((Behaviour)dst).enabledField = b.enabledField;
            CopyFields(src, dst, src.GetType(), builtin, map, 0);
        }

        static readonly Type[] stopTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(object) };

        static void CopyFields(object src, object dst, Type type, bool all, Dictionary<Object, Object> map, int depth)
        {
            for (var t = type; t != null && Array.IndexOf(stopTypes, t) < 0; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serialisable(f.FieldType)) continue;
                    if (!all && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsPlainClass(Type t) => t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
            && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
        static bool Serialisable(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainClass(t)
            || (t.IsArray && t.GetArrayRank() == 1 && Serialisable(t.GetElementType()))
            || (IsList(t) && Serialisable(t.GetGenericArguments()[0]));

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null plain-class field stays null in the clone here; Unity's serialiser cannot
            // store null for such classes and gives the copy a new default instance instead.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return r;
            }
            if (IsList(t))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) r.Add(CopyValue(e, map, depth));
                return r;
            }
            if (depth >= 10 || !IsPlainClass(t)) return null;
            var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, n, t, false, map, depth + 1);
            return n;
        }
    }
}
