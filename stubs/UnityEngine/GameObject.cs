// Stand-in for UnityEngine's GameObject/Component model (Unity can't be had here): GameObject (name, tag, layer,
// active state, Find by name and "/Root/Child" path, components incl. interface lookups), Component, Behaviour,
// and SendMessage/SendMessageUpwards by reflection (private methods included).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool isAsset;
        internal SceneManagement.Scene scene;
        string m_Tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            scene = Engine.SceneForNewObjects;
            AttachComponent(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here, whereas Unity reports a layer outside 0 to 31 as an error.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here and null becomes "Untagged", whereas Unity throws for a tag
        /// that is not defined in the project's tag list.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        /// <summary>
        /// This is only a string comparison, whereas Unity also logs an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && !isAsset && activeSelfField && (transform.parentField == null || transform.parentField.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            Engine.HierarchyActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform rt0) return rt0;
                var rt = new RectTransform();
                rt.gameObjectField = this;
                rt.TakeOver(transform);
                components[0] = rt;
                return rt;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.type != null && GetComponent(req.type) == null) AddComponent(req.type);
            Component c;
            Engine.constructingFor = this;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { Engine.constructingFor = null; }
            AttachComponent(c);
            SerializedFields.FillDefaults(c);
            Engine.ComponentAdded(c);
            return c;
        }

        void AttachComponent(Component c) { c.gameObjectField = this; components.Add(c); }

        internal Component GetComponent(Type t)
        {
            foreach (var c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(transform, result, includeInactive);
            return result.FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>()
        {
            var result = new List<T>();
            Collect(transform, result);
            return result.ToArray();
        }
        static void Collect<T>(Transform t, List<T> result, bool includeInactive = false)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            result.AddRange(t.gameObject.GetComponents<T>());
            foreach (var child in t.children) Collect(child, result, includeInactive);
        }
        internal T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentField)
                if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        public void SendMessage(string methodName) => Messages.Send(this, methodName, null, false, true);
        public void SendMessage(string methodName, object value) => Messages.Send(this, methodName, value, true, true);
        internal void SendMessageUpwards(string methodName)
        {
            bool found = false;
            for (var t = transform; t != null; t = t.parentField) found |= Messages.Send(t.gameObject, methodName, null, false, false);
            if (!found) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>By name, or by path ("/Root/Child" from a root, "A/B" from any object named A). Active objects only.</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (!name.Contains('/'))
                return Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var g in Engine.objects)
            {
                if (!g.activeInHierarchy || g.name != parts[0] || (rooted && g.transform.parentField != null)) continue;
                var t = g.transform.Find(string.Join("/", parts.Skip(1)));
                if (parts.Length == 1) t = g.transform;
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.CompareTag(tag));
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;
        protected Component() { gameObjectField = Engine.constructingFor; }

        public GameObject gameObject => gameObjectField;
        public Transform transform => gameObjectField?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        internal override string GetName() => gameObjectField?.name;
        internal override void SetName(string value) => gameObjectField.name = value;
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
        public void SendMessageUpwards(string methodName) => gameObject.SendMessageUpwards(methodName);
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }
    }
}

namespace UnityEngine
{
    /// <summary>SendMessage: every MonoBehaviour on the object (disabled ones too) with a method of that name, any
    /// visibility; a call with a value also reaches a method with no parameters (the value is dropped).</summary>
    internal static class Messages
    {
        internal static bool Send(GameObject go, string methodName, object value, bool hasValue, bool requireReceiver)
        {
            bool found = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                var methods = Engine.Methods(mb.GetType(), methodName);
                if (methods.Length == 0) continue;
                var one = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && hasValue &&
                    (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
                var none = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (one != null) Engine.Call(one, mb, new[] { value });
                else if (none != null) Engine.Call(none, mb, null);
                else { Debug.LogError($"Failed to call function {methodName} of class {mb.GetType().Name}: wrong parameters"); continue; }
                found = true;
            }
            if (!found && requireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!");
            return found;
        }
    }
}
