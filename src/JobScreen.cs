/*
 * Lists every job from GameData as a row with a single border colour, showing only jobs whose
 * "count" state is above zero. Each row reports its state changes to OnElementStateUpdate. That
 * method hides a row when its count reaches zero, shows it when the count turns positive, and
 * keeps the empty-list text in step.
 */
#pragma warning disable 0649  //Field is never assigned to, and will always have its default value null

using System.Collections.Generic;
using UnityEngine;

public class JobScreen : MonoBehaviour
{
    [SerializeField]
    private Color             m_color;
    [SerializeField]
    private GameObject m_noItemsText;
    [SerializeField]
    private RectTransform     m_parent;
    [SerializeField]
    private EntityElement     m_elementPrefab;

    /// <summary>
    /// Kept so that, when a row hides, the code can check whether any other row is still visible.
    /// </summary>
    private readonly List<EntityElement> m_allElements = new List<EntityElement>();

    #region MonoBehaviour callbacks
    void Awake()
    {
        InitAll();
    }
    #endregion

    private void InitAll()
    {
        foreach (var v in GameData.Jobs)
        {
            Entity entity = v.Value;

            EntityElement element = Instantiate(m_elementPrefab);
            element.transform.SetParent(m_parent);
            element.transform.localScale = Vector3.one;
            element.transform.localPosition = Vector3.zero;
            element.name = entity.ID;
            element.gameObject.SetActive(false);
            element.CurrentEntity = entity;
            element.SetBorderColor(m_color);
            element.OnElementStateChanged += OnElementStateUpdate;


            // Only ever hides the empty text. If no job has a positive count, the text keeps the
            // state set in the scene.
            if (v.Value.States["count"].Value > 0)
            {
                element.gameObject.SetActive(true);
                m_noItemsText.SetActive(false);
            }

            m_allElements.Add(element);
        }
    }

    /// <summary>
    /// The empty text is shown when a row hides and no other row is still visible.
    /// </summary>
    private void OnElementStateUpdate(State s,EntityElement e)
    {

        if (s.Name == "count")
        {
            if (e.gameObject.activeSelf && s.Value == 0)
            {
                e.gameObject.SetActive(false);
                // The row is already inactive when Exists runs, so it does not count toward
                // keeping the list non-empty.
                m_noItemsText.SetActive(!m_allElements.Exists(a => a.gameObject.activeSelf));
            }
            else if (!e.gameObject.activeSelf && s.Value > 0)
            {
                e.gameObject.SetActive(true);
                // Any row becoming visible means the list is not empty, so no scan is needed.
                m_noItemsText.SetActive(false);
            }
        }
    }
}
