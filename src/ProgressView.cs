/*
 * Shows a temporary labelled progress indicator keyed by a string id, created on demand by Get
 * near the mouse position and kept in a static pool for lookup. Each frame, while AllowHide is
 * true, a hold delay counts down, then the CanvasGroup alpha fades out, and at zero alpha the view
 * leaves the pool and destroys itself. DelayHide resets the delay and restores full opacity, so
 * repeated calls keep a view visible. Views also push overlapping pool members below themselves
 * every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ProgressView : MonoBehaviour
{
    private string m_id;

    [SerializeField]
    private TextMeshProUGUI m_name;

    [SerializeField]
    private Image m_progress;

    [SerializeField]
    private TextMeshProUGUI m_progressText;

    [SerializeField]
    private CanvasGroup m_canvasGroup;

    [SerializeField]
    private Image m_border;

    [SerializeField]
    private Collider2D m_collider; 

    /// <summary>
    /// When false, Update holds the view fully opaque and the countdown pauses.
    /// </summary>
    public bool AllowHide { get; set; }

    public void Awake()
    {
        m_name.gameObject.SetActive(false);
    }

    public void OnEnable()
    {
        // Each enable clears the hold delay and restores full alpha.
        DelayHide(0f);
        AllowHide = true;
    }

    /// <summary>
    /// Shared by all views; Get searches it by id, and destruction or fade-out removes entries.
    /// </summary>
    private static List<ProgressView> m_viewsPool = new List<ProgressView>();

    private float m_hideDelay = 0f;

    private void OnDestroy()
    {
        m_viewsPool.Remove(this);
    }

    public void DelayHide(float value = 0f)
    {
        m_hideDelay = value;
        m_canvasGroup.alpha = 1f;
    }

    public void SetName(string s)
    {
        if(s == string.Empty && m_name.gameObject.activeSelf)
        {
            m_name.gameObject.SetActive(false);
        }else if(s != string.Empty && !m_name.gameObject.activeSelf)
        {
            m_name.gameObject.SetActive(true);
        }
        if (m_name.text != s)
        {
            m_name.text = s;
        }
    }

    public void SetText(string s)
    {
        if(m_progressText.text != s)
        {
            m_progressText.text = s;
        }
    }

    public void SetProgress(float p)
    {
        m_progress.fillAmount = p;
    }

    public void SetColor(Color c)
    {
        m_progress.color = c;
        Color cc = c;
        // The border takes the new color's RGB but keeps its own alpha.
        cc.a = m_border.color.a;
        m_border.color = cc;
    }

    void Update()
    {
        if (AllowHide)
        {
            if (m_hideDelay <= 0f)
            {
                // Alpha drops by one per second, so a fully opaque view fades in about one second
                // once the delay has elapsed.
                m_canvasGroup.alpha -= Time.deltaTime;
            }
            else
            {
                m_hideDelay -= Time.deltaTime;
            }
            if (m_canvasGroup.alpha <= 0f)
            {
                gameObject.SetActive(false);
                m_viewsPool.Remove(this);
                Destroy(gameObject);
                return;
            }
        }
        else
        {
            m_canvasGroup.alpha = 1f;
        }

        CheckViewOverlaps();
    }

    private void CheckViewOverlaps()
    {
        foreach(ProgressView item in m_viewsPool)
        {
            if(item == this)
            {
                continue;
            }
            RectTransform otherRect = item.transform as RectTransform;
            RectTransform ownRect = this.transform as RectTransform;
            // Skips pairs where the other view has zero width or this view has zero height.
            if(otherRect.rect.width == 0f || ownRect.rect.height == 0f)
            {
                continue;
            }
            if (RectOverlaps(otherRect, ownRect))
            {
                Vector3 currentPos = item.transform.localPosition;
                // Places the other view 1.07 times this view's height below this one; e.g. at y 50
                // with height 100, it moves to y -57.
                currentPos.y = ownRect.localPosition.y - ownRect.rect.height * 1.07f;
                item.transform.localPosition = currentPos;
            }
        }
    }

    private bool RectOverlaps(RectTransform rectTrans1, RectTransform rectTrans2)
    {
        Rect rect1 = new Rect(rectTrans1.localPosition.x, rectTrans1.localPosition.y, rectTrans1.rect.width, rectTrans1.rect.height);
        Rect rect2 = new Rect(rectTrans2.localPosition.x, rectTrans2.localPosition.y, rectTrans2.rect.width, rectTrans2.rect.height);
        
        return rect1.Overlaps(rect2);
    }

    public static ProgressView Get(string id, bool createNew = true)
    {
        ProgressView view = null;

        if(id == string.Empty)
        {
            return null;
        }

        view = m_viewsPool.Find((a) => a.m_id == id);

        if(view == null && createNew)
        {
            GameObject viewObject = Instantiate(Resources.Load("ProgressView")) as GameObject;
            view = viewObject.GetComponent<ProgressView>();
            view.gameObject.transform.SetParent(GameObject.Find("ProgressViews").transform, false);
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePos.z = 0f;
            // The new view appears 1.2 world units above the cursor.
            mousePos.y += 1.2f;
            view.transform.position = mousePos;
            view.m_id = id;
            m_viewsPool.Add(view);
        }

        return view;
    }
}
