// Stand-in for the Unity engine: Transform and RectTransform (pose and hierarchy, no scale).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>Setting the parent keeps the world pose, as in Unity.</summary>
        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var pos = position;
            var rot = rotation;
            bool was = go.activeInHierarchy;
            SetParentRaw(p);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (!was && go.activeInHierarchy) Lifecycle.Activate(go);
        }
        internal void SetParentRaw(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        /// <summary>
        /// Uses rotation and position only, with no scale, unlike Unity's TransformPoint, which
        /// also applies the lossy scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * p;
        public Vector3 InverseTransformPoint(Vector3 p) => Quaternion.Inverse(rotation) * (p - position);

        /// <summary>AddComponent&lt;RectTransform&gt; replaces the Transform, keeping pose and hierarchy.</summary>
        internal RectTransform ReplaceWithRect()
        {
            var rect = new RectTransform { localPosition = localPosition, localRotation = localRotation };
            var p = parentTransform;
            int index = p?.children.IndexOf(this) ?? -1;
            SetParentRaw(null);
            go.components.Remove(this);
            go.AttachTransform(rect);
            if (p != null) { rect.parentTransform = p; p.children.Insert(index, rect); }
            foreach (var child in children) { child.parentTransform = rect; rect.children.Add(child); }
            children.Clear();
            destroyed = true;
            return rect;
        }
    }

    /// <summary>
    /// Empty in this stub: it has none of Unity's anchors, pivot, sizeDelta or rect.
    /// </summary>
    public class RectTransform : Transform { }
}
