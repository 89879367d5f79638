// Stand-in for the Unity engine's Transform and RectTransform (UnityEngine): the object tree, local and world positions without rotation, and UI rectangles.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentT;
            set
            {
                if (ReferenceEquals(parentT, value))
                {
                    return;
                }
                EngineHost.ChangeActivation(gameObject, () =>
                {
                    // Unity's parent setter keeps the world position and adjusts localPosition.
                    // This one keeps localPosition, so the world position moves with the new
                    // parent.
                    parentT?.children.Remove(this);
                    parentT = value;
                    value?.children.Add(this);
                });
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetAsFirstSibling()
        {
            if (parentT is not null && parentT.children.Remove(this))
            {
                parentT.children.Insert(0, this);
            }
        }

        internal Vector3 lossyScale => parentT is null ? localScale : Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.position + Scale(parentT.lossyScale, localPosition);
            set
            {
                if (parentT is null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 scale = parentT.lossyScale, offset = value - parentT.position;
                localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        static float Divide(float value, float scale) => scale == 0f ? 0f : value / scale;

        internal override void ResetCopy()
        {
            parentT = null;
            children = new List<Transform>();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// rect is built from sizeDelta alone here. In Unity, when the anchors are apart, the width
        /// and height also include the parent's size times the anchor span.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public Vector3 anchoredPosition3D
        {
            get => localPosition - AnchorPoint();
            set => localPosition = value + AnchorPoint();
        }

        public Vector2 anchoredPosition
        {
            get => anchoredPosition3D;
            set => anchoredPosition3D = new Vector3(value.x, value.y, anchoredPosition3D.z);
        }

        Vector3 AnchorPoint()
        {
            if (parent is not RectTransform area)
            {
                return Vector3.zero;
            }
            Rect box = area.rect;
            // The anchor reference point here is the midpoint of anchorMin and anchorMax, while
            // Unity places it between them by the pivot.
            var anchor = new Vector2((anchorMin.x + anchorMax.x) / 2f, (anchorMin.y + anchorMax.y) / 2f);
            return new Vector3(box.x + anchor.x * box.width, box.y + anchor.y * box.height, 0f);
        }
    }
}
