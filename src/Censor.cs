using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Masks listed words in chat text with asterisks, one per letter. Words match whole and
/// case-insensitively; an entry ending in * matches every word that starts with the rest of it,
/// e.g. "suck*" masks "sucks" and "SUCKER".
/// </summary>
public class Censor
{
    private readonly List<Regex> m_patterns = new List<Regex>();

    public Censor(IList<string> censoredWords)
    {
        if (censoredWords == null)
            return;

        foreach (string word in censoredWords)
        {
            if (string.IsNullOrEmpty(word))
                continue;

            string pattern = word.EndsWith("*")
                ? Regex.Escape(word.TrimEnd('*')) + @"\w*"
                : Regex.Escape(word);
            // \w takes letters of every alphabet, so the word bounds hold for Cyrillic as well.
            m_patterns.Add(new Regex(@"(?<!\w)" + pattern + @"(?!\w)",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
        }
    }

    public string CensorText(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;

        foreach (Regex pattern in m_patterns)
        {
            text = pattern.Replace(text, m => new string('*', m.Value.Length));
        }
        return text;
    }
}
