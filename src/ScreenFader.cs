/*
 * Singleton full-screen overlay that fades its CanvasGroup in and out by coroutine while pausing
 * and unpausing the game. FadeIn and FadeOut are guarded by m_faderEnabled, so repeated calls in
 * the same state do nothing, and each starts its fade after stopping any running one. While shown,
 * the overlay blocks raycasts, and a resize refreshes the background image.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class ScreenFader : MonoBehaviourSingleton<ScreenFader>
{
	private CanvasGroup m_canvasGroup;
    public BackgroundImage m_backgroundImg;

    public FaderMask Mask;

    private bool m_faderEnabled = false;
    /// <summary>
    /// Counts FadeIn calls; FadeOut shows an interstitial when the count is a multiple of 7, e.g.
    /// after the 7th or 14th showing.
    /// </summary>
    private int m_showCounter = 0;

    [SerializeField]
    private float m_fadeInSpeed = 1f;

    void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_canvasGroup.alpha = 0f;
        m_canvasGroup.blocksRaycasts = false;
        Mask = GetComponentInChildren<FaderMask>(true);
    }

    public void FadeIn()
    {
        if (m_faderEnabled)
        {
            return;
        }
        StopAllCoroutines();
        m_backgroundImg.UpdateImage(false);
        StartCoroutine(FadeInEnumerator());
        Mask.DisableMask();
        GameController.Instance.Pause();
        m_canvasGroup.blocksRaycasts = true;
        m_faderEnabled = true;
        m_showCounter++;
    }

    public void FadeOut()
    {
        if (!m_faderEnabled)
        {
            return;
        }
        if(m_showCounter % 7 == 0)
        {
            AdController.Instance.ShowInterstitial();
        }
        StopAllCoroutines();
        StartCoroutine(FadeOutEnumerator());
        GameController.Instance.UnPause();
        m_canvasGroup.blocksRaycasts = false;
        m_faderEnabled = false;
    }

    private IEnumerator FadeInEnumerator()
    {
        if (m_canvasGroup != null)
        {
            while (m_canvasGroup.alpha < 1f)
            {
                // Steps are per frame, not per time: at speed 1 alpha rises 0.05 a frame, taking
                // 20 frames from 0.
                m_canvasGroup.alpha += 0.05f * m_fadeInSpeed;
                yield return null;
            }
            m_canvasGroup.alpha = 1f;
        }
    }

    private IEnumerator FadeOutEnumerator()
    {
        while (m_canvasGroup.alpha > 0f)
        {
            m_canvasGroup.alpha -= 0.05f * m_fadeInSpeed;
            yield return null;
        }
        m_canvasGroup.alpha = 0f;
    }

    void OnRectTransformDimensionsChange()
    {
        if (m_faderEnabled)
        {
            // Hides the overlay during the image refresh, then restores the previous alpha.
            float a = m_canvasGroup.alpha;
            m_canvasGroup.alpha = 0f;
            m_backgroundImg.UpdateImage(true);
            m_canvasGroup.alpha = a;
        }
        else
        {
            m_backgroundImg.Clear();
        }
    }

    public void Update()
    {
    }
}
