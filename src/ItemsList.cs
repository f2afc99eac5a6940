/*
 * Lists the items the player holds. Awake creates one hidden element for every visible item with
 * an empty category and shows those with a positive count. Afterward, each element's count changes
 * show or hide it. Whenever visibility changes, the shown elements get alternating border colors
 * starting with the first color, and a placeholder appears only while none is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Items list.
/// </summary>
public class ItemsList : MonoBehaviour
{
    [SerializeField] private Color m_color1;
    [SerializeField] private Color m_color2;
    [SerializeField] private ItemElement m_itemElementPrefab;
    [SerializeField] private RectTransform m_itemsParent;
    [SerializeField] private GameObject m_noItemsText;
    private readonly List<ItemElement> m_allItemsElements = new List<ItemElement>();
    private void Awake()
    {
        InitAllItems();
    }
    private void InitAllItems()
    {
        bool color = true;
        foreach (KeyValuePair<string, Entity> item in GameData.Items)
        {
            Entity e = item.Value;
            if (!e.IsVisible)
            {
                continue;
            }
            // The cast requires every entry in GameData.Items to be an Item.
            if (((Item)e).Category != string.Empty)
            {
                continue;
            }

            ItemElement newListElement = Instantiate(m_itemElementPrefab);
            newListElement.transform.SetParent(m_itemsParent);
            newListElement.transform.localScale = Vector3.one;
            newListElement.transform.localPosition = Vector3.zero;
            newListElement.name = e.ID;
            newListElement.gameObject.SetActive(false);
            newListElement.CurrentEntity = e;

            // Initial colors follow all visible items; UpdateColorsAndNoItemsText reassigns them
            // over shown ones only.
            newListElement.SetBorderColor(color ? m_color1 : m_color2);

            m_allItemsElements.Add(newListElement);
            newListElement.OnElementStateChanged += OnElementStateUpdate;
            // If no item starts with a positive count, the recolor is never called here, so the
            // placeholder keeps its scene state until a count changes.
            if (item.Value.States["count"].Value > 0)
            {
                newListElement.gameObject.SetActive(true);
                UpdateColorsAndNoItemsText();
            }

            color = !color;
        }
    }

    private void UpdateColorsAndNoItemsText()
    {
        // Colors alternate over shown elements only: with elements A, B and C where B is hidden, A
        // gets the first color and C the second.
        bool color = true;
        bool hasActiveChilds = false;
        foreach (ItemElement e in m_allItemsElements)
        {
            if (e.gameObject.activeSelf)
            {
                e.SetBorderColor(color ? m_color1 : m_color2);
                color = !color;
                hasActiveChilds = true;
            }
        }
        if (!hasActiveChilds)
        {
            if (!m_noItemsText.activeSelf)
            {
                m_noItemsText.SetActive(true);
            }
        }
        else
        {
            if (m_noItemsText.activeSelf)
            {
                m_noItemsText.SetActive(false);
            }
        }
    }

    private void OnElementStateUpdate(State s, EntityElement e)
    {
        if (s.Name == "count")
        {
            // Only the zero-to-positive and positive-to-zero transitions act: 3 to 0 hides the
            // element, 0 to 2 shows it, and 2 to 5 changes nothing.
            if (e.gameObject.activeSelf && s.Value == 0)
            {
                e.gameObject.SetActive(false);
                UpdateColorsAndNoItemsText();
            }
            else if (!e.gameObject.activeSelf && s.Value > 0)
            {
                e.gameObject.SetActive(true);
                UpdateColorsAndNoItemsText();
            }
        }
    }
}
