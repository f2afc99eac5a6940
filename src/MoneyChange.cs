/*
 * Shows how much money changed over the last day, as a signed, coloured figure per day.
 * UpdateValue compares the current money with the value recorded at the previous day change, and
 * OnDayChange then makes the new value the next baseline. Start and a game restart set both values
 * to the current money, which hides the text until a later day change brings a difference.
 */
#pragma warning disable 0649  //Field is never assigned to, and will always have its default value null

using UnityEngine;

public class MoneyChange : MonoBehaviour
{
    [SerializeField]
    private Color        m_minusColor = Color.red;
    [SerializeField]
    private Color        m_plusColor = Color.green;

    private float        m_currentDay;
    private float        m_previousDay;
    private TMPro.TextMeshProUGUI   m_text;
    private State       m_moneyState, m_dayState;

    #region MonoBehaviour callbacks
    void Awake()
    {
        m_text = GetComponent<TMPro.TextMeshProUGUI>();
        m_moneyState = Player.Instance.GetPlayerState("money");

        m_dayState = Player.Instance.GetPlayerState("day");

        m_dayState.OnStateChanged += OnDayChange;

        GameController.OnGameRestart += OnRestart;

    }

    private void OnDestroy()
    {
        m_dayState.OnStateChanged -= OnDayChange;
        GameController.OnGameRestart -= OnRestart;
    }

    private void OnRestart()
    {
        m_previousDay = m_currentDay = m_moneyState.Value;
        UpdateValue();
    }

    void Start()
    {
        m_previousDay = m_currentDay = m_moneyState.Value;
        UpdateValue();
    }
    #endregion

    private void UpdateValue()
    {
        m_currentDay = m_moneyState.Value;

        float diff = m_currentDay - m_previousDay;

        // Differences smaller than one unit, for example 0.4, hide the text completely.
        if(Mathf.Abs(diff) < 1)
        {
            m_text.enabled = false;
            return;
        }

        m_text.enabled = true;

        var color = diff < 0 ? m_minusColor : m_plusColor;

        // The colour and text are assigned only when they differ, which avoids needless text
        // updates.
        if (m_text.color != color)
            m_text.color = color;

        // The first format section handles positive values and the second handles negative ones,
        // so 1500 gives "+$1,500" and -250 gives "-$250" in a culture that groups digits with
        // commas. The localised word for day follows.
        string text = string.Format("{0:+$#,0;-$#,0} / {1}", diff, LanguageController.GetStringByID("day"));

        if (!string.Equals(text, m_text.text, System.StringComparison.Ordinal))
            m_text.text = text;
    }

    private void OnDayChange(State s)
    {
        UpdateValue();
        // Must run after UpdateValue so the difference is measured against the previous day before
        // the baseline moves.
        m_previousDay =  m_currentDay;
    }
}
