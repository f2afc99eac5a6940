/*
 * Switches between the Category children found on Awake, which are appended to any inspector
 * entries. SetCurrentCategory enables the one whose object name matches case-insensitively and
 * disables the rest, calling each only when its state changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Categories : MonoBehaviour {
    [SerializeField] private List<Category> m_categories = new List<Category>();

    private void Awake() {
        foreach (Category category in GetComponentsInChildren(typeof(Category))) {
            m_categories.Add(category);
        }
    }

    public void SetCurrentCategory(string name) {
        foreach (Category category in m_categories) {
            if (category.gameObject.name.ToLower() == name.ToLower()) {
                if (!category.CategoryEnabled) {
                    category.Enable();
                }
            } else if (category.CategoryEnabled) {
                category.Disable();
            }
        }
    }
}
