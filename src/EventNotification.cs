/*
 * Shows a short toast that fades in, stays for a delay, fades out and then deactivates itself.
 * Enabling the object starts FadeIn, which chains FadeOut, and Update turns the object off once
 * the canvas group's alpha is exactly zero. The text setters also rename the object after the text
 * IDs.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class EventNotification : MonoBehaviour
{
    private CanvasGroup m_canvasGroup;
    [SerializeField] private TextMeshProUGUI m_text;
    [SerializeField] private Image m_leftBorder;
    [SerializeField] private Image m_rightBorder;
    [SerializeField] private float m_fadeInSpeed = 1f;
    [SerializeField] private float m_fadeOutSpeed = 1f;
    [SerializeField] private float m_fadeOutDelay = 3f;
    private void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        // It starts transparent because each fade adds or removes 0.05 times its speed per frame,
        // so at speed 1 a full fade takes 20 frames.
        m_canvasGroup.alpha = 0f;
    }
    private void OnEnable()
    {
        // The coroutine runs its first step right here, raising alpha above zero before Update can
        // see it at zero and deactivate the object.
        StartCoroutine(FadeIn());
    }
    private void SetEventsScreen(bool r)
    {
        if (r)
        {
            GameScreens.Instance.SetScreen("events");
            GameController.Instance.Pause();
            m_canvasGroup.alpha = 0f;
        }
    }
    public void SetText(string id1, string id2)
    {
        m_text.text = LanguageController.GetStringByID(id1).ToUpper() + LanguageController.GetStringByID(id2).ToUpper();
        gameObject.name = id1 + "_" + id2;
    }
    public void SetText(string id)
    {
        m_text.text = LanguageController.GetStringByID(id).ToUpper();
        gameObject.name = id;
    }
    public void SetColor(Color c)
    {
        m_leftBorder.color = m_rightBorder.color = c;
    }
    private IEnumerator FadeIn()
    {
        while (m_canvasGroup.alpha < 1f)
        {
            m_canvasGroup.alpha += 0.05f * m_fadeInSpeed;
            yield return null;
        }
        StartCoroutine(FadeOut());
    }
    private IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(m_fadeOutDelay);
        while (m_canvasGroup.alpha > 0f)
        {
            m_canvasGroup.alpha -= 0.05f * m_fadeOutSpeed;
            yield return null;
        }
    }
    public void Update()
    {
        if (m_canvasGroup.alpha == 0f && gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }
}
