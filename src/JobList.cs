/*
 * Builds one row per job and per visible "job"-category item from GameData, shows only rows whose
 * "count" state is above zero, and stripes them in two alternating border colours. Job rows are
 * created first, then item rows, all under one parent and in one list. Each row reports its state
 * changes to OnElementStateUpdate. That method hides or shows the row as its count moves between
 * zero and positive, then re-stripes the visible rows and toggles the empty-list text.
 */
#pragma warning disable 0649
using System.Collections.Generic;
using UnityEngine;

public class JobList : MonoBehaviour
{
    [SerializeField]
    private Color             m_color1;
    [SerializeField]
    private Color             m_color2;
    [SerializeField]
    private RectTransform     m_parent;
    [SerializeField]
    private ItemElement       m_itemElementPrefab;
    [SerializeField]
    private JobElement        m_jobElement;
    [SerializeField]
    private GameObject m_noItemsText;

   /// <summary>
   /// Holds job rows and then item rows in creation order, and re-striping walks them in this
   /// order, so the order decides which visible row gets the first colour.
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
        // Stripe parity here counts hidden rows too, so visible rows can repeat a colour until
        // UpdateColorsAndNoItemsText re-stripes only the active ones.
        bool odd = true;

        foreach (var v in GameData.Jobs)
        {
            Entity entity = v.Value;

            // Rows start inactive. In this loop the empty text is only ever hidden, never shown,
            // so its starting state comes from the scene.
            EntityElement element = Instantiate(m_jobElement);
            element.transform.SetParent(m_parent);
            element.transform.localScale = Vector3.one;
            element.transform.localPosition = Vector3.zero;
            element.name = entity.ID;
            element.gameObject.SetActive(false);
            element.CurrentEntity = entity;
            element.SetBorderColor(odd ? m_color1 : m_color2);
            element.OnElementStateChanged += OnElementStateUpdate;


            // A count above zero both shows the row and hides the empty text, so one stocked job
            // is enough to mark the list as non-empty.
            if (v.Value.States["count"].Value > 0)
            {
                element.gameObject.SetActive(true);
                m_noItemsText.SetActive(false);
            }

            m_allElements.Add(element);

            odd = !odd;
        }

        foreach (var v in GameData.Items)
        {
            Entity entity = v.Value;

            if (!entity.IsVisible)
                continue;

            // The cast throws if an entry in GameData.Items is not an Item.
            Item item = (Item)entity;

            if (item.Category != "job")
                continue;

            ItemElement element = Instantiate(m_itemElementPrefab);
            element.transform.SetParent(m_parent);
            element.transform.localScale = Vector3.one;
            element.transform.localPosition = Vector3.zero;
            element.name = entity.ID;
            element.gameObject.SetActive(false);
            element.CurrentEntity = entity;
            element.SetBorderColor(odd ? m_color1 : m_color2);
            m_allElements.Add(element);
            element.OnElementStateChanged += OnElementStateUpdate;


            if (v.Value.States["count"].Value > 0)
            {
                element.gameObject.SetActive(true);
                // Unlike the job loop, a visible item row re-stripes the whole list right away.
                // For example, with job rows A (hidden) and B (visible) before it, B gets colour 1
                // and this item gets colour 2.
                UpdateColorsAndNoItemsText();
            }

            odd = !odd;
        }
    }

    private void UpdateColorsAndNoItemsText()
    {
        // Parity advances only on active rows, so hidden rows no longer break the alternation:
        // three visible rows get colours 1, 2, 1.
        bool odd = true;
        bool alive = false;
        foreach (EntityElement element in m_allElements)
        {
            if (element.gameObject.activeSelf == true)
            {
                element.SetBorderColor(odd ? m_color1 : m_color2);
                odd = !odd;
                alive = true;
            }
        }

        // The empty text is switched only when its state actually has to change.
        if (alive == false && !m_noItemsText.activeSelf)
        {
            m_noItemsText.SetActive(true);
        }
        else if (alive == true && m_noItemsText.activeSelf)
        {
            m_noItemsText.SetActive(false);
        }
    }

    /// <summary>
    /// Only "count" changes move a row. An active row hides only when the value is exactly zero, a
    /// hidden row shows only when the value is above zero, and other state names are ignored.
    /// </summary>
    private void OnElementStateUpdate(State s, EntityElement e)
    {

        if (s.Name == "count")
        {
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
