using UnityEngine;

public class ChangeValueArrow : MonoBehaviour {
    private Animator m_animator;
    private bool m_played;

    public ArrowType Type;

    public enum ArrowType {
        UP,
        DOWN
    }

    /// <summary>
    /// Needs an Animator on the same object; without one, Play fails.
    /// </summary>
    private void Awake() {
        m_animator = GetComponent<Animator>();
    }

    /// <summary>
    /// The arrow begins hidden unless Play has already shown it; Play shows it and starts its
    /// animation.
    /// </summary>
    private void Start() {
        if (!m_played)
            gameObject.SetActive(false);
    }

    public void Play() {
        m_played = true;
        gameObject.SetActive(true);
        switch (Type) {
            case ArrowType.UP:
                m_animator.SetTrigger("up");
                break;
            case ArrowType.DOWN:
                m_animator.SetTrigger("down");
                break;
        }
    }

    public void Disable() {
        m_animator.StopPlayback();
        gameObject.SetActive(false);
    }
}
