// Stand-in for the Unity engine: TextMesh Pro (TMP_Text, TextMeshProUGUI, TMP_InputField on the shared InputFieldBase).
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

    /// <summary>
    /// This type only stores the text: unlike TextMesh Pro, no mesh is built or drawn.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>As UnityEngine.UI.InputField, shown on a TMP_Text.</summary>
    public class TMP_InputField : InputFieldBase
    {
        [SerializeField] private TMP_Text m_TextComponent;

        public TMP_Text textComponent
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
}
