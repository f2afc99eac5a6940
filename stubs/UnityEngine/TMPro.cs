// Stand-in for the Unity engine: TextMesh Pro (TMP_Text, TextMeshProUGUI, TMP_InputField).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>As UnityEngine.UI.InputField: text raises onValueChanged when it changes; the host's type command
    /// then raises onEndEdit.</summary>
    public class TMP_InputField : Selectable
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
        [SerializeField] private TMP_Text m_TextComponent;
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
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = value;
                }
                m_OnValueChanged.Invoke(value);
            }
        }

        public TMP_Text textComponent
        {
            get { return m_TextComponent; }
            set
            {
                m_TextComponent = value;
                if (value != null)
                {
                    value.text = m_Text;
                }
            }
        }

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
    }
}
