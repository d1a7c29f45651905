// Stand-in for the Unity engine: the transform hierarchy (translation and scale only).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        /// <summary>
        /// Position here adds only the parent's position and lossy scale, because the stub has no
        /// rotation. Unity's world position also applies each ancestor's rotation.
        /// </summary>
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Vector3 InverseTransformPoint(Vector3 p) => Div(p - position, lossyScale);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            bool was = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Attach(p);
            if (worldPositionStays)
            {
                position = pos;
                localScale = _parent == null ? scale : Div(scale, _parent.lossyScale);
            }
            Host.ActiveChanged(go, was);
        }
        internal void Attach(Transform p)
        {
            if (_parent != null) _parent.children.Remove(this); else Host.roots.Remove(go);
            _parent = p;
            if (p != null) p.children.Add(this); else if (!go.asset && !go.destroyed) Host.roots.Add(go);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin { get; set; }
    }
}
