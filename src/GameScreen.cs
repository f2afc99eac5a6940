/*
 * Shows or hides one UI screen by setting its canvas group alpha and raycast blocking, firing an
 * animator trigger and toggling its direct children. Start applies the serialized flag. Enable and
 * Disable use components cached in Start, so they need Start to have run and an Animator on the
 * same object.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class GameScreen : MonoBehaviour
{
    private Animator m_animator;
    private CanvasGroup m_canvasGroup;
    [SerializeField] private bool m_screenEnabled;

    public bool ScreenEnabled
    {
        get
        {
            return m_screenEnabled;
        }
        set
        {
            m_screenEnabled = value;
        }
    }

    private void Start()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_animator = GetComponent<Animator>();

        if (ScreenEnabled)
        {
            m_canvasGroup.blocksRaycasts = true;
            m_canvasGroup.alpha = 1;
        }
        else 
        {
            m_canvasGroup.blocksRaycasts = false;
            m_canvasGroup.alpha = 0;
            // Disable here also fires the disable trigger and deactivates the children, so a
            // screen that starts off has its children inactive.
            Disable();
        }
    }

    public void Enable()
    {
        ScreenEnabled = true;
        m_canvasGroup.blocksRaycasts = true;
        m_canvasGroup.alpha = 1;
        m_animator.SetTrigger("EnableScreen");
        ActiveChilds();
    }

    public void Disable()
    {
        ScreenEnabled = false;
        m_canvasGroup.blocksRaycasts = false;
        m_canvasGroup.alpha = 0;
        m_animator.SetTrigger("DisableScreen");
        DeactiveChilds();
    }

    public void ActiveChilds()
    {
        // Only direct children are touched; grandchildren keep their own active flags.
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeSelf)
            {
                t.gameObject.SetActive(true);
            }
        }
    }
    
    public void DeactiveChilds()
    {
        foreach (Transform t in transform)
        {
            if (t.gameObject.activeSelf)
            {
                t.gameObject.SetActive(false);
            }
        }
    }
}
