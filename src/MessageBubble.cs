/*
 * Renders one chat message as a clickable bubble. SetMessage fills the name, the censored and
 * word-wrapped text and the local time, tints the background for the player's own messages and
 * alternates border colours between consecutive bubbles. SetSex shows one of three icons, and a
 * click passes the message to the chat's action menu. WordWrap and BreakLine split text at
 * whitespace into CRLF-joined lines no wider than the given width.
 */
using UnityEngine;
using UnityEngine.UI;
using LS3ServerLib;
using LS3Client;
using System.Collections.Generic;
using TMPro;

public class MessageBubble : MonoBehaviour
{
    public ChatMessage Message;
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI text;
    public TextMeshProUGUI time;
    public Image background;
    public Image border;
    public Color firstBorderColor;
    public Color secondBorderColor;
    /// <summary>
    /// Static, so the alternation runs across all bubbles rather than restarting per instance.
    /// </summary>
    static Color m_lastColor = Color.white;
    public Image Alien;
    public Image Male;
    public Image Female;
    [SerializeField] Color m_selfColor = Color.blue;
    Button m_btn;
    /// <summary>
    /// Static initializers run before any instance exists, so each bubble gets its own Censor over
    /// the same shared word list.
    /// </summary>
    Censor m_censor = new Censor (m_censoredWords);

    static IList<string> m_censoredWords = new List<string> () {
        "drat",
            "fuck*",
            "bullshit",
            "suck*",
            "ass",
            "asshole",
            "pussy",
            "Nitwit",
            "cunt",
            "bitch",
            "dick",
            "shit",
            "сука*",
            "хуй*",
            "пизда*",
            "чмо",
            "сучка",
            "хуесос",
            "бля*",
            "уебище",
            "еблан",
            "пидар*",
            "пидор*",
            "придурок",
            "cuka",
            "xuy",
            "xui",
            "pidor",
            "pizda",
            "chmo",
            "cocu",
            "отсоси",
            "еблан",
            "ёба*",
            "еба*",
            "syka",
            "cyka",
            "cock"
    };

    protected const string _newline = "\r\n";

    void Awake ()
    {
        m_btn = GetComponent<Button> ();
        m_btn.onClick.AddListener (OnBubbleClick);
    }

    public void SetMessage (ChatMessage m)
    {
        Message = m;
        playerName.text = string.Format ("{0} {1}: ", m.Prefix, m.PlayerName);
        if (!string.IsNullOrEmpty (m.ColorHEX)) {
            playerName.color = ColorExt.HexToColor (m.ColorHEX);
        }
        text.text = WordWrap (m_censor.CensorText (m.Text), 40);
        // TimeZone.ToLocalTime treats the time as UTC unless its Kind is already Local.
        System.DateTime t = System.TimeZone.CurrentTimeZone.ToLocalTime (m.Time);
        // H:mm:ss is a 24-hour clock without a leading zero on the hour, for example 9:05:07.
        time.text = string.Format ("{0:H:mm:ss}", t);
        // Own messages are recognised by player name only.
        if (m.PlayerName == LoginController.GetName ()) {
            background.color = m_selfColor;
        }
        // When neither border colour is current, as with the initial white, the first border
        // colour is used next.
        m_lastColor = m_lastColor == firstBorderColor ? secondBorderColor : firstBorderColor;
        border.color = m_lastColor;
    }

    public void SetSex (int s) {
        // Values other than 0, 1 or 2 hide all three icons; unassigned images are skipped.
        if (Alien != null) {
            Alien.gameObject.SetActive (s == 0);
        }

        if (Male != null) {
            Male.gameObject.SetActive (s == 1);
        }

        if (Female != null) {
            Female.gameObject.SetActive (s == 2);
        }
    }

    void OnBubbleClick ()
    {
        MonoBehaviourSingleton<Chat>.Instance.OpenChatActions (Message);
    }

    void ReplyToPlayer (string name)
    {
        MonoBehaviourSingleton<Chat>.Instance.InsertIntoInputField (string.Format ("@{0}, ", name));
    }

    /// <summary>
    /// Every output line, the last included, ends with CRLF. Example: "ab cd" with width 3 has
    /// length 5, so BreakLine returns 2, "ab" is appended, the space is skipped, and "cd" then
    /// fits, giving "ab\r\ncd\r\n".
    /// </summary>
    public static string WordWrap (string text, int width)
    {
        int pos, next;
        System.Text.StringBuilder b = new System.Text.StringBuilder ();

        // unknown width so just append it all
        if (width < 1) {
            return text;
        }
        for (pos = 0; pos < text.Length; pos = next) {
            // seperate paragraphs
            int eol = text.IndexOf (_newline, pos);

            if (eol == -1) {
                next = eol = text.Length;
            } else {
                next = eol + _newline.Length;
            }
            // An empty paragraph, as between two CRLFs in a row, produces a bare CRLF.
            if (eol > pos) {
                do {
                    int len = eol - pos;

                    if (len > width) {
                        // break line at whitespace, eat whitespace
                        len = BreakLine (text, pos, width);
                    }
                    b.Append (text, pos, len);
                    b.Append (_newline);

                    // trim whitespace following break
                    pos += len;
                    while (pos < eol && char.IsWhiteSpace (text [pos])) {
                        pos++;
                    }
                } while (eol > pos);

            } else {
                // append eol
                b.Append (_newline);
            }
        }
        // Text that is empty to begin with returns an empty string.
        return b.ToString ();
    }

    // breaks a line
    public static int BreakLine (string text, int pos, int max)
    {
        // find last whitespace in line, or just after it, where the line fills the width
        int i = max;

        // WordWrap calls this only when more than max characters remain, so pos + max always lies
        // inside the text.
        while (i >= 0 && !char.IsWhiteSpace (text [pos + i])) {
            i--;
        }
        // With max 3 and no whitespace in the first four characters, 3 is returned and the word is
        // cut.
        if (i < 0) {
            // no whitespace found; break at maximum length
            return max;
        }
        // find start of whitespace
        while (i >= 0 && char.IsWhiteSpace (text [pos + i])) {
            // Steps back over the whole whitespace run so trailing spaces are not counted in the
            // returned length.
            i--;
        }
        // return length of text before whitespace
        return i + 1;
    }
}
