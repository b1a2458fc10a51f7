// Stand-in for the Unity engine: UnityEngine.UI. Graphics, canvases and scroll views hold their
// values; text measures itself with a plain metric so layout queries have real sizes.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        [NonSerialized] float alpha = 1f;

        public void SetAlpha(float value) { alpha = value; }
    }

    public class Canvas : Behaviour
    {
        public float referencePixelsPerUnit = 100f;

        // A screen-space canvas covers the whole screen.
        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }

        // Layout is worked out on demand, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases()
        {
        }
    }
}

namespace UnityEngine.UI
{
    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1
    }

    public interface ILayoutElement
    {
        float preferredWidth { get; }
        float preferredHeight { get; }
    }

    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;

        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        // With none set, every graphic shares one default material, as in Unity.
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (defaultMaterial == null) defaultMaterial = new Material((Shader)null) { name = "Default UI Material" };
                return defaultMaterial;
            }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                return rt != null ? rt : GetComponent<RectTransform>();
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer cr = GetComponent<CanvasRenderer>();
                if (cr == null) cr = gameObject.AddComponent<CanvasRenderer>();
                return cr;
            }
        }

        // Tweens are not run: the alpha is reached at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public float lineSpacing = 1f;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        // A plain metric: a glyph advances half the font size, a line is the font size times the spacing.
        public virtual float preferredWidth
        {
            get
            {
                // For "ab\nabcd" at size 14, this gives 4 × 14 × 0.5 = 28 wide and 2 × 14 × 1 = 28
                // high. The font and style play no part, whereas Unity measures the font's glyphs.
                int longest = 0;
                foreach (string line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }

        public virtual float preferredHeight
        {
            get { return m_Text.Split('\n').Length * fontSize * lineSpacing; }
        }
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public Sprite sprite;

        /// <summary>
        /// The sprite's rect size is used as it is. Unity's Image divides it by its pixels per unit
        /// (sprite over canvas reference), so they agree only when those match.
        /// </summary>
        public virtual float preferredWidth { get { return sprite != null ? sprite.rect.width : 0f; } }
        public virtual float preferredHeight { get { return sprite != null ? sprite.rect.height : 0f; } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }

    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition;
    }

    public static class LayoutUtility
    {
        // The largest preferred size among the layout elements on the object (axis 0 width, 1 height).
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        }

        public static float GetPreferredWidth(RectTransform rect)
        {
            float size = 0f;
            // Every enabled layout element counts equally here. Unity first keeps only the
            // elements with the highest layoutPriority.
            foreach (Component c in rect.GetComponents<Component>())
            {
                ILayoutElement e = c as ILayoutElement;
                if (e != null && (!(c is Behaviour) || ((Behaviour)c).enabled)) size = Mathf.Max(size, e.preferredWidth);
            }
            return size;
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            float size = 0f;
            foreach (Component c in rect.GetComponents<Component>())
            {
                ILayoutElement e = c as ILayoutElement;
                if (e != null && (!(c is Behaviour) || ((Behaviour)c).enabled)) size = Mathf.Max(size, e.preferredHeight);
            }
            return size;
        }
    }
}
