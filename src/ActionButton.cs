/*
 * Drives one action button: it binds a GameAction, shows the money and gold change that action
 * applies, lets the button be pressed only when the action's command requirements pass, and runs
 * the action on click. A click performs the action and refreshes experience bars for commands that
 * grant experience. It then may start a cooldown, ticked by InvokeRepeating, that drains a bar
 * across the button. Requirement checks are gated by m_dirty: requirement-change events, cooldown
 * start and cooldown end set it, and a completed check clears it. Game update, restart and
 * save-load events trigger the refreshes again.
 */
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActionButton : MonoBehaviour {
    
    /// <summary>
    /// The plus colors are used for zero and positive changes, the minus colors for negative ones.
    /// </summary>
    [SerializeField] private Color m_moneyChangeColorMinus = Color.red;
    [SerializeField] private Color m_moneyChangeColorPlus = Color.green;

    [SerializeField] private Color m_goldChangeColorMinus = Color.red;
    [SerializeField] private Color m_goldChangeColorPlus = Color.green;
    /// <summary>
    /// Cached in Awake; its width is the full length of the cooldown bar.
    /// </summary>
    private RectTransform m_rectTransform;
    private Button m_btn;
    private GameAction m_action;

    [SerializeField] private TextMeshProUGUI m_description;
    [SerializeField] private TextMeshProUGUI m_text;
    [SerializeField] private TextMeshProUGUI m_moneyChangeText;
    [SerializeField] private TextMeshProUGUI m_goldChangeText;
    [SerializeField] private Image m_delayImage;
    /// <summary>
    /// First command of exact type PlayerCommand on the money state; null when the action has none,
    /// which keeps the money label hidden.
    /// </summary>
    private PlayerCommand m_actionMoneyCommand;

    /// <summary>
    /// Same lookup for the gold state; null hides the gold label.
    /// </summary>
    private PlayerCommand m_actionGoldCommand;

    /// <summary>
    /// Seconds of cooldown left; while above zero the button stays non-interactable.
    /// </summary>
    private float m_delayLeft;

    /// <summary>
    /// Starts true so the first UpdateButton really checks requirements; UpdateButton does nothing
    /// while it is false.
    /// </summary>
    private bool m_dirty = true;

    public GameAction Action {
        get { return m_action; }
        set {
            m_action = value;
            // The lookup matches the exact type only, so a subclass of PlayerCommand on the money
            // state is not picked.
            m_actionMoneyCommand =
                (PlayerCommand) m_action.Commands.Find(c => c.GetType() == typeof(PlayerCommand) &&
                                                            ((PlayerCommand) c).State == "money");
            if (m_actionMoneyCommand != null) {
                m_actionMoneyCommand.OnExpressionChangedEvent += (a) => { UpdateMoneyChangeText(); };
            }

            m_actionGoldCommand =
                (PlayerCommand) m_action.Commands.Find(c => c.GetType() == typeof(PlayerCommand) &&
                                                            ((PlayerCommand) c).State == "gold");
            if (m_actionGoldCommand != null) {
                m_actionGoldCommand.OnExpressionChangedEvent += (a) => { UpdateGoldChangeText(); };
            }

            // Any command's requirement result change marks the button dirty, so the next
            // UpdateButton re-checks it.
            foreach (Command command in m_action.Commands) {
                command.OnRequirementResultChangedEvent += (a) => { m_dirty = true; };
            }

            // While the object is inactive these refreshes return early or hide the labels, and
            // OnEnable runs them again.
            UpdateButton();
            UpdateMoneyChangeText();
            UpdateGoldChangeText();
        }
    }

    private void Awake() {
        m_rectTransform = GetComponent<RectTransform>();
        m_btn = GetComponent<Button>();
        m_btn.onClick.AddListener(OnClick);
        m_description.gameObject.SetActive(false);
        m_moneyChangeText.gameObject.SetActive(false);
        m_delayImage.gameObject.SetActive(false);
        UpdateMoneyChangeText();
        UpdateGoldChangeText();
        SaveGameSystem.OnLoad += OnLoad;
        GameController.OnGameRestart += OnGameRestart;
    }

    private void OnGameRestart() {
        m_delayLeft = 0;
    }

    /// <summary>
    /// Called every fixedDeltaTime seconds by the InvokeRepeating in OnClick. While paused it keeps
    /// being called but does not count down. When time runs out it stops the repeat, clamps to zero
    /// and marks dirty so requirements are checked again.
    /// </summary>
    private void UpdateDelay() {
        if (MonoBehaviourSingleton<GameController>.Instance.IsPaused()) {
            return;
        }

        m_delayLeft -= Time.fixedDeltaTime;
        UpdateDelayImage();
        if (m_delayLeft <= 0) {
            CancelInvoke("UpdateDelay");
            m_delayLeft = 0;
            m_dirty = true;
            UpdateButton();
        }
    }

    private void UpdateDelayImage() {
        if (m_delayLeft <= 0) {
            m_delayImage.gameObject.SetActive(false);
        } else {
            m_delayImage.gameObject.SetActive(true);
            // The bar shrinks in proportion to time left: a 300-wide button with a 2 s delay and
            // 0.5 s left gives 300 × 0.5 / 2 = 75.
            m_delayImage.rectTransform.sizeDelta =
                new Vector2(
                    m_rectTransform.GetWidth() *
                    (m_delayLeft / Action.Delay),
                    m_delayImage.rectTransform.sizeDelta.y);
        }
    }

    private void OnLoad() {
        UpdateButton();
        UpdateMoneyChangeText();
        UpdateGoldChangeText();
    }

    private void OnEnable() {
        // Game updates are only listened to while enabled; OnDisable removes the handler.
        GameController.OnGameUpdate += UpdateButton;
        if (Action != null) {
            UpdateButton();
            UpdateMoneyChangeText();
            UpdateGoldChangeText();
        }
    }

    private void OnDisable() {
        GameController.OnGameUpdate -= UpdateButton;
    }

    protected virtual void OnClick() {
        if (MonoBehaviourSingleton<GameController>.Instance.IsPaused()) {
            return;
        }

        // Each unpaused click adds one to the taps state before the action runs.
        State perClick = Player.Instance.GetPlayerState("taps");
        perClick.Value = perClick.Value + 1;
        Action.Do();
        UpdateProgressViews();
        MonoBehaviourSingleton<GameController>.Instance.UpdateGame();

        if (Action.Delay > 0) {
            m_delayLeft = Action.Delay;
            // Marking dirty and calling UpdateButton disables the button at once, because
            // m_delayLeft is now above zero.
            m_dirty = true;
            UpdateButton();
            InvokeRepeating("UpdateDelay", 0f, Time.fixedDeltaTime);
        }

        // DayTick runs on every unpaused click, with or without a cooldown.
        MonoBehaviourSingleton<GameController>.Instance.DayTick();
    }

    /// <summary>
    /// Handles each command on the experience state that is an ItemCommand, JobCommand or
    /// ActivityCommand. It fills that entity's progress bar with its name, level label and progress
    /// within the current level, then hides the bar after 2 seconds.
    /// </summary>
    protected virtual void UpdateProgressViews() {
        foreach (Command c in m_action.Commands) {
            Entity entity = null;
            if (c.State == "experience") {
                EntityCommand entityCommand = c as EntityCommand;
                if (c.GetType() == typeof(ItemCommand)) {
                    entity = GameData.GetItem(entityCommand.ID);
                } else if (c.GetType() == typeof(JobCommand)) {
                    entity = GameData.GetJob(entityCommand.ID);
                } else if (c.GetType() == typeof(ActivityCommand)) {
                    entity = GameData.GetActivity(entityCommand.ID);
                }
            }

            if (entity == null) {
                continue;
            }

            ProgressView barView = ProgressView.Get(entity.ID, !entity.IsMaxLevel());

            if (barView != null) {
                string levelName = entity.GetCurrentLevelName();
                // When the level name has no translation, the label falls back to the localized
                // word for level plus the level number.
                string levelNameText = LanguageController.GetStringByID(levelName) == string.Empty
                    ? LanguageController.GetStringByID("level") + " " + entity.Level()
                    : LanguageController.GetStringByID(levelName);
                barView.SetName(
                    $"{LanguageController.GetStringByID(entity.ID)}: {levelNameText}".ToUpper());
                if (!entity.IsMaxLevel()) {
                    float experienceAll = entity.Experience;
                    float experienceLevelStart = entity.CurrentLevelExperience();
                    float experienceLevelEnd = entity.NextLevelExperience();
                    // Example: 150 experience in a level running from 100 to 200 gives (150 − 100)
                    // / (200 − 100) = 0.5, shown as 50%.
                    float percent = (experienceAll - experienceLevelStart) /
                                    (experienceLevelEnd - experienceLevelStart);
                    barView.SetProgress(percent);
                    barView.SetText(string.Format("{0:0.##}%", percent * 100));
                    barView.DelayHide(2f);
                } else {
                    barView.SetText(string.Format("{0:0.#}%", 100));
                    barView.DelayHide(2f);
                }
            }
        }
    }


    /// <summary>
    /// Returns without clearing m_dirty when the object is inactive or a cooldown runs, so the
    /// check happens later. Otherwise it sets interactable from the commands' requirements and
    /// clears the flag.
    /// </summary>
    public virtual void UpdateButton() {
        if (!m_dirty || !gameObject.activeInHierarchy) {
            return;
        }

        if (Action == null || m_delayLeft > 0) {
            m_btn.interactable = false;
            return;
        }

        bool requirementsPass = Action.CheckCommandsRequirements();

        if (requirementsPass != m_btn.interactable) {
            m_btn.interactable = requirementsPass;
        }

        m_dirty = false;
    }

    /// <summary>
    /// Change shows the raw value. ChangePercent shows Value percent of the player's money: 5 with
    /// 2000 money gives 100. Any other command type shows 0.
    /// </summary>
    private void UpdateMoneyChangeText() {
        if (m_actionMoneyCommand != null && gameObject.activeInHierarchy) {
            if (!m_moneyChangeText.gameObject.activeSelf) {
                m_moneyChangeText.gameObject.SetActive(true);
            }

            float value = 0;
            switch (m_actionMoneyCommand.CommandType) {
                    case PlayerCommandType.Change:
                        value = m_actionMoneyCommand.Value;
                        break;
                    case PlayerCommandType.ChangePercent:
                        value = Player.Money() / 100 * m_actionMoneyCommand.Value;
                        break;
            }

            Color c = value >= 0 ? m_moneyChangeColorPlus : m_moneyChangeColorMinus;

            // Only RGB is compared, so a difference in alpha alone does not reassign the color.
            if (m_moneyChangeText.color.r != c.r || m_moneyChangeText.color.g != c.g || m_moneyChangeText.color.b != c.b) {
                m_moneyChangeText.color = c;
            }
            // Signed, with thousands separators and no decimals: 1234 shows +$1,234, -50 shows
            // -$50, and zero takes the first section, +$0.
            string stringValue = string.Format("{0:+$#,0;-$#,0}", value);
            m_moneyChangeText.text = stringValue;
        } else {
            if (m_moneyChangeText.gameObject.activeSelf) {
                m_moneyChangeText.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Works like the money label, but only Change sets the value; for ChangePercent it stays 0.
    /// The text is the localized gold word followed by the signed amount, as in GOLD +25.
    /// </summary>
    private void UpdateGoldChangeText() {
        if (m_actionGoldCommand != null && gameObject.activeInHierarchy) {
            if (!m_goldChangeText.gameObject.activeSelf) {
                m_goldChangeText.gameObject.SetActive(true);
            }

            float value = 0;
            switch (m_actionGoldCommand.CommandType) {
                    case PlayerCommandType.Change:
                        value = m_actionGoldCommand.Value;
                        break;
                    case PlayerCommandType.ChangePercent:
                        break;
            }

            Color c = value >= 0 ? m_goldChangeColorPlus : m_goldChangeColorMinus;

            if (m_goldChangeText.color.r != c.r || m_goldChangeText.color.g != c.g || m_goldChangeText.color.b != c.b) {
                m_goldChangeText.color = c;
            }
            string stringValue = string.Format("{1} {0:+#,0;-#,0}", value, LanguageController.GetStringByID("gold").ToUpper());
            m_goldChangeText.text = stringValue;
        } else {
            if (m_goldChangeText.gameObject.activeSelf) {
                m_goldChangeText.gameObject.SetActive(false);
            }
        }
    }

    public void SetText(string text) {
        // Uppercases the text and puts a space after every character: work becomes W O R K with a
        // trailing space.
        m_text.text = Regex.Replace(text.ToUpper(), "(.{1})", "$1 ");
    }

    public void SetDescription(string text) {
        // An empty string hides the description object as well as clearing it.
        if (text == string.Empty) {
            m_description.gameObject.SetActive(false);
            m_description.text = string.Empty;
        } else {
            m_description.gameObject.SetActive(true);
            m_description.text = text;
        }
    }
}
