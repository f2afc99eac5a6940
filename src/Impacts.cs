/*
 * Keeps one icon per running impact. At Start it subscribes to every impact in GameData.Impacts
 * and builds icons for those already running. Later duration additions create an icon when none
 * exists for that ID, and impact ends destroy it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Impacts : MonoBehaviourSingleton<Impacts>
{
    public ImpactIcon PositivePrefab;
    public ImpactIcon NegativePrefab;
    public Transform Parent;
    public ImpactInfo ImpactInfo;
    private List<ImpactIcon> m_list = new List<ImpactIcon>();
    private void Start()
    {
        foreach (var item in GameData.Impacts)
        {
            item.Value.OnImpactDurationAdd += OnImpactDurationAdd;
            item.Value.OnImpactEnd += OnImpactEnd;
            if (item.Value.DurationLeft > 0)
            {
                // Impacts with time left at start go through the same path as a fresh duration
                // add.
                OnImpactDurationAdd(item.Value);
            }
        }
    }
    private void OnImpactEnd(Impact impact)
    {
        ImpactIcon icon = m_list.Find(a=>a.GetImpact().ID == impact.ID);
        if (icon != null)
        {
            m_list.Remove(icon);
            Destroy(icon.gameObject);
        }
    }
    private void OnImpactDurationAdd(Impact impact)
    {
        // Icons are matched by impact ID, so repeated additions to a running impact create no
        // second icon.
        if (m_list.Find(a=>a.GetImpact().ID == impact.ID) == null)
        {
            ImpactIcon icon = null;
            if (impact.Type == Impact.ImpactType.positive)
            {
                icon = Instantiate(PositivePrefab, Parent, false);
            }
            else if (impact.Type == Impact.ImpactType.negative)
            {
                icon = Instantiate(NegativePrefab, Parent, false);
            }
            if (icon != null)
            {
                icon.SetImpact(impact);
                m_list.Add(icon);
            }
        }
    }
}
