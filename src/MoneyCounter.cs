/*
 * Displays the player's money and animates the shown number toward each new value, pointing an
 * arrow up or down on every change. OnStateChange stores the new target in m_previousValue and
 * sets the arrow. Update then moves m_currentValue toward that target each frame until the two are
 * within one unit.
 */
#pragma warning disable 0649  //Field is never assigned to, and will always have its default value null

using UnityEngine;

public class MoneyCounter : MonoBehaviour
{
    [SerializeField]
    private ChangeValueArrows m_changeValueArrows;

    private float        m_previousValue;
    private TMPro.TextMeshProUGUI   m_text;
    private State        m_moneyState;
    private float        m_currentValue;

    #region MonoBehaviour callbacks
    void Awake()
    {
        m_text = GetComponent<TMPro.TextMeshProUGUI>();
        m_moneyState = Player.Instance.GetPlayerState("money");
        m_moneyState.OnStateChanged += OnStateChange;
    }

    void Start()
    {
        m_currentValue = m_previousValue = m_moneyState.Value;
        SetText(m_moneyState.Value);
    }

    #endregion

    private void SetText(float v)
    {
        m_text.text = string.Format("{0:$#,0;-$#,0}", v);

    }

    void Update()
    {
        if(Mathf.Abs(m_currentValue - m_previousValue) > 1)
        {
            // Each frame closes a share of the gap scaled by frame time. At 60 fps that is about a
            // third, so a gap of 900 drops to about 600. Lerp clamps its factor at 1, so at 20 fps
            // or slower the value reaches the target in one frame.
            m_currentValue = Mathf.Lerp(m_currentValue,m_previousValue,Time.deltaTime*20);

            SetText(m_currentValue);
        }
    }

    private void OnStateChange(State s)
    {
        if(s.Name == "money")
        {
            // An unchanged value leaves the arrow as it is.
            if (m_previousValue == m_moneyState.Value)
                return;

            m_changeValueArrows.SetArrow(m_previousValue < m_moneyState.Value ? ChangeValueArrow.ArrowType.UP : ChangeValueArrow.ArrowType.DOWN);

            m_previousValue = m_moneyState.Value;
        }


    }
}
