/*
 * Replaces the text of a Text or TextMeshProUGUI label with its translation, once, in Start. The
 * lookup key is the id field, or the label's current text when id is empty. The result can then be
 * uppercased and have spaces inserted, in that order. Awake picks Text first and looks for
 * TextMeshProUGUI only when Text is missing. Doing the work in Start lets LanguageController's
 * Awake load the tables first for objects present at scene load.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text.RegularExpressions;

[DisallowMultipleComponent]
public class TranslateUIText : MonoBehaviour
{
    Text m_text;
    TextMeshProUGUI m_textMesh;

    [SerializeField] string id = string.Empty;
    public bool ToUpper;
    public bool AddSpaces;

    // Use this for initialization
    void Awake()
    {
        m_text = GetComponent<Text>();

        if(m_text == null)
            m_textMesh = GetComponent<TextMeshProUGUI>();
    }

    void Start()
    {
        if (m_text != null)
        {
            SetUnityText();
        }
        else if (m_textMesh != null)
        {
            SetTextMeshPro();
        }
        else
        {
            Debug.LogError("Not found Text!");
        }
    }

    void SetUnityText()
    {
        if (id == string.Empty)
            m_text.text = LanguageController.GetStringByID(m_text.text);
        else
            m_text.text = LanguageController.GetStringByID(id);

        if (ToUpper)
            m_text.text = m_text.text.ToUpper();

        if(AddSpaces)
            m_text.text = Regex.Replace(m_text.text, "(.{1})", "$1 ");
    }

    void SetTextMeshPro()
    {
        if (id == string.Empty)
            m_textMesh.text = LanguageController.GetStringByID(m_textMesh.text);
        else
            m_textMesh.text = LanguageController.GetStringByID(id);

        if (ToUpper)
            m_textMesh.text = m_textMesh.text.ToUpper();

        if (AddSpaces)
            m_textMesh.text = Regex.Replace(m_textMesh.text, "(.{1})", "$1 ");
    }
}
