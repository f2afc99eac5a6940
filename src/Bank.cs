/*
 * Keeps a savings balance that earns yearly interest, backed by obscured prefs, and moves money
 * between it and the player's money state through a panel of text, an input field and buttons.
 * Start restores saved values and hooks the day, save and restart events; each new day counts down
 * to the next payout. Deposits and withdrawals update the balance, refresh the panel and save the
 * game at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class Bank : MonoBehaviourSingleton<Bank> {

    public TextMeshProUGUI BankValue;
    public TextMeshProUGUI PlayerValue;
    public TextMeshProUGUI RateText;
    public Button DepositButton;
    public Button WithdrawalButton;
    public TMP_InputField InputField;
    public GameObject Content;

    /// <summary>
    /// Interest of 10 percent is added once every 366 in-game days, so a balance of 1000 becomes
    /// 1100 at the payout.
    /// </summary>
    private ObscuredFloat m_rate = 0.1f;
    private ObscuredInt m_period = 366; //days
    private ObscuredFloat m_bankValue = 0f;
    private string prefValName = "bValf";

    /// <summary>
    /// Days left until the next payout, counted down by the day event and saved with the balance.
    /// </summary>
    private ObscuredInt m_bankDaysToAccrual = 0;
    private string prefDaysName = "bDays";
    void Start ()
    {
        Content.SetActive(false);
        RateText.text = string.Format("{0} +{1}% / {2}", "interest rate".ToUpper(), (float)m_rate * 100,
            LanguageController.GetStringByID("year"));

        // An older save kept the balance as an int under another key; a positive one is moved to
        // the float key once and zeroed, so the move never repeats.
        int old = ObscuredPrefs.GetInt("bVal");
        if (old > 0)
        {//transition from int to float
            ObscuredPrefs.SetInt("bVal", 0);
            ObscuredPrefs.SetFloat(prefValName, (float)old);
        }
        m_bankValue = ObscuredPrefs.GetFloat(prefValName,0);
        // Without a saved countdown a full period is used.
        m_bankDaysToAccrual = ObscuredPrefs.GetInt(prefDaysName, m_period);
        GameController.OnNextDay += GameControllerOnNextDay;
        SaveGameSystem.OnSave += OnSave;
        GameController.OnGameRestart += OnGameRestart;
        DepositButton.onClick.AddListener(Desposit);
        WithdrawalButton.onClick.AddListener(Withdrawal);
        InputField.onValueChanged.AddListener(InputTextValueChanged);
    }

    void OnGameRestart()
    {
        m_bankValue = 0;
        m_bankDaysToAccrual = m_period;
    }

    void OnSave()
    {
        ObscuredPrefs.SetFloat(prefValName, (float)m_bankValue);
        ObscuredPrefs.SetInt(prefDaysName, m_bankDaysToAccrual);
    }

    void GameControllerOnNextDay()
    {
        m_bankDaysToAccrual--;
        // At zero, interest is paid and the countdown restarts; a balance of 0 or less earns
        // nothing.
        if (m_bankDaysToAccrual <= 0)
        {
            Accrual();
            m_bankDaysToAccrual = m_period;
        }

    }

    void Accrual()
    {
        if ((float)m_bankValue > 0)
        {
            m_bankValue += (float)m_bankValue * m_rate;
        }
    }

    void InputTextValueChanged(string val)
    {
        UpdateButtons();
    }

    void UpdateText()
    {
        // The custom format rounds to whole dollars with group separators and puts the sign before
        // the dollar sign, so -1234.6 shows -$1,235.
        BankValue.text = string.Format("{0:$#,0;-$#,0}", m_bankValue);
        PlayerValue.text = string.Format("{0:$#,0;-$#,0}", Player.Money());
    }

    void UpdateButtons()
    {
        if (string.IsNullOrEmpty(InputField.text))
        {
            DepositButton.interactable = WithdrawalButton.interactable = false;
            return;
        }
        float val = 0;
        // Text that does not parse leaves 0, which disables both buttons.
        float.TryParse(InputField.text, out val);
        DepositButton.interactable = val > 0 && Player.Money() >= val;
        // Withdrawal needs only a positive balance, since Withdrawal clamps the amount to it.
        WithdrawalButton.interactable = val > 0 && (float)m_bankValue > 0;
    }

    public void Desposit()
    {
        if (string.IsNullOrEmpty(InputField.text))
        {
            return;
        }
        float val = 0;
        float.TryParse(InputField.text, out val);
        // Any deposit restarts the full interest period, so money must sit 366 days after the last
        // deposit before a payout.
        m_bankDaysToAccrual = m_period;
        m_bankValue += val;

        State money = Player.Instance.GetPlayerState("money");
        money.Value -= val;
        UpdateText();
        UpdateButtons();
        SaveGameSystem.Instance.SaveGame();
    }

    public void Withdrawal()
    {
        if (string.IsNullOrEmpty(InputField.text))
        {
            return;
        }
        float val = 0;
        float.TryParse(InputField.text, out val);
        // Asking for more than the balance withdraws the whole balance.
        if (val > (float)m_bankValue)
        {
            val = (float)m_bankValue;
        }

        State money = Player.Instance.GetPlayerState("money");
        money.Value += val;
        m_bankValue -= val;
        UpdateText();
        UpdateButtons();
        SaveGameSystem.Instance.SaveGame();
    }

    public void Open()
    {
        MonoBehaviourSingleton<ScreenFader>.Instance.FadeIn();
        Content.SetActive(true);
        UpdateText();
        UpdateButtons();
    }

    public void Close()
    {
        MonoBehaviourSingleton<ScreenFader>.Instance.FadeOut();
        Content.SetActive(false);
    }
}
