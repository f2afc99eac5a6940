using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// A plain text pop-up from NotificationCenter's pool: SetText shows the given text, it fades in,
/// stays, fades out and then deactivates itself, which hands it back to the pool.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CommonNotification : MonoBehaviour
{
    private CanvasGroup m_canvasGroup;
    [SerializeField] private TextMeshProUGUI m_text;
    [SerializeField] private float m_fadeInSpeed = 1f;
    [SerializeField] private float m_fadeOutSpeed = 1f;
    [SerializeField] private float m_fadeOutDelay = 3f;

    private void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_canvasGroup.alpha = 0f;
    }

    private void OnEnable()
    {
        // Every activation from the pool starts a fresh fade from invisible.
        m_canvasGroup.alpha = 0f;
        StartCoroutine(Fade());
    }

    /// <summary>
    /// The text is shown as given; callers pass it already localized.
    /// </summary>
    public void SetText(string text)
    {
        m_text.text = text;
    }

    private IEnumerator Fade()
    {
        // Alpha rises by 0.05 * speed per frame, as EventNotification does.
        while (m_canvasGroup.alpha < 1f)
        {
            m_canvasGroup.alpha = Mathf.Min(1f, m_canvasGroup.alpha + 0.05f * m_fadeInSpeed);
            yield return null;
        }

        yield return new WaitForSeconds(m_fadeOutDelay);

        while (m_canvasGroup.alpha > 0f)
        {
            m_canvasGroup.alpha = Mathf.Max(0f, m_canvasGroup.alpha - 0.05f * m_fadeOutSpeed);
            yield return null;
        }

        // Inactive again, so NotificationCenter reuses it for the next text.
        gameObject.SetActive(false);
    }
}
