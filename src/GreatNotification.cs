/*
 * Shows a full popup with text, a tinted background, a sound, particles and a share button.
 * Enabling it starts a coroutine that waits a few frames and then waits until the game is neither
 * paused nor loading. After that it plays the sound, fades the screen in and starts the particles.
 * Closing fades the screen out, and disabling stops the particles.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Great notification.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class GreatNotification : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_text;
    [SerializeField] private Image m_backgroundImage;
    private AudioSource m_audioSource;
    public FacebookShare FacebookShareButton;
    private List<ParticleSystem> m_particles = new List<ParticleSystem>();
    private void Awake()
    {
        foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
        {
            m_particles.Add(p);
        }
        m_audioSource = GetComponent<AudioSource>();
    }
    public void CloseNotification()
    {
        ScreenFader.Instance.FadeOut();
        // Deactivating the object also stops a running Enable coroutine, and OnDisable stops the
        // particles.
        gameObject.SetActive(false);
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
        m_backgroundImage.color = c;
    }
    private void OnEnable()
    {
        StartCoroutine(Enable());
    }
    private IEnumerator Enable()
    {
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        while (GameController.Instance.IsPaused() || SaveGameSystem.Instance.IsLoading)
        {
            // Polling uses unscaled real time, so the two-second waits still elapse whatever
            // Time.timeScale is.
            yield return new WaitForSecondsRealtime(2f);
        }
        if (SwitchSound.AllowSounds)
        {
            m_audioSource.Play();
        }

        // The share button receives the already localised and uppercased text shown in the popup.
        FacebookShareButton.SetText(m_text.text);
        FacebookShareButton.gameObject.SetActive(true);

        ScreenFader.Instance.FadeIn();
        ShowParticles(true);
        yield return null;
    }
    private void OnDisable()
    {
        ShowParticles(false);
    }
    private void ShowParticles(bool show)
    {
        if (show)
        {
            foreach (ParticleSystem p in m_particles)
            {
                // Stopping before playing restarts each system from its start, even if it was
                // still running.
                p.Stop();
                p.Play();
            }
        }
        else
        {
            foreach (ParticleSystem p in m_particles)
            {
                p.Stop();
            }
        }
    }
}
