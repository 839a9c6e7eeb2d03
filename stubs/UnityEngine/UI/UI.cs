// Stand-in for Unity's UI module (UnityEngine.UI): Graphic/MaskableGraphic, Image, Selectable,
// Button, Toggle, Slider, CanvasScaler and the layout groups (which stack their children). They are MonoBehaviours (through
// UIBehaviour) holding what the code sets; Button.onClick, Toggle.onValueChanged and
// Slider.onValueChanged call their listeners (setting isOn/value fires them, as in Unity), which is
// how the host and the tests click. A Graphic is hit by a pointer when it is shown, a raycast target,
// inside its rectangle and let through by the ICanvasRaycastFilters and CanvasGroups above it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;
        private Material m_Material;

        private static Material DefaultMaterial => s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default")));

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
        internal Canvas canvas => GetComponentInParent<Canvas>();

        public Material material
        {
            get { return m_Material != null ? m_Material : DefaultMaterial; }
            set { m_Material = value; }
        }

        /// <summary>Shown: active and enabled, and no disabled Canvas above it.</summary>
        internal bool IsShown()
        {
            if (!isActiveAndEnabled) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c != null && !c.enabled) return false;
            }
            return canvas != null;
        }

        /// <summary>Whether a pointer at screen point sp hits this graphic.</summary>
        internal bool Hit(Vector2 sp)
        {
            if (!raycastTarget || !IsShown()) return false;
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            var cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : Camera.main;
            if (cam != null) for (var i = 0; i < 4; i++) corners[i] = cam.WorldToScreenPoint(corners[i]);
            float minX = Mathf.Min(corners[0].x, corners[2].x), maxX = Mathf.Max(corners[0].x, corners[2].x);
            float minY = Mathf.Min(corners[0].y, corners[2].y), maxY = Mathf.Max(corners[0].y, corners[2].y);
            if (sp.x < minX || sp.x > maxX || sp.y < minY || sp.y > maxY) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var c in t.GetComponents<Component>())
                {
                    if (c is Behaviour b && !b.enabled) continue;
                    if (c is CanvasGroup g && !g.blocksRaycasts) return false;
                    if (c is ICanvasRaycastFilter f && !f.IsRaycastLocationValid(sp, cam)) return false;
                }
            }
            return true;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>The sprite's size in canvas units (pixels at 100 pixels per unit).</summary>
        private Vector2 NativeSize => sprite != null ? sprite.rect.size * (100f / sprite.pixelsPerUnit) : Vector2.zero;

        public float preferredWidth => NativeSize.x;
        public float preferredHeight => NativeSize.y;

        public void SetNativeSize()
        {
            if (sprite == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = NativeSize;
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        internal bool Clickable => IsActive() && interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Clickable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (Clickable) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_Value;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>Scales its canvas to fit the screen against referenceResolution (Unity's "Scale With Screen Size").</summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float matchWidthOrHeight { get; set; }

        internal float ScaleFor(float screenWidth, float screenHeight)
        {
            var logWidth = Math.Log(screenWidth / referenceResolution.x, 2);
            var logHeight = Math.Log(screenHeight / referenceResolution.y, 2);
            return (float)Math.Pow(2, logWidth + (logHeight - logWidth) * matchWidthOrHeight);
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    /// <summary>
    /// Lays its active children out from its upper left corner in a row (left to right) or a column (top down), each at its
    /// own height or width, as Unity rebuilds the layouts of shown canvases at the end of each frame (EngineLoop calls Layout).
    /// </summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        internal abstract bool Vertical { get; }

        internal void Layout()
        {
            if (!(transform is RectTransform own)) return;
            var area = own.rect;
            var at = 0f;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf || !(child is RectTransform rect)) continue;
                var size = rect.rect.size;
                var x = area.xMin + size.x * rect.pivot.x;
                var y = area.yMax - size.y * (1f - rect.pivot.y);
                rect.localPosition = Vertical ? new Vector3(x, y - at, rect.localPosition.z) : new Vector3(x + at, y, rect.localPosition.z);
                at += Vertical ? size.y : size.x;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool Vertical => false;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool Vertical => true;
    }
}
