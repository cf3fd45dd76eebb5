// Stand-in for the engine's UI module (UnityEngine.UI, plus UnityEngine.CanvasGroup): UI components keep the state the scripts set; layout of horizontal groups.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue = 0f;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField]
        private float m_Value;

        // Clamped to the range; a change notifies onValueChanged.
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value)
                {
                    return;
                }
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// This stub only stores the value. In Unity the property is computed from the content and
        /// viewport bounds, and setting it moves the content.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
    }

    public class LayoutElement : MonoBehaviour
    {
        // -1: not set, the element's own width counts.
        public float minWidth = -1f;
    }

    public static class LayoutRebuilder
    {
        // Lays out the horizontal groups under the root, children first: a group is as wide as its
        // active children (LayoutElement.minWidth, else their own width) plus the spacing between
        // them, and its children are placed left to right from its left edge.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            for (int i = 0; i < layoutRoot.childCount; i++)
            {
                RectTransform child = layoutRoot.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeSelf)
                {
                    ForceRebuildLayoutImmediate(child);
                }
            }
            HorizontalLayoutGroup group = layoutRoot.GetComponent<HorizontalLayoutGroup>();
            if (group == null)
            {
                return;
            }
            float width = 0f;
            int count = 0;
            for (int i = 0; i < layoutRoot.childCount; i++)
            {
                RectTransform child = layoutRoot.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeSelf)
                {
                    width += Width(child) + (count > 0 ? group.spacing : 0f);
                    count++;
                }
            }
            // This stub sets the group's own width, whereas in Unity a HorizontalLayoutGroup does
            // not resize itself (a ContentSizeFitter does). Padding, child alignment, child
            // heights and GridLayoutGroup are not handled here, unlike Unity.
            layoutRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            float x = 0f;
            for (int i = 0; i < layoutRoot.childCount; i++)
            {
                RectTransform child = layoutRoot.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeSelf)
                {
                    float w = Width(child);
                    child.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, x, w);
                    x += w + group.spacing;
                }
            }
        }

        private static float Width(RectTransform child)
        {
            LayoutElement element = child.GetComponent<LayoutElement>();
            if (element != null && element.minWidth >= 0f)
            {
                return element.minWidth;
            }
            return child.rect.width;
        }
    }
}
