// Stand-in for the Unity engine: Transform (local pose under its parent, children in order) and
// RectTransform (a UI rect laid out inside its parent's; the canvas at the root spans the display).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Vector3 localPositionValue;
        private Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        [NonSerialized] private Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> Children = new List<Transform>();

        public Transform parent => parentTransform;

        public virtual Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value, Vector3.up);
        }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public int childCount => Children.Count;

        private Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Transform GetChild(int index) => Children[index];

        public int GetSiblingIndex() => parent == null ? 0 : parent.Children.IndexOf(this);

        /// <summary>
        /// Keeps the world pose, unless told not to: then the local pose stays.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (!worldPositionStays)
            {
                Attach(newParent);
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            Attach(newParent);
            position = worldPosition;
            rotation = worldRotation;
            localScale = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Vector3 worldAxis = relativeTo == Space.World ? axis : rotation * axis;
            rotation = Quaternion.AngleAxis(angle, worldAxis) * rotation;
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parent == null ? point : parent.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
        }

        public IEnumerator GetEnumerator()
        {
            // By index, as the engine does, so children added or removed meanwhile do not throw.
            for (int i = 0; i < childCount; i++)
            {
                yield return GetChild(i);
            }
        }

        /// <summary>
        /// Puts this transform last under newParent, keeping its local pose.
        /// </summary>
        internal void Attach(Transform newParent)
        {
            parent?.Children.Remove(this);
            parentTransform = newParent;
            newParent?.Children.Add(this);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    /// <summary>
    /// A UI rect: anchors in its parent's rect, a pivot and the offsets of its edges. The root rect is
    /// the canvas, the display's size in units, spread over the whole game screen.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        private Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100, 100);
        private float localZ;

        public Vector2 offsetMax
        {
            get => anchoredPosition + Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Scale(offset, pivot);
            }
        }

        /// <summary>
        /// The pivot's place relative to the parent's pivot.
        /// </summary>
        public override Vector3 localPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector3(reference.x + anchoredPosition.x, reference.y + anchoredPosition.y, localZ);
            }
            set
            {
                anchoredPosition = (Vector2)value - AnchorReference();
                localZ = value.z;
            }
        }

        /// <summary>
        /// In its own space, relative to the pivot.
        /// </summary>
        internal Rect rect
        {
            get
            {
                Vector2 size = parent is RectTransform p ? Scale(Size(p.rect), anchorMax - anchorMin) + sizeDelta : CanvasSize;
                return new Rect(-size.x * pivot.x, -size.y * pivot.y, size.x, size.y);
            }
        }

        /// <summary>
        /// The rect in canvas units from the canvas's bottom left.
        /// </summary>
        internal Rect CanvasRect
        {
            get
            {
                Rect own = rect;
                if (!(parent is RectTransform p))
                {
                    return new Rect(0, 0, own.width, own.height);
                }
                Rect outer = p.CanvasRect;
                Rect outerLocal = p.rect;
                Vector2 pivotPoint = new Vector2(outer.x - outerLocal.x, outer.y - outerLocal.y) + (Vector2)localPosition;
                return new Rect(pivotPoint.x + own.x, pivotPoint.y + own.y, own.width, own.height);
            }
        }

        internal static Vector2 CanvasSize => new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);

        private Vector2 AnchorReference()
        {
            if (!(parent is RectTransform p))
            {
                return Vector2.zero;
            }
            Rect r = p.rect;
            Vector2 low = new Vector2(r.x, r.y) + Scale(Size(r), anchorMin);
            Vector2 high = new Vector2(r.x, r.y) + Scale(Size(r), anchorMax);
            return low + Scale(high - low, pivot);
        }

        private static Vector2 Size(Rect r) => new Vector2(r.width, r.height);

        private static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Whether a pixel of the game screen lies in the rect; the canvas spans the whole screen.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return rect.CanvasRect.Contains(screenPoint * (RectTransform.CanvasSize.x / Screen.width));
        }
    }
}
