// Stand-in for UnityEngine's Transform and RectTransform (Unity can't be had here): the hierarchy (parent,
// children, Find by child path) and local/world position, rotation and scale; RectTransform keeps sizeDelta.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;

        public Vector3 localPosition { get => localPositionField; set => localPositionField = value; }
        public Quaternion localRotation { get => localRotationField; set => localRotationField = value.Normalized(); }
        public Vector3 localScale { get => localScaleField; set => localScaleField = value; }
        /// <summary>
        /// Multiplies scales axis by axis and ignores rotation, so under a rotated parent with
        /// non-uniform scale this and TransformPoint differ from Unity, which works from the full
        /// world matrix.
        /// </summary>
        internal Vector3 lossyScale => parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField);

        public Vector3 position
        {
            get => parentField == null ? localPositionField : parentField.TransformPoint(localPositionField);
            set => localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
            set => localRotationField = (parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value).Normalized();
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        internal Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        public void Rotate(Vector3 eulers) => localRotation = localRotationField * Quaternion.Euler(eulers);
        public void LookAt(Vector3 worldPosition)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir);
        }

        public Transform parent { get => parentField; set => SetParent(value, true); }
        internal Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Enumerates a snapshot of the children, so reparenting children inside a foreach still
        /// visits each of them; Unity walks the live child list by index, where that skips some.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentField) return;
            for (var p = parent; p != null; p = p.parentField) if (p == this) { Debug.LogError("Cannot parent a transform to its own child"); return; }
            var go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            var oldScene = root.gameObject.scene;
            parentField?.children.Remove(this);
            parentField = parent;
            if (parent != null)
            {
                parent.children.Add(this);
                if (parent.gameObject.isAsset) Engine.MakeAsset(go);
            }
            else go.scene = oldScene;
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                localScaleField = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
            }
            Engine.HierarchyActiveChanged(go, wasActive);
        }

        /// <summary>A child by name or by "A/B" path below this transform (inactive children included, as Unity does).</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.children) if (!c.gameObject.destroyed && c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>Used when a RectTransform replaces this transform on its GameObject.</summary>
        internal void TakeOver(Transform old)
        {
            localPositionField = old.localPositionField; localRotationField = old.localRotationField; localScaleField = old.localScaleField;
            parentField = old.parentField;
            if (parentField != null) parentField.children[parentField.children.IndexOf(old)] = this;
            foreach (var c in old.children) { c.parentField = this; children.Add(c); }
            old.children.Clear();
            old.destroyed = true;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        internal void CopyRect(RectTransform other) => sizeDelta = other.sizeDelta;
    }
}
