// Stand-in for UnityEngine.UI (Unity UI): graphics and controls keep their state (text, colour, sprite, fill, value, interactable, listeners); no drawing, no layout pass.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold }

    [Serializable]
    public class RectOffset
    {
        public int top;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        /// <summary>Shown instead of sprite when set.</summary>
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>Interactable itself and not blocked by a non-interactable CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // This stub checks every ancestor; Unity stops at a CanvasGroup with
            // ignoreParentGroups set.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>A click: the listeners run when the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // This stub ignores eventData, so any pointer button clicks; Unity's Button only
            // reacts to the left button.
            if (isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>0 to 1 (the slider's default range).</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, TopToBottom }

        [SerializeField] float m_Value;
        public Direction direction = Direction.LeftToRight;
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
        /// <summary>
        /// This stub ignores includeRectLayouts and only stores the direction; Unity's also flips
        /// the rect layout axes when it is true.
        /// </summary>
        public void SetDirection(Direction direction, bool includeRectLayouts) { this.direction = direction; }
    }

    /// <summary>The vertical scroll position (0 = bottom, 1 = top), kept in step with its scrollbar.</summary>
    public class ScrollRect : UIBehaviour
    {
        public Scrollbar verticalScrollbar;
        [SerializeField] float m_VerticalNormalizedPosition = 1f;

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            // This stub only stores the value and copies it to the scrollbar; Unity's moves the
            // content rect and reads the position back from the content bounds.
            set
            {
                m_VerticalNormalizedPosition = Mathf.Clamp01(value);
                if (verticalScrollbar != null)
                    verticalScrollbar.value = verticalScrollbar.direction == Scrollbar.Direction.TopToBottom ? 1f - m_VerticalNormalizedPosition : m_VerticalNormalizedPosition;
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
    }

    public class VerticalLayoutGroup : LayoutGroup { }
}
