/*
 * A singleton that holds two string tables: one for the current language and one for English as a
 * fallback. Awake fills the current table from the system language, or from m_debugLanguage when
 * m_debug is set in the editor, then loads English. Static GetStringByID looks in the current
 * table, then the English one, and finally falls back to the ID itself. Code that translates in
 * its own Start, such as TranslateUIText, depends on this Awake having already run.
 */
using UnityEngine;

public class LanguageController : MonoBehaviourSingleton<LanguageController>
{
    public bool m_debug;
    /// <summary>
    /// This is used only when m_debug is set and the game runs in the editor.
    /// </summary>
    public SystemLanguage m_debugLanguage = SystemLanguage.English;

    readonly Language m_englishLang = new Language();
    readonly Language m_currentLang = new Language();

    public string fileFolder = "lang";

    void Awake()
    {
        if (m_debug && Application.isEditor)
        {
            SetCurrentLanguage(m_debugLanguage);
        }
        else
        {
            SetCurrentLanguage(Application.systemLanguage);
        }

        // English is always loaded into its own table, even when the current language is also
        // English.
        m_englishLang.AddStringsFromFile(fileFolder + "/english_main.xml");
	}

    void SetCurrentLanguage(SystemLanguage lang)
    {
        switch (lang)
        {
            // Russian, Ukrainian and Belarusian share one file, and any language not listed gets
            // English.
            case SystemLanguage.Russian:
            case SystemLanguage.Ukrainian:
            case SystemLanguage.Belarusian:
                m_currentLang.AddStringsFromFile(fileFolder + "/russian_main.xml");
                break;
            case SystemLanguage.French:
                m_currentLang.AddStringsFromFile(fileFolder + "/french_main.xml");
                break;
            case SystemLanguage.Turkish:
                m_currentLang.AddStringsFromFile(fileFolder + "/turkish_main.xml");
                break;
            case SystemLanguage.Dutch:
                m_currentLang.AddStringsFromFile(fileFolder + "/dutch_main.xml");
                break;
            case SystemLanguage.German:
                m_currentLang.AddStringsFromFile(fileFolder + "/german_main.xml");
                break;
            case SystemLanguage.Swedish:
                m_currentLang.AddStringsFromFile(fileFolder + "/swedish_main.xml");
                break;
            case SystemLanguage.Portuguese:
                m_currentLang.AddStringsFromFile(fileFolder + "/portuguese_main.xml");
                break;
            default:
                m_currentLang.AddStringsFromFile(fileFolder + "/english_main.xml");
                break;
        }
    }

    public static string GetStringByID(string id, bool tryEnglish = true, bool returnID = true)
    {
        string res = Instance.m_currentLang.GetStringByID(id);

        //if current language is not english and there is no
        //this id try to use english
        if (res == string.Empty && tryEnglish)
        {
            res = Instance.m_englishLang.GetStringByID(id);
        }

        if (res == string.Empty && returnID)
        {
            res = id;
        }

        return res;
    }
}
