// Stand-in for Unity's UI layout core: RectTransform's rectangle maths (anchors, pivot, sizeDelta,
// anchoredPosition, offsets, world corners), Canvas, CanvasGroup and ICanvasRaycastFilter. A root
// Canvas in overlay mode covers the screen: its rect is the screen divided by its CanvasScaler's
// scale, and it sits at the screen centre scaled by that factor, so UI world positions are pixels.
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public partial class RectTransform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { KeepingPosition(() => m_AnchorMin = value); }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { KeepingPosition(() => m_AnchorMax = value); }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { KeepingPosition(() => m_Pivot = value); }
        }

        private void KeepingPosition(System.Action change)
        {
            var p = anchoredPosition;
            change();
            anchoredPosition = p;
        }

        private Rect ParentRect
        {
            get
            {
                if (parent is RectTransform p) return p.rect;
                return new Rect();
            }
        }

        /// <summary>The point in the parent that anchoredPosition is measured from.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                return new Vector2(pr.x + pr.width * Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                    pr.y + pr.height * Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set
            {
                var r = AnchorReference;
                localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z);
            }
        }

        /// <summary>The rectangle in local space around the pivot.</summary>
        public Rect rect
        {
            get
            {
                var canvas = Canvas.RootOverlay(this);
                var pr = ParentRect;
                var size = canvas != null
                    ? new Vector2(Screen.width, Screen.height) / canvas.scaleFactor
                    : new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x), pr.height * (m_AnchorMax.y - m_AnchorMin.y)) + sizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - sizeDelta * m_Pivot; }
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += d * (Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + sizeDelta * (Vector2.one - m_Pivot); }
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += d * m_Pivot;
            }
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Canvas.PlaceRoot(this);
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        internal bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        /// <summary>The scale the canvas's CanvasScaler gives it (1 without one).</summary>
        internal float scaleFactor
        {
            get
            {
                var scaler = GetComponent<CanvasScaler>();
                return scaler != null && scaler.enabled ? scaler.ScaleFor(Screen.width, Screen.height) : 1f;
            }
        }

        /// <summary>The canvas on this transform if it is a root overlay canvas.</summary>
        internal static Canvas RootOverlay(Transform t)
        {
            var c = t.GetComponent<Canvas>();
            return c != null && c.isRootCanvas && c.renderMode == RenderMode.ScreenSpaceOverlay ? c : null;
        }

        /// <summary>Puts the root overlay canvas above t over the screen, as Unity does each frame.</summary>
        internal static void PlaceRoot(Transform t)
        {
            Canvas c = null;
            for (var p = t; p != null; p = p.parent) c = p.GetComponent<Canvas>() ?? c;
            if (c == null || c.renderMode != RenderMode.ScreenSpaceOverlay) return;
            var s = c.scaleFactor;
            c.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            c.transform.localScale = new Vector3(s, s, 1f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
