/*
 * Pausing fades the screen in and shows an unpause button, and unpausing fades it out and hides
 * the button. When the application itself is paused and GameController does not report the game as
 * paused, the menu pauses on its own.
 */
#pragma warning disable 0649  //Field is never assigned to, and will always have its default value null

using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    [SerializeField]
    private Button      m_unpauseButton;

    #region MonoBehaviour callbacks
    void Start()
    {
        m_unpauseButton.gameObject.SetActive(false);
    }
    #endregion

    public void Pause()
    {
        ScreenFader.Instance.FadeIn();
        m_unpauseButton.gameObject.SetActive(true);
    }

    public void UnPause()
    {
        ScreenFader.Instance.FadeOut();
        m_unpauseButton.gameObject.SetActive(false);
    }

    private void OnApplicationPause(bool p)
    {
        // Only the pause direction is handled, so resuming the application leaves the menu paused
        // until UnPause is called.
        if(p == true && !GameController.Instance.IsPaused())
        {
            Pause();
        }
    }

}
