/*
 * Icon for one active impact. It tracks the impact's remaining duration to speed its animation up
 * as the impact nears its end. While pressed it shows the shared impact info panel, and it hides
 * the panel on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Button))]
public class ImpactIcon : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private Impact m_impact;
    private Animator m_animator;
    private Button m_button;
    [SerializeField] private ImpactInfo m_info;
    private void Awake()
    {
        m_animator = GetComponent<Animator>();
        m_button = GetComponent<Button>();
        m_button.onClick.AddListener(OnClick);
    }
    private void OnClick()
    {

    }
    public Impact GetImpact()
    {
        return m_impact;
    }
    public void SetImpact(Impact i)
    {
        // A null impact is ignored and leaves any earlier one in place.
        if (i != null)
        {
            m_impact = i;
            m_impact.GetState("duration_left").OnStateChanged += OnStateChanged;
        }
    }
    private void OnDestroy()
    {
        if (m_impact != null)
            m_impact.GetState("duration_left").OnStateChanged -= OnStateChanged;
    }
    private void OnStateChanged(State state)
    {
        if (m_impact == null || m_animator == null)
        {
            return;
        }
        float durationLeft = state.Value;
        if (durationLeft > 0f)
        {
            // Speed runs from 0.2 at full duration to 3 near the end: with duration 10, a
            // remaining 10 gives 0.2, 5 gives 1.6 and 1 gives 2.72. At zero the last speed is
            // kept.
            float p = durationLeft / m_impact.Duration;
            float speed = Mathf.Lerp(3f, 0.2f, p);
            m_animator.SetFloat("speed", speed);
        }
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        Impacts.Instance.ImpactInfo.SetInfo(m_impact);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        Impacts.Instance.ImpactInfo.Hide();
    }
}
