// Stand-in for the Unity engine: transforms and UI rectangles.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public bool hasChanged { get; set; } = true;
        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 localPosition { get => _localPosition; set { _localPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => _localRotation; set { _localRotation = value; hasChanged = true; } }
        public Vector3 localScale { get => _localScale; set { _localScale = value; hasChanged = true; } }

        public Vector3 position => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
        public Quaternion rotation => _parent == null ? _localRotation : _parent.rotation * _localRotation;
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = _localRotation * Vector3.Scale(_localScale, point) + _localPosition;
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// worldPositionStays is ignored: the local values stay as they are, so with true the world
        /// position moves to follow the new parent, where Unity adjusts the local values to keep
        /// it.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (_parent == newParent) return;
            _parent?.children.Remove(this);
            _parent = newParent;
            _parent?.children.Add(this);
            hasChanged = true;
            if (newParent != null && !Engine.loading && gameObject.activeInHierarchy) Engine.WakeTree(gameObject);
        }

        public bool IsChildOf(Transform other) => this == other || (_parent != null && _parent.IsChildOf(other));

        /// <summary>Takes the other transform's position, rotation and scale (and rect, for a RectTransform).</summary>
        internal virtual void CopyValuesFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
            hasChanged = true;
        }

        /// <summary>Takes the other transform's place: its values, object, parent and children.</summary>
        internal void Replace(Transform other)
        {
            CopyValuesFrom(other);
            gameObject = other.gameObject;
            if (other._parent != null)
            {
                int index = other._parent.children.IndexOf(other);
                other._parent.children[index] = this;
                _parent = other._parent;
            }
            foreach (Transform child in other.children) { children.Add(child); child._parent = this; }
        }
    }

    /// <summary>A UI rectangle: its rect follows the parent's rect (the screen at the root), anchors and size.</summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _anchoredPosition, _sizeDelta = new Vector2(100, 100), _pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get => _anchorMin; set { _anchorMin = value; hasChanged = true; } }
        public Vector2 anchorMax { get => _anchorMax; set { _anchorMax = value; hasChanged = true; } }
        public Vector2 anchoredPosition { get => _anchoredPosition; set { _anchoredPosition = value; hasChanged = true; } }
        public Vector2 sizeDelta { get => _sizeDelta; set { _sizeDelta = value; hasChanged = true; } }
        public Vector2 pivot { get => _pivot; set { _pivot = value; hasChanged = true; } }

        private Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0, 0, Screen.width, Screen.height);

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect.size, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Where the pivot lies in the parent's rect space.</summary>
        internal Vector2 PivotInParent
        {
            get
            {
                Rect p = ParentRect;
                Vector2 min = p.min + Vector2.Scale(p.size, _anchorMin) + _anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
                return min + Vector2.Scale(rect.size, _pivot);
            }
        }

        /// <summary>Where the pivot lies on the screen (the player clicks there).</summary>
        public Vector2 ScreenPivot => parent is RectTransform p ? p.ScreenPivot + PivotInParent : PivotInParent;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = _sizeDelta;
            delta[i] = size - ParentRect.size[i] * (_anchorMax[i] - _anchorMin[i]);
            sizeDelta = delta;
        }

        internal override void CopyValuesFrom(Transform other)
        {
            base.CopyValuesFrom(other);
            if (other is RectTransform r)
            {
                _anchorMin = r._anchorMin; _anchorMax = r._anchorMax; _anchoredPosition = r._anchoredPosition; _sizeDelta = r._sizeDelta; _pivot = r._pivot;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always reported as 1920 by 1080, where Unity gives the size of the actual
        /// window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour { }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The camera is ignored and so are the rectangle's rotation and scale: the result is the
        /// plain offset from the pivot's screen point, and it is always true.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - rect.ScreenPivot;
            return true;
        }
    }
}
