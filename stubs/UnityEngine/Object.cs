// Stand-in for UnityEngine.Object and ScriptableObject (Unity can't be had here): names, destroyed objects
// comparing equal to null, Destroy at the end of the frame, DontDestroyOnLoad, FindObjectOfType(s),
// Instantiate as a deep clone, and Unity's serializer defaults for new components and ScriptableObjects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string m_Name = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

        /// <summary>Destroys at the end of the current frame (OnDisable, OnDestroy, children too).</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (!Engine.pendingDestroy.Contains(obj)) Engine.pendingDestroy.Add(obj);
        }

        /// <summary>
        /// A child GameObject or its component moves its whole root into the don't-destroy scene
        /// here. Unity only warns that DontDestroyOnLoad works for root GameObjects and leaves a
        /// child where it is.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (IsNull(go)) return;
            go.transform.root.gameObject.scene = SceneManagement.SceneManager.DontDestroyScene;
        }

        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).Cast<T>().ToArray();

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Cloner.Instantiate(original, null, position, rotation);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            so.name = "";
            SerializedFields.FillDefaults(so);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }

    /// <summary>Which fields Unity's serializer keeps, and the empty values it gives them.</summary>
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
            && IsSerializableType(f.FieldType);

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            // A List whose elements are themselves a List, or a List of arrays, counts as
            // serializable here. Unity's serializer skips such nested collections, so their fields
            // get filled and cloned in this stub but not in Unity.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
            return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                   && !(t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System"));
        }

        /// <summary>Serialized fields of a type and its bases (the stand-in's own bookkeeping types left out).</summary>
        internal static FieldInfo[] Fields(Type t)
        {
            lock (cache)
            {
                if (cache.TryGetValue(t, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (var b = t; b != null && b != typeof(Object) && b != typeof(Component) && b != typeof(Behaviour)
                     && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject) && b != typeof(object); b = b.BaseType)
                    list.InsertRange(0, b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(IsSerialized));
                return cache[t] = list.ToArray();
            }
        }

        /// <summary>Null strings, lists, arrays and [Serializable] class fields become empty, as Unity's serializer makes them.</summary>
        internal static void FillDefaults(object obj, int depth = 0)
        {
            // Filling stops once nesting passes depth 7, so eight levels are filled. Unity's
            // serializer goes down to a depth limit of 10, so objects nested deeper than eight
            // levels stay null here where Unity would create them.
            if (obj == null || depth > 7) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                var v = f.GetValue(obj);
                if (v == null)
                {
                    v = EmptyValue(f.FieldType);
                    if (v != null) f.SetValue(obj, v);
                }
                if (v != null && !(v is Object) && !(v is string) && !(v is IList) && !f.FieldType.IsValueType) FillDefaults(v, depth + 1);
            }
        }

        internal static object EmptyValue(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (typeof(Object).IsAssignableFrom(t) || t.IsValueType) return null;
            return New(t);
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }
    }

    /// <summary>Instantiate: clones a GameObject hierarchy (or a ScriptableObject) and re-points references inside it.</summary>
    internal static class Cloner
    {
        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)SerializedFields.New(so.GetType());
                var m = new Dictionary<Object, Object> { [so] = copy };
                CopyFields(so, copy, m);
                copy.name = so.name + "(Clone)";
                return (T)(Object)copy;
            }
            GameObject srcGo = original is Component c ? c.gameObject : original as GameObject;
            if (srcGo == null) throw new ArgumentException("Cannot instantiate " + original.GetType());

            var map = new Dictionary<Object, Object>();
            GameObject clone;
            using (Engine.SuspendLifecycle())
            {
                clone = CloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
                var t = clone.transform;
                if (parent != null) t.SetParent(parent, false);
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
            }
            Engine.Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfField = src.activeSelfField;
            map[src] = go;
            var st = src.transform;
            if (st is RectTransform srt) go.AddComponent<RectTransform>().CopyRect(srt);
            var t = go.transform;
            t.localPositionField = st.localPositionField; t.localRotationField = st.localRotationField; t.localScaleField = st.localScaleField;
            map[st] = t;
            foreach (var comp in src.components)
            {
                if (comp is Transform || comp.destroyed) continue;
                var nc = go.AddComponent(comp.GetType());
                map[comp] = nc;
            }
            foreach (var child in st.children.ToList())
            {
                if (child.gameObject.destroyed) continue;
                var cg = CloneTree(child.gameObject, map);
                cg.transform.SetParent(t, false);
            }
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            bool standIn = src.GetType().Assembly == typeof(Object).Assembly;
            foreach (var f in standIn ? AllFields(src.GetType()) : SerializedFields.Fields(src.GetType()))
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
            }
        }

        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (var b = t; b != null && b != typeof(Component) && b != typeof(Behaviour) && b != typeof(Object); b = b.BaseType)
                foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized) yield return f;
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || depth > 10) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CloneValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list) nl.Add(CloneValue(e, map, depth + 1));
                return nl;
            }
            if (v is IDictionary dict && t.IsGenericType)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) nd[e.Key] = CloneValue(e.Value, map, depth + 1);
                return nd;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
            {
                var copy = SerializedFields.New(t);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }
}
