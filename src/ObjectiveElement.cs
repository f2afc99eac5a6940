/*
 * Displays one objective: its name in spaced-out capitals, a description built from localised text
 * and coloured command lines, and an achieved marker. Assigning CurrentObjective moves the event
 * subscriptions from the old objective to the new one and redraws the row. Open and achieve events
 * then show or hide the row and fade it once achieved. They also reveal a share button if a child
 * has one and post event notifications through NotificationCenter.
 */
#pragma warning disable 0649  //Field is never assigned to, and will always have its default value null

using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class ObjectiveElement : MonoBehaviour
{
    [SerializeField]
    protected Image                     m_leftLine;
    [SerializeField]
    protected Image                     m_rightLine;
    [SerializeField]
    protected TMPro.TextMeshProUGUI               m_text;
    [SerializeField]
    protected TMPro.TextMeshProUGUI               m_description;
    [SerializeField]
    protected TMPro.TextMeshProUGUI               m_achieveText;
    [SerializeField]
    protected CanvasGroup               m_achieveCanvasGroup;
    [SerializeField]
    protected Color                     m_descriptionNegativeColor;
    [SerializeField]
    protected Color                     m_descriptionPositiveColor;

    private Objective                   m_currentObjective;

    /// <summary>
    /// Looked up among the children on each objective assignment. It stays null when the row has no
    /// share button, and every use checks for that.
    /// </summary>
    private TwitterShare m_twitterShareBtn;
    

    #region Properties
    public Objective CurrentObjective
    {
        get
        {
           return m_currentObjective;
        }
        set
        {
            // Reassigning the same objective is a no-op; a different one first leaves the previous
            // objective's events.
            if (m_currentObjective != value)
            {
                UnsubscribeObjective();
                m_currentObjective = value;
                InitObjective();
            }
        }
    }

    #endregion

    private void OnDestroy()
    {
        UnsubscribeObjective();
    }

    private void UnsubscribeObjective()
    {
        if (m_currentObjective != null)
        {
            m_currentObjective.OnOpenChanged -= OnOpen;
            m_currentObjective.OnAchieveChanged -= OnAchieveChanged;
        }
    }

    private void InitObjective()
    {
        // Subscriptions are added on every new assignment, and UnsubscribeObjective removes the
        // previous ones first, so a row never listens to two objectives.
        m_currentObjective.OnOpenChanged += OnOpen;
        m_currentObjective.OnAchieveChanged += OnAchieveChanged;

        SetName(GenerateName(m_currentObjective));
        SetDescription(GenerateDescription(m_currentObjective));
        m_achieveText.gameObject.SetActive(false);
        m_twitterShareBtn = GetComponentInChildren<TwitterShare>();
        if (m_twitterShareBtn != null)
        {
            // The share text is the title-cased "objective_achieved" string followed directly by
            // the objective's localised name, with no separator added here.
            string text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(LanguageController.GetStringByID("objective_achieved")) + LanguageController.GetStringByID(m_currentObjective.ID);
            // Hidden until SetAchieve reveals it, which happens just below if the objective is
            // already achieved and visible.
            m_twitterShareBtn.gameObject.SetActive(false);
            m_twitterShareBtn.Text = text;
        }

        if (CurrentObjective.Achieved == true)
        {
            SetAchieve();
        }
    }

    private void OnOpen(Objective o)
    {
        // A closed objective hides the row even if it was achieved.
        if (o.Open == false)
        {
            gameObject.SetActive(false);
            m_achieveText.gameObject.SetActive(false);
        }
        else
        {
            // A hidden, visible objective is shown only when its open requirements hold, and each
            // time that happens an "objective_open" notification is posted.
            if (!gameObject.activeSelf && (o.Open || o.Achieved) && o.IsVisible)
            {
                if (o.IsVisible && o.HaveOpenRequirements())
                {
                    gameObject.SetActive(true);
                    NotificationCenter.Instance.MakeEventNotification("objective_open",o.ID);
                }
            }
            else if (gameObject.activeSelf == true && o.Open == false && o.Achieved == false)
            {
                gameObject.SetActive(false);
            }

            // Restores full opacity for objectives that are open but not achieved, undoing the 0.5
            // fade that SetAchieve applies.
            if(o.Achieved == false)
            {
                if (m_achieveCanvasGroup.alpha != 1)
                    m_achieveCanvasGroup.alpha = 1;

            }

        }
    }

    private void OnAchieveChanged(Objective o)
    {
        if(o.Achieved == false)
        {
            m_achieveText.gameObject.SetActive(false);
        }
        else
        {
            // The achieved notification is the "great" kind, and only visible objectives post it.
            SetAchieve();

            if (o.IsVisible == true)
            {
                NotificationCenter.Instance.MakeEventNotification("objective_achieved", o.ID,true);
            }
        }
    }

    protected virtual string GenerateName(Objective i)
    {
        string newName = LanguageController.GetStringByID(i.ID);

        return newName;
    }

    public virtual void SetName(string s)
    {
        // After upper-casing, every character is followed by a space, so "Goal" becomes "G O A L "
        // with a trailing space.
        m_text.text = Regex.Replace(s.ToUpper(), "(.{1})", "$1 ");
    }

    public virtual void SetDescription(string s)
    {
        // An empty description hides the text object. A non-empty one shows the object and writes
        // the text only when it differs.
        if (s == string.Empty && m_description.gameObject.activeSelf)
        {
            m_description.gameObject.SetActive(false);
        }
        else if (s != string.Empty  && m_description.text != s)
        {
            m_description.gameObject.SetActive(true);
            m_description.text = s;
        }
    }

    public virtual void SetBorderColor(Color c)
    {
        m_leftLine.color = m_rightLine.color = c;
        Color achieveColor = c;
        // The achieved label uses the border colour at 40% opacity.
        achieveColor.a = 0.4f;
        m_achieveText.color = achieveColor;
    }

    
    private void SetAchieve()
    {
        // Objectives that are not visible get no achieved styling, even when achieved.
        if (CurrentObjective.Achieved == true && CurrentObjective.IsVisible == true)
        {
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            if (!m_achieveText.gameObject.activeSelf)
                m_achieveText.gameObject.SetActive(true);

            if (m_achieveCanvasGroup.alpha != 0.5f)
                m_achieveCanvasGroup.alpha = 0.5f;

            if(m_twitterShareBtn != null)
            {
                m_twitterShareBtn.gameObject.SetActive(true);
            }
        }
    }

    
    private string GenerateDescription(Objective i)
    {
        string description = string.Empty;

        // The "_desc" text comes first and, when present, gets a line break after it.
        description += LanguageController.GetStringByID(i.ID + "_desc",false,false);

        if (description != string.Empty)
        {
            description += "\n";
        }

        foreach (var v in i.Commands)
        {
            // When a "_desc" text exists it already ends with a line break, so this adds a second
            // one and leaves a blank line before the first command.
            description += description == string.Empty ? string.Empty : "\n";

            // Each command becomes a tab-indented bullet. Its colour is chosen by whether the
            // command counts as positive and is written as hex inside a rich-text colour tag.
            description += string.Format("<color=#{0}>\t • {1}</color>", DescriptionHelpers.ColorToHex(DescriptionHelpers.IsCommandPositive(v) ? m_descriptionPositiveColor : m_descriptionNegativeColor),DescriptionHelpers.GetCommandDescription(v,1));
        }

        return description;
    }
}
