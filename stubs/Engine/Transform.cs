// Stand-in for the engine's Transform and RectTransform: the hierarchy, and placement as plain values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentInternal;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get { return parentInternal; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentInternal != null) t = t.parentInternal;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        internal Transform[] childrenSnapshot() { return children.ToArray(); }

        /// <summary>
        /// Enumerates a copy of the child list taken when the loop starts, so reparenting children
        /// inside a foreach still visits each one once; Unity reads the live list by index, and
        /// there such changes skip children.
        /// </summary>
        public IEnumerator GetEnumerator() { return childrenSnapshot().GetEnumerator(); }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentInternal)) return;
            for (var p = parent; p != null; p = p.parentInternal)
                if (ReferenceEquals(p, this)) throw new UnityException("Cannot make a transform a child of itself");
            var go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPos = position, worldScale = lossyScale;
            Quaternion worldRot = rotation;
            if (parentInternal != null) parentInternal.children.Remove(this);
            parentInternal = parent;
            if (parent != null)
            {
                parent.children.Add(this);
                if (parent.gameObject.m_IsAsset) MarkAsset(true);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                var ps = parent != null ? parent.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            bool isActive = go.activeInHierarchy;
            if (wasActive != isActive) Lifecycle.HierarchyActiveChanged(go, isActive);
        }

        private static float Div(float a, float b) { return Math.Abs(b) < 1e-8f ? a : a / b; }

        internal void MarkAsset(bool asset)
        {
            foreach (var go in gameObject.Hierarchy()) go.m_IsAsset = asset;
        }

        public void DetachChildren()
        {
            foreach (var child in childrenSnapshot()) child.SetParent(null, true);
        }

        // Gives this transform's place in the hierarchy and its values to its replacement (a RectTransform).
        internal void MoveTo(Transform other)
        {
            other.m_LocalPosition = m_LocalPosition;
            other.m_LocalRotation = m_LocalRotation;
            other.m_LocalScale = m_LocalScale;
            other.parentInternal = parentInternal;
            if (parentInternal != null) parentInternal.children[parentInternal.children.IndexOf(this)] = other;
            foreach (var child in children)
            {
                child.parentInternal = other;
                other.children.Add(child);
            }
            children.Clear();
            parentInternal = null;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return parentInternal == null ? m_LocalPosition : parentInternal.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentInternal == null ? m_LocalRotation : parentInternal.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
        }

        // The world scale, without the skew that rotated parents would add.
        public Vector3 lossyScale
        {
            get { return parentInternal == null ? m_LocalScale : Vector3.Scale(parentInternal.lossyScale, m_LocalScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 position)
        {
            var p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
            return parentInternal == null ? p : parentInternal.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = parentInternal == null ? position : parentInternal.InverseTransformPoint(position);
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        public void Rotate(Vector3 eulers) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }

        // Copies the placement values (used by Instantiate).
        internal void CopyValuesFrom(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
        }
    }

    // The layout of a UI element. anchoredPosition is taken as the local position (anchors meeting at the parent's pivot);
    // rect gives the size from sizeDelta and the parent's rect between the anchors.
    public class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        // A new size is told to the enabled UI scripts of the object, as the engine tells them.
        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set
            {
                m_SizeDelta = value;
                foreach (var b in gameObject.GetComponents<EventSystems.UIBehaviour>())
                    if (b.isActiveAndEnabled) b.DimensionsChanged();
            }
        }

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2Scale(sizeDelta, pivot); }
            set
            {
                var offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2Scale(offset, pivot);
            }
        }

        public Rect rect
        {
            get
            {
                var size = sizeDelta;
                var parentRect = parentInternal as RectTransform;
                if (parentRect != null)
                {
                    var p = parentRect.rect;
                    size += Vector2Scale(new Vector2(p.width, p.height), anchorMax - anchorMin);
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        private static Vector2 Vector2Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
    }
}
