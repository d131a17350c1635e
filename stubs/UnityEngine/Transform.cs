// Stand-in for the Unity engine: Transform (hierarchy, local and world pose) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        internal Transform() { }

        internal virtual Vector3 GetLocalPosition() => _localPosition;
        internal virtual void SetLocalPosition(Vector3 value) => _localPosition = value;

        public Vector3 localPosition
        {
            get => GetLocalPosition();
            set => SetLocalPosition(value);
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value.normalized;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 position
        {
            get => _parent == null ? GetLocalPosition() : _parent.TransformPoint(GetLocalPosition());
            set => SetLocalPosition(_parent == null ? value : _parent.InverseTransformPoint(value));
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                p = t._localRotation * Vector3.Scale(t._localScale, p) + t.GetLocalPosition();
            }
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null)
            {
                p = _parent.InverseTransformPoint(p);
            }
            p = Quaternion.Inverse(_localRotation) * (p - GetLocalPosition());
            return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
        }

        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        /// <summary>
        /// Unlike Unity, this stub neither refuses a parent that is this transform or one of its
        /// descendants nor sends OnTransformParentChanged. Besides moving the transform between
        /// child lists and, when asked, keeping its world pose, it only reports a change of
        /// activeInHierarchy to Engine.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent)
            {
                return;
            }
            bool wasActive = _gameObject.activeInHierarchy;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                position = wp;
            }
            if (wasActive != _gameObject.activeInHierarchy)
            {
                Engine.ActiveChanged(_gameObject, !wasActive);
            }
        }

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here, where Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => _children[index];

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t._children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        // Swaps a plain Transform for a RectTransform in place (the object became a UI object).
        internal static RectTransform MakeRect(GameObject go)
        {
            Transform old = go._transform;
            var rt = new RectTransform
            {
                _gameObject = go,
                _parent = old._parent,
                _children = old._children,
                _localRotation = old._localRotation,
                _localScale = old._localScale
            };
            rt.SetLocalPosition(old._localPosition);
            foreach (var c in rt._children)
            {
                c._parent = rt;
            }
            if (old._parent != null)
            {
                old._parent._children[old._parent._children.IndexOf(old)] = rt;
            }
            go._components[go._components.IndexOf(old)] = rt;
            go._transform = rt;
            old._isDestroyed = true;
            return rt;
        }
    }

    public sealed class RectTransform : Transform
    {
        private static readonly Vector2 Half = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMin = Half;
        private Vector2 _anchorMax = Half;
        private Vector2 _pivot = Half;
        private Vector2 _sizeDelta = new Vector2(100, 100);
        private Vector2 _anchoredPosition;
        internal bool _isScreen;          // root of a screen-space canvas: the screen itself

        public Vector2 anchoredPosition { get => _anchoredPosition; set => _anchoredPosition = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }

        private Rect ParentRect => _parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        // The point in the parent's space that anchoredPosition is measured from.
        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 a = _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot);
                return pr.position + Vector2.Scale(pr.size, a);
            }
        }

        public Rect rect
        {
            get
            {
                if (_isScreen)
                {
                    return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
                }
                Vector2 size = Vector2.Scale(ParentRect.size, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-Vector2.Scale(_pivot, size), size);
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            if (_isScreen)
            {
                return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            }
            Vector2 p = AnchorReference + _anchoredPosition;
            return new Vector3(p.x, p.y, _localPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            _anchoredPosition = (Vector2)value - AnchorReference;
            _localPosition.z = value.z;
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        // The rectangle's bounding box in world space (screen pixels under a screen canvas).
        internal Rect WorldRect()
        {
            var c = new Vector3[4];
            GetWorldCorners(c);
            Vector3 lo = Vector3.Min(Vector3.Min(c[0], c[1]), Vector3.Min(c[2], c[3]));
            Vector3 hi = Vector3.Max(Vector3.Max(c[0], c[1]), Vector3.Max(c[2], c[3]));
            return Rect.MinMaxRect(lo.x, lo.y, hi.x, hi.y);
        }
    }
}
