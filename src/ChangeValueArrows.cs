/*
 * Plays an up or down arrow animation. It reuses a pooled arrow of that type that is currently
 * inactive, or instantiates one from the matching prefab. Nothing happens while this object is
 * inactive in the hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeValueArrows : MonoBehaviour {
    [SerializeField] private ChangeValueArrow m_arrowUp;
    [SerializeField] private ChangeValueArrow m_arrowDown;

    private List<ChangeValueArrow> m_arrowsPool = new List<ChangeValueArrow>();

    private void Awake() {
    }

    public void SetArrow(ChangeValueArrow.ArrowType t) {
        if (gameObject.activeInHierarchy) {
            ChangeValueArrow arrow = m_arrowsPool.Find(a => !a.gameObject.activeSelf && a.Type == t);
            if (arrow == null) {
                arrow = Instantiate(t == ChangeValueArrow.ArrowType.UP ? m_arrowUp : m_arrowDown);
                arrow.transform.SetParent(transform, false);
                // Setting Type keeps pool lookups matching even if the prefab's own Type differs.
                arrow.Type = t;
                m_arrowsPool.Add(arrow);
            }

            arrow.Play();
        }
    }
}
