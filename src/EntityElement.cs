using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of an owned entity in ItemsList, ActivitiesList, JobList and JobScreen: its name and
/// level, its visible states, its experience toward the next level, a sell button (one copy sold
/// for its sell_price; ActivityElement turns it into leaving the activity, JobElement into quitting
/// the job) and a sell-all button (every copy sold).
/// </summary>
public class EntityElement : MonoBehaviour
{
    public delegate void ElementStateChanged(State s, EntityElement e);
    /// <summary>
    /// Raised after the row has been refilled for a change of one of its entity's states.
    /// </summary>
    public event ElementStateChanged OnElementStateChanged;

    [SerializeField] private Image m_leftLine;
    [SerializeField] private Image m_rightLine;
    [SerializeField] private TextMeshProUGUI m_name;
    [SerializeField] private TextMeshProUGUI m_states;
    [SerializeField] private ProgressBar m_progressBar;
    [SerializeField] private Button m_sellButton;
    [SerializeField] protected TextMeshProUGUI m_sellButtonText;
    [SerializeField] protected Button m_sellAllButton;

    private Entity m_currentEntity;

    #region Properties

    /// <summary>
    /// Setting another entity moves the state subscription to it and fills the row.
    /// </summary>
    public Entity CurrentEntity
    {
        get { return m_currentEntity; }
        set
        {
            if (m_currentEntity == value)
                return;

            if (m_currentEntity != null)
                m_currentEntity.OnStateChangedEvent -= OnEntityStateChanged;

            m_currentEntity = value;

            if (m_currentEntity != null)
            {
                m_currentEntity.OnStateChangedEvent += OnEntityStateChanged;
                UpdateElement();
            }
        }
    }

    #endregion

    #region MonoBehaviour callbacks

    protected virtual void Awake()
    {
        m_sellButton.onClick.AddListener(SellButtonClick);
        m_sellAllButton.onClick.AddListener(SellAllButtonClick);
    }

    #endregion

    private void OnEntityStateChanged(State s)
    {
        UpdateElement();
        OnElementStateChanged?.Invoke(s, this);
    }

    public void SetBorderColor(Color c)
    {
        m_leftLine.color = m_rightLine.color = c;
        // The experience bar takes the row's colour.
        if (m_progressBar != null)
            m_progressBar.SetColor(c);
    }

    public virtual void UpdateElement()
    {
        if (m_currentEntity == null)
            return;

        SetName(GenerateName(m_currentEntity));
        SetStates(m_currentEntity);
        SetProgress(m_currentEntity);
        SetSellButton(m_currentEntity);
        SetSellAllButton(m_currentEntity);
    }

    #region Name

    /// <summary>
    /// The name, the count where more than one is owned and the level name, e.g. "car x2: sport".
    /// </summary>
    protected virtual string GenerateName(Entity i)
    {
        string name = GetName(i);
        if (i.Count() > 1)
            name += " x" + i.Count();

        string levelName = GetLevelName(i);
        return levelName == string.Empty ? name : name + ": " + levelName;
    }

    protected string GetName(Entity i)
    {
        return LanguageController.GetStringByID(i.ID);
    }

    /// <summary>
    /// The localized name of the current level, "level N" where the level has no name, and empty
    /// where the entity has no levels.
    /// </summary>
    protected string GetLevelName(Entity i)
    {
        if (i == null || !i.Levels.ContainsKey(i.Level()))
            return string.Empty;

        string levelName = i.GetCurrentLevelName();
        return LanguageController.GetStringByID(levelName) == string.Empty
            ? LanguageController.GetStringByID("level") + " " + i.Level()
            : LanguageController.GetStringByID(levelName);
    }

    protected virtual void SetName(string s)
    {
        // Upper-cased with a space after every character, as the other rows show names.
        m_name.text = Regex.Replace(s.ToUpper(), "(.{1})", "$1 ");
    }

    #endregion

    #region States and experience

    /// <summary>
    /// One line per visible state, e.g. "SPEED: 120"; the text is hidden when there is none.
    /// </summary>
    private void SetStates(Entity i)
    {
        if (m_states == null)
            return;

        string text = string.Empty;
        foreach (State s in i.VisibleStates)
        {
            text += text == string.Empty ? string.Empty : "\n";
            text += string.Format("{0}: {1:#,0.##}", LanguageController.GetStringByID(s.Name).ToUpper(), s.Value);
        }

        m_states.gameObject.SetActive(text != string.Empty);
        if (m_states.text != text)
            m_states.text = text;
    }

    /// <summary>
    /// The share of the current level's experience already gained, e.g. 150 in a level running
    /// from 100 to 300 gives 25%. Hidden at the top level and where no level is reached through
    /// experience.
    /// </summary>
    private void SetProgress(Entity i)
    {
        if (m_progressBar == null)
            return;

        if (!i.CanGetExperience())
        {
            m_progressBar.gameObject.SetActive(false);
            return;
        }

        float start = i.CurrentLevelExperience();
        float end = i.NextLevelExperience();
        float percent = end > start ? Mathf.Clamp01((i.Experience - start) / (end - start)) : 0f;

        m_progressBar.gameObject.SetActive(true);
        m_progressBar.SetProgress(percent);
        m_progressBar.SetText(string.Format("{0:0.##}%", percent * 100));
    }

    #endregion

    #region Sell

    /// <summary>
    /// Shown while one is owned and it can be given up: items only where they have a sell_price,
    /// activities and jobs always. The text gives the price.
    /// </summary>
    protected virtual void SetSellButton(Entity i)
    {
        State price = i.GetState("sell_price");
        m_sellButton.gameObject.SetActive(i.Count() > 0 && (price != null || !(i is Item)));

        string sell = LanguageController.GetStringByID("sell").ToUpper();
        m_sellButtonText.text = price != null ? string.Format("{0} {1:$#,0}", sell, price.Value) : sell;
    }

    /// <summary>
    /// Shown where the sell button is and more than one is owned.
    /// </summary>
    protected virtual void SetSellAllButton(Entity i)
    {
        m_sellAllButton.gameObject.SetActive(m_sellButton.gameObject.activeSelf && i.Count() > 1);
    }

    private void SellButtonClick()
    {
        if (m_currentEntity == null || m_currentEntity.Count() <= 0)
            return;

        Sell(m_currentEntity);
        MonoBehaviourSingleton<GameController>.Instance.UpdateGame();
    }

    protected virtual void SellAllButtonClick()
    {
        if (m_currentEntity == null)
            return;

        // Counted first, so the loop ends even if a copy could not be taken away.
        int count = m_currentEntity.Count();
        for (int n = 0; n < count && m_currentEntity.Count() > 0; n++)
            Sell(m_currentEntity);

        MonoBehaviourSingleton<GameController>.Instance.UpdateGame();
    }

    /// <summary>
    /// Gives up one copy: the held job is quit, an activity left, an item removed; its sell_price,
    /// read before the last copy resets it, is added to the player's money.
    /// </summary>
    private static void Sell(Entity e)
    {
        State price = e.GetState("sell_price");
        float money = price != null ? price.Value : 0f;
        int before = e.Count();

        if (e is Job)
        {
            if (Player.Instance.CurrentJob == e)
                Player.Instance.RemoveJob();
        }
        else if (e is Activity)
            Player.Instance.RemoveActivity(e.ID);
        else
            Player.Instance.RemoveItem(e.ID);

        // Paid only when a copy was really taken away.
        if (money != 0f && e.Count() < before)
        {
            State moneyState = Player.Instance.GetPlayerState("money");
            moneyState.Value += money;
        }
    }

    #endregion
}
