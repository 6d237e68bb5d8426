// Stand-in for the Unity engine's Transform and RectTransform (UnityEngine): the hierarchy,
// local and world positions, rotations, scales and the rect values the game reads.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index) { return _children[index]; }
        public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        /// <summary>
        /// With worldPositionStays, only the world position and rotation are restored here. Unity
        /// also adjusts the local scale so that the world scale stays the same where it can.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var pos = position;
            var rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null)
                _parent._children.Remove(this);
            _parent = newParent;
            if (newParent != null)
                newParent._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (wasActive && !gameObject.activeInHierarchy)
                EngineLoop.SendDeactivate(gameObject);
            else if (!wasActive && gameObject.activeInHierarchy)
                EngineLoop.SendActivate(gameObject);
        }
        public void SetAsLastSibling() { if (_parent != null) { _parent._children.Remove(this); _parent._children.Add(this); } }

        /// <summary>A path of child names separated by '/'.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t._children.FirstOrDefault(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return _parent == null ? local : _parent.localToWorldMatrix * local;
            }
        }
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = _parent == null ? p : _parent.InverseTransformPoint(p);
            local = Quaternion.Inverse(localRotation) * (local - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, localScale.z == 0 ? 0 : local.z / localScale.z);
        }
        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
    }

    /// <summary>
    /// The anchored position is the local x and y; the rect is the size plus the anchors' share of
    /// the parent's rect, around the pivot.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        /// <summary>
        /// Here this mapping holds in every layout. Unity measures anchoredPosition from the
        /// anchors' reference point, so in Unity it equals the local x and y only when that point
        /// falls on the parent's pivot, as with centred anchors under a centred parent.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                var parentRt = parent as RectTransform;
                var parentSize = parentRt != null ? parentRt.rect.size : Vector2.zero;
                var size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, parentSize);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { SetOffsets(value, offsetMax); }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { SetOffsets(offsetMin, value); }
        }
        void SetOffsets(Vector2 min, Vector2 max)
        {
            sizeDelta = max - min;
            anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin);
            corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax);
            corners[3] = new Vector3(r.xMax, r.yMin);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++)
                corners[i] = TransformPoint(corners[i]);
        }
    }
}
