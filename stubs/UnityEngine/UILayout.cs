// Part of the stand-in for the Unity engine (UGUI): ScrollRect, GridLayoutGroup, ContentSizeFitter, LayoutElement, LayoutUtility, AspectRatioFitter.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    // Dragging moves content within the view (clamped, no elastic or inertia).
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public Vector2 velocity;
        bool dragging;
        Vector2 startCursor, startPos;

        RectTransform View => viewport != null ? viewport : (RectTransform)transform;

        // Content bounds in the view's space (grown to the view's size around the content's pivot when smaller).
        void Bounds(out Vector2 min, out Vector2 max, out Rect view)
        {
            view = View.rect;
            var r = content.rect;
            min = View.InverseTransformPoint(content.TransformPoint(r.min));
            max = View.InverseTransformPoint(content.TransformPoint(r.max));
            for (int a = 0; a < 2; a++)
            {
                float excess = view.size[a] - (max[a] - min[a]);
                if (excess > 0) { min[a] -= excess * content.pivot[a]; max[a] += excess * (1 - content.pivot[a]); }
            }
        }

        Vector2 Offset(Vector2 delta)
        {
            Bounds(out var min, out var max, out var view);
            var off = Vector2.zero;
            if (horizontal)
            {
                if (min.x + delta.x > view.xMin) off.x = view.xMin - min.x - delta.x;
                else if (max.x + delta.x < view.xMax) off.x = view.xMax - max.x - delta.x;
            }
            if (vertical)
            {
                if (max.y + delta.y < view.yMax) off.y = view.yMax - max.y - delta.y;
                else if (min.y + delta.y > view.yMin) off.y = view.yMin - min.y - delta.y;
            }
            return off;
        }

        void SetPos(Vector2 p)
        {
            p += Offset(p - content.anchoredPosition);
            if (!horizontal) p.x = content.anchoredPosition.x;
            if (!vertical) p.y = content.anchoredPosition.y;
            content.anchoredPosition = p;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(View, eventData.position, eventData.pressEventCamera, out startCursor);
            startPos = content.anchoredPosition;
            dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !IsActive()) return;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(View, eventData.position, eventData.pressEventCamera, out var cursor))
                SetPos(startPos + cursor - startCursor);
        }

        public virtual void OnEndDrag(PointerEventData eventData) => dragging = false;

        // 0 is the bottom, 1 the top.
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }

        float GetNormalized(int a)
        {
            Bounds(out var min, out var max, out var view);
            float hidden = max[a] - min[a] - view.size[a];
            if (hidden <= 0) return view.min[a] > min[a] ? 1 : 0;
            return (view.min[a] - min[a]) / hidden;
        }

        void SetNormalized(float value, int a)
        {
            Bounds(out var min, out var max, out var view);
            float hidden = max[a] - min[a] - view.size[a];
            var p = content.localPosition;
            float to = p[a] + view.min[a] - value * hidden - min[a];
            if (Mathf.Abs(p[a] - to) <= 0.01f) return;
            p[a] = to;
            content.localPosition = p;
            velocity[a] = 0;
        }
    }

    // Lays out its active children in cells, left to right then top to bottom, at the end of each frame.
    public class GridLayoutGroup : UIBehaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public RectOffset padding = new RectOffset();
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;

        RectTransform[] Children()
        {
            var list = new System.Collections.Generic.List<RectTransform>();
            foreach (Transform t in transform) if (t.gameObject.activeSelf && !Engine.pendingDestroy.Contains(t.gameObject)) list.Add((RectTransform)t);
            return list.ToArray();
        }

        int Columns(int n, float width)
        {
            if (constraint == Constraint.FixedColumnCount) return Math.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount) return Math.Max(1, Mathf.CeilToInt(n / (float)constraintCount));
            return Math.Max(1, Mathf.FloorToInt((width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
        }

        internal float Preferred(int axis)
        {
            int n = Children().Length;
            if (axis == 0)
            {
                int cols = constraint == Constraint.Flexible ? Mathf.CeilToInt(Mathf.Sqrt(n)) : Columns(n, 0);
                return padding.horizontal + (cellSize.x + spacing.x) * cols - spacing.x;
            }
            int c = Columns(n, ((RectTransform)transform).rect.width);
            int rows = constraint == Constraint.FixedRowCount ? constraintCount : Mathf.CeilToInt(n / (float)c);
            return padding.vertical + (cellSize.y + spacing.y) * rows - spacing.y;
        }

        void LateUpdate()
        {
            GetComponent<ContentSizeFitter>()?.Fit();
            var kids = Children();
            int cols = Columns(kids.Length, ((RectTransform)transform).rect.width);
            for (int i = 0; i < kids.Length; i++)
            {
                var k = kids[i];
                // Cells always start at the upper left and fill rows first, with no child
                // alignment; Unity's grid lets startCorner, startAxis and childAlignment change
                // this.
                k.anchorMin = k.anchorMax = new Vector2(0, 1);
                k.sizeDelta = cellSize;
                k.anchoredPosition = new Vector2(padding.left + (i % cols) * (cellSize.x + spacing.x) + cellSize.x * k.pivot.x,
                    -(padding.top + (i / cols) * (cellSize.y + spacing.y) + cellSize.y * (1 - k.pivot.y)));
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode verticalFit;

        void LateUpdate() => Fit();
        internal void Fit()
        {
            var rt = (RectTransform)transform;
            // Only PreferredSize has an effect here: MinSize leaves the height unchanged, while
            // Unity sets it to the minimum height.
            if (verticalFit == FitMode.PreferredSize) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, LayoutUtility.GetPreferredHeight(rt));
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth = -1, preferredHeight = -1;
    }

    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect) => GetPreferredSize(rect, 0);
        public static float GetPreferredHeight(RectTransform rect) => GetPreferredSize(rect, 1);

        // An enabled LayoutElement's value when set (>= 0), else the largest of the Texts' and grids' own.
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            var le = rect.GetComponent<LayoutElement>();
            float v = le == null || !le.enabled ? -1 : axis == 0 ? le.preferredWidth : le.preferredHeight;
            if (v >= 0) return v;
            v = 0;
            // Only Text and GridLayoutGroup count as sources here; Unity also asks Image, the
            // other layout groups and any ILayoutElement.
            foreach (var t in rect.GetComponents<Text>()) if (t.enabled) v = Math.Max(v, axis == 0 ? t.preferredWidth : t.preferredHeight);
            foreach (var g in rect.GetComponents<GridLayoutGroup>()) if (g.enabled) v = Math.Max(v, g.Preferred(axis));
            return v;
        }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        /// <summary>
        /// The fitter does nothing in this stub; Unity resizes the rect to keep this ratio
        /// according to its aspect mode.
        /// </summary>
        public float aspectRatio = 1;
    }
}
