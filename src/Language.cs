/*
 * Holds one language's table mapping string IDs to text, loaded from XML under streaming assets.
 * AddStringsFromFile parses a root "language" element. The first file sets Name, and later files
 * merge only when their name matches; a mismatch logs an error and loads nothing. GetStringByID
 * returns an empty string for unknown IDs, so callers cannot tell a missing ID from a string that
 * is stored as empty.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;

public class Language
{
    readonly Dictionary<string, string> m_currentLanguage = new Dictionary<string, string>(); 

    public string Name { get; private set; }

    public void AddStringsFromFile(string file)
    {
        XmlDocument doc = new XmlDocument();
        // With no resolver, external DTDs and entities named in the file are not fetched.
        doc.XmlResolver = null;

        doc.Load(GetPath(file));

        // The root must be a "language" element with a "name" attribute, or these lookups throw.
        if (string.IsNullOrEmpty(Name) || (Name == doc["language"].Attributes["name"].Value))
        {
            Name = doc["language"].Attributes["name"].Value;

            XmlNodeList list = doc["language"].ChildNodes;

            foreach (XmlNode n in list)
            {
                ParseLanguageString(n);
            }
        }
        else
        {
            Debug.LogError("Something wrong!");
        }
    }

    void ParseLanguageString(XmlNode n)
    {
        // Text and comment nodes have no attributes and are skipped. Every element child must
        // carry an "id" attribute.
        if (n.Attributes != null)
        {
            string id = n.Attributes["id"].Value;
            string str = n.InnerText;

            // When an ID repeats, the first text loaded wins.
            if (m_currentLanguage.ContainsKey(id))
            {
                Debug.LogWarning(Name + " language already have string (id) " + id);
                return;
            }

            m_currentLanguage.Add(id, str);
        }
    }

    public string GetStringByID(string id)
    {
        string res = string.Empty;

        if (m_currentLanguage.ContainsKey(id))
            res = m_currentLanguage[id];

        return res;
    }

    string GetPath(string file)
    {
        string path = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            string loadingPath = Path.Combine(Application.streamingAssetsPath, file);

            WWW reader = new WWW(loadingPath);
            while (!reader.isDone) { }

            // Every load overwrites the same "db" file, so one file has to be parsed before the
            // next is copied.
            string filepath = Application.persistentDataPath + "/db";
            File.WriteAllBytes(filepath, reader.bytes);

            path = filepath;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            path = Path.Combine(Application.streamingAssetsPath, file);
        }
        else
        {
            path = Path.Combine(Application.streamingAssetsPath, file);
        }

        return path;
    }
}
