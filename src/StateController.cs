/*
 * Displays one player stat named by m_state alongside its max_ counterpart, both looked up on
 * Player and subscribed to in Awake. Change events refresh the numeric labels and up or down
 * arrows at once, while Update eases the fill bar toward current divided by max every frame. Start
 * sets the initial labels from the states Awake fetched.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class StateController : MonoBehaviour
{
    [SerializeField]
    private Image m_img;
    private Color m_startColor;

    [SerializeField]
    private string m_state;

    [SerializeField]
    private TextMeshProUGUI m_name;

    [SerializeField]
    private TextMeshProUGUI m_currentValueText;

    [SerializeField]
    private TextMeshProUGUI m_maxValueText;

    [SerializeField]
    private ParticleSystem m_increaseParticleSystem;

    [SerializeField]
    private Color m_lowColor = Color.red;

    private State m_currentState;
    /// <summary>
    /// Last shown current value, starting at 0, so the first positive value sets an up arrow.
    /// </summary>
    private float m_previousCurrentState;

    [SerializeField]
    private ChangeValueArrows m_currentStateChangeArrows;

    private State m_maxState;
    private float m_previousMaxValue;

    [SerializeField]
    private ChangeValueArrows m_maxStateChangeArrows;

    private float m_currentShowMaxValue = 1f;
    private float m_currentShowValue = 1f;

    void Awake()
    {
        m_currentState = Player.Instance.GetPlayerState(m_state);
        m_currentState.OnStateChanged += OnStateChanged;

        m_maxState = Player.Instance.GetPlayerState("max_" + m_state);
        m_maxState.OnStateChanged += OnStateChanged;
    }

    void Start()
    {
        m_name.text = LanguageController.GetStringByID(m_state).ToUpper();

        SetCurrentValue(m_currentState.Value);
        SetMaxValue(m_maxState.Value);
    }

    void Update()
    {
        float currMaxV = m_maxState.Value;
        float currV = m_currentState.Value;
        float currFill = currV / currMaxV;
        if (currFill != m_img.fillAmount || m_currentShowValue != currV || m_currentShowMaxValue != currMaxV)
        {
            // Moves a fraction of the remaining gap per frame, e.g. at 60 fps about 5 percent
            // (0.0167 × 3), so changes settle gradually rather than jump.
            m_currentShowValue = Mathf.Lerp(m_currentShowValue, currV, Time.deltaTime * 3f);
            m_currentShowMaxValue = currMaxV;
            m_img.fillAmount = Mathf.Lerp(m_img.fillAmount, currFill, Time.deltaTime * 3f);
        }
    }

    private void SetCurrentValue(float v)
    {
        // Clamps to the current max before comparing and displaying.
        if (v > m_maxState.Value)
        {
            v = m_maxState.Value;
        }

        if (m_previousCurrentState < v)
        {
            m_currentStateChangeArrows.SetArrow(ChangeValueArrow.ArrowType.UP);
            if (m_increaseParticleSystem != null)
            {
                m_increaseParticleSystem.Emit(1);
            }
        }
        else if (m_previousCurrentState > v)
        {
            m_currentStateChangeArrows.SetArrow(ChangeValueArrow.ArrowType.DOWN);
        }

        // N0 formats with no decimals and group separators, e.g. 1234.6 shows as 1,235 in an
        // English culture.
        string s = string.Format("{0:N0}", v);
        if (m_currentValueText.text != s)
        {
            m_currentValueText.text = s;
        }

        m_previousCurrentState = v;
    }

    private void SetMaxValue(float v)
    {
        // Arrows compare against the previous max, which also starts at 0.
        if (m_previousMaxValue < v)
        {
            m_maxStateChangeArrows.SetArrow(ChangeValueArrow.ArrowType.UP);
        }
        else if (m_previousMaxValue > v)
        {
            m_maxStateChangeArrows.SetArrow(ChangeValueArrow.ArrowType.DOWN);
        }

        m_maxValueText.text = string.Format("{0:N0}", v);

        m_previousMaxValue = v;
    }

    /// <summary>
    /// Both states share this handler, so the event's name decides which label to refresh.
    /// </summary>
    private void OnStateChanged(State s)
    {
        if (s.Name == m_state)
        {
            SetCurrentValue(s.Value);
        }
        else if (s.Name == ("max_" + m_state))
        {
            SetMaxValue(s.Value);
        }
    }
}
