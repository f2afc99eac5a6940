/*
 * Builds one list element per visible activity and shows only those whose count state is above
 * zero. Each element reports its own state changes: a count reaching zero hides it and a positive
 * count shows it. After each show or hide, border colors are reassigned alternately over the
 * active elements only. The no-items text is then shown exactly when none is active.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ActivitiesList : MonoBehaviour {
    private readonly List<EntityElement> m_allElements = new List<EntityElement>();

    [SerializeField] private Color m_color1;
    [SerializeField] private Color m_color2;

    [SerializeField] private EntityElement m_elementPrefab;
    [SerializeField] private GameObject m_noItemsText;

    [SerializeField] private RectTransform m_parent;

    private void Awake() {
        InitAll();
    }

    private void InitAll() {
        bool firstColor = true;
        foreach (KeyValuePair<string, Entity> pair in GameData.Activities) {
            Entity entity = pair.Value;
            if (!entity.IsVisible) {
                continue;
            }

            EntityElement element = Instantiate(m_elementPrefab);
            element.transform.SetParent(m_parent);
            element.transform.localScale = Vector3.one;
            element.transform.localPosition = Vector3.zero;
            element.name = entity.ID;
            element.gameObject.SetActive(false);
            element.CurrentEntity = entity;
            // This first alternation also counts hidden elements; UpdateColorsAndNoItemsText
            // redoes it over the active ones.
            element.SetBorderColor(firstColor ? m_color1 : m_color2);
            m_allElements.Add(element);
            element.OnElementStateChanged += OnElementStateUpdate;
            if (pair.Value.States["count"].Value > 0) {
                element.gameObject.SetActive(true);
                // The refresh runs only when an element is shown here, so if every count is zero
                // the no-items text keeps its scene state until a count changes.
                UpdateColorsAndNoItemsText();
            }

            firstColor = !firstColor;
        }
    }

    private void UpdateColorsAndNoItemsText() {
        bool firstColor = true;
        bool anyActive = false;
        foreach (EntityElement e in m_allElements) {
            if (e.gameObject.activeSelf) {
                e.SetBorderColor(firstColor ? m_color1 : m_color2);
                firstColor = !firstColor;
                anyActive = true;
            }
        }

        if (!anyActive && !m_noItemsText.activeSelf) {
            m_noItemsText.SetActive(true);
        } else if (anyActive && m_noItemsText.activeSelf) {
            m_noItemsText.SetActive(false);
        }
    }

    private void OnElementStateUpdate(State s, EntityElement e) {
        if (s.Name == "count") {
            // Acts only on transitions, hiding at exactly zero and showing above zero, so a
            // repeated value does not trigger a refresh.
            if (e.gameObject.activeSelf && s.Value == 0) {
                e.gameObject.SetActive(false);
                UpdateColorsAndNoItemsText();
            } else if (!e.gameObject.activeSelf && s.Value > 0) {
                e.gameObject.SetActive(true);
                UpdateColorsAndNoItemsText();
            }
        }
    }
}
