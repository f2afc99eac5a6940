/*
 * Builds one row per visible objective in GameData, striped in two alternating border colours.
 * Only open or achieved objectives start shown, and open objectives that are not yet achieved are
 * moved to the front. Each frame, Update shows the empty-list text when no row is active and hides
 * it otherwise. Rows show and hide themselves through their own objective events.
 */
#pragma warning disable 0649  //Field is never assigned to, and will always have its default value null

using System.Collections.Generic;
using UnityEngine;

public class ObjectivesList : MonoBehaviour
{
    [SerializeField]
    private Color					  m_color1;
    [SerializeField]
    private Color					  m_color2;
    [SerializeField]
    private ObjectiveElement          m_elementPrefab;
    [SerializeField]
    private GameObject                m_noItemsText;
    [SerializeField]
    private RectTransform             m_parent;

    private readonly List<ObjectiveElement> m_allElements = new List<ObjectiveElement>();

    #region MonoBehaviour callbacks
    void Awake()
    {
        InitAll();
    }

    /// <summary>
    /// Polls every frame instead of reacting to events, and stops scanning at the first active row.
    /// </summary>
    void Update()
    {
        bool alive = false;
        foreach(ObjectiveElement element in m_allElements)
        {
            if(element.gameObject.activeSelf)
            {
                alive = true;
                break;
            }
        }

        if(alive == true && m_noItemsText.gameObject.activeSelf)
        {
            m_noItemsText.gameObject.SetActive(false);
        }
        else if (alive == false && !m_noItemsText.gameObject.activeSelf)
        {
            m_noItemsText.gameObject.SetActive(true);
        }
    }
    #endregion

    private void InitAll()
    {
        bool odd = true;

        foreach (var v in GameData.Objectives)
        {
            Objective objective = v.Value;

            if (!v.Value.IsVisible)
                continue;

            var element = Instantiate(m_elementPrefab);
            // The objective is assigned before parenting, so the row's own setup runs first. The
            // SetActive call below then overrides visibility based on Achieved and Open.
            element.CurrentObjective = objective;
            element.transform.SetParent(m_parent);
            element.transform.localScale = Vector3.one;
            element.transform.localPosition = Vector3.zero;

            element.name = objective.ID;

            element.gameObject.SetActive(element.CurrentObjective.Achieved || element.CurrentObjective.Open);
            // Each open, unachieved row moves to the first position as it is created, so later
            // ones end up above earlier ones.
            if(!element.CurrentObjective.Achieved && element.CurrentObjective.Open)
            {
                element.transform.SetAsFirstSibling();
            }
            // Parity counts every visible objective, including rows that start hidden, so two
            // shown rows can share a colour.
            element.SetBorderColor(odd ? m_color1 : m_color2);
            m_allElements.Add(element);

            odd = !odd;
        }
    }

    private void UpdateColorsAndNoItemsText()
    {
        bool odd = true;
        bool alive = false;
        foreach (ObjectiveElement element in m_allElements)
        {
            if (!element.CurrentObjective.Achieved && element.CurrentObjective.Open)
            {
                element.transform.SetAsFirstSibling();
                Debug.Log("aaa");

            }
            if (element.gameObject.activeSelf == true)
            {
                element.SetBorderColor(odd ? m_color1 : m_color2);
                odd = !odd;
                alive = true;
            }
        }

        if (alive == false && !m_noItemsText.activeSelf)
        {
            m_noItemsText.SetActive(true);
        }
        else if (alive == true && m_noItemsText.activeSelf)
        {
            m_noItemsText.SetActive(false);
        }
    }
}
