// Stand-in for the Unity engine: UnityEngine.UI (Graphic, Text, Image, RawImage, Selectable with colours and
// transitions, Button, Toggle, ToggleGroup, InputField, layout groups). Components keep their state and raise their
// events; nothing is drawn, the host's look prints the texts.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    #region Graphics
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>Tints the renderer, not color; nothing is drawn here.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
        }

        public virtual void SetVerticesDirty()
        {
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }
    #endregion

    #region Selectables
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f),
            disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };
    }

    /// <summary>Interactable state (its own and the parents' CanvasGroups'), pressed state from the pointer, and the
    /// colour transition to its target graphic.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Graphic m_TargetGraphic;
        [NonSerialized] private bool m_pressed;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable != value)
                {
                    m_Interactable = value;
                    Transit(false);
                }
            }
        }

        public Transition transition
        {
            get { return m_Transition; }
            set { m_Transition = value; }
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            set
            {
                m_Colors = value;
                Transit(true);
            }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The body is empty here, while in Unity it makes this object the EventSystem's current
        /// selection.
        /// </summary>
        public virtual void Select()
        {
        }

        protected override void OnEnable()
        {
            Transit(true);
        }

        private void Transit(bool instant)
        {
            if (m_awoken && isActiveAndEnabled)
            {
                // Only Normal, Pressed or Disabled is chosen here, while Unity also picks
                // Highlighted and Selected from hover and selection.
                DoStateTransition(!IsInteractable() ? SelectionState.Disabled : m_pressed ? SelectionState.Pressed : SelectionState.Normal, instant);
            }
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // SpriteSwap and Animation do nothing here, unlike Unity, which swaps the target
            // image's sprite or sets an Animator trigger.
            if (!gameObject.activeInHierarchy || m_Transition != Transition.ColorTint || m_TargetGraphic == null)
            {
                return;
            }
            Color c = state == SelectionState.Disabled ? m_Colors.disabledColor :
                state == SelectionState.Pressed ? m_Colors.pressedColor : m_Colors.normalColor;
            m_TargetGraphic.CrossFadeColor(c * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
        }

        /// <summary>
        /// The button in eventData is ignored, so any pointer button presses, while Unity's
        /// Selectable reacts only to the left button.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable())
            {
                m_pressed = true;
                Transit(false);
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            m_pressed = false;
            Transit(false);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// Any pointer button clicks here, while Unity's Button invokes onClick only for the left
        /// button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group?.Unregister(this);
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.Register(this);
                    if (m_IsOn)
                    {
                        m_Group.NotifyToggleOn(this);
                    }
                }
            }
        }

        /// <summary>As Unity: in an active group that does not allow switching off, the last toggle on stays on (its
        /// listeners still hear true).</summary>
        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null)
            {
                m_Group.Register(this);
                if (m_IsOn && m_Group.IsActive())
                {
                    m_Group.NotifyToggleOn(this);
                }
            }
        }

        protected override void OnDisable()
        {
            m_Group?.Unregister(this);
        }

        /// <summary>
        /// As with Button, any pointer button toggles here, while Unity's Toggle answers only the
        /// left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        [NonSerialized] private List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        internal void Register(Toggle t)
        {
            if (!m_Toggles.Contains(t))
            {
                m_Toggles.Add(t);
            }
        }

        internal void Unregister(Toggle t)
        {
            m_Toggles.Remove(t);
        }

        /// <summary>Turns every other toggle of the group off.</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            // The toggle is not checked for membership of this group, unlike Unity, which throws
            // an ArgumentException for a toggle outside it.
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t.isOn);
        }
    }

    /// <summary>What InputField and TMP_InputField share (not a Unity type): setting text raises onValueChanged when it
    /// changes and shows it on the text component; the host's type command then raises onEndEdit. It holds the
    /// keyboard focus only while the host types into it.</summary>
    public abstract class InputFieldBase : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [NonSerialized] internal bool m_focused;

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value)
                {
                    return;
                }
                m_Text = value;
                ShowText(value);
                m_OnValueChanged.Invoke(value);
            }
        }

        /// <summary>The component that shows the text (look prints the field, not it).</summary>
        internal abstract Graphic shownText { get; }

        protected abstract void ShowText(string value);

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public bool isFocused => m_focused;

        /// <summary>
        /// The body is empty: the field gains no keyboard focus, unlike Unity, and isFocused
        /// follows only m_focused, which the host sets while typing.
        /// </summary>
        public void ActivateInputField()
        {
        }

        /// <summary>
        /// The body is empty, so unlike Unity it releases no focus.
        /// </summary>
        public void DeactivateInputField()
        {
        }

        /// <summary>
        /// The body is empty, so there is no caret to move.
        /// </summary>
        public void MoveTextEnd(bool shift)
        {
        }
    }

    public class InputField : InputFieldBase
    {
        [SerializeField] private Text m_TextComponent;

        public Text textComponent
        {
            get { return m_TextComponent; }
            set
            {
                m_TextComponent = value;
                ShowText(text);
            }
        }

        internal override Graphic shownText => m_TextComponent;

        protected override void ShowText(string value)
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = value;
            }
        }
    }
    #endregion

    #region Layout
    /// <summary>
    /// The body is empty: children are not arranged and no padding, spacing or alignment is kept,
    /// unlike Unity's layout groups.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
    #endregion
}
