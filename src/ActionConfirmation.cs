/*
 * Shows one shared yes/no dialog through the static Confirm call, which stores both callbacks and
 * opens the instance registered in Awake. Either button runs its callback if one is set, then
 * closes the dialog: both callbacks are cleared, the children are hidden and the screen fades out.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

public class ActionConfirmation : MonoBehaviour {
    private static UnityAction m_yesAction = null;
    private static UnityAction m_noAction = null;
    private static ActionConfirmation m_instance;

    private void Awake() {
        m_instance = this;
    }

    public void YesButtonClick() {
        if (m_yesAction != null) {
            m_yesAction();
        }

        m_instance.Close();
    }

    public void NoButtonClick() {
        if (m_noAction != null) {
            m_noAction();
        }

        m_instance.Close();
    }

    private void Open() {
        foreach (Transform t in transform) {
            t.gameObject.SetActive(true);
        }

        MonoBehaviourSingleton<ScreenFader>.Instance.FadeIn();
    }

    private void Close() {
        // Clearing both callbacks means each Confirm fires at most one of them.
        m_noAction = null;
        m_yesAction = null;
        foreach (Transform t in transform) {
            t.gameObject.SetActive(false);
        }

        MonoBehaviourSingleton<ScreenFader>.Instance.FadeOut();
    }

    public static void Confirm(UnityAction yes, UnityAction no) {
        m_yesAction = yes;
        m_noAction = no;
        m_instance.Open();
    }
}
