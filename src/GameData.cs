/*
 * Static registry of everything loaded from the JSON data: actions, entities split into items,
 * activities and jobs, objectives, events, impacts and player states. Tables are keyed by ID and
 * shared process-wide, so every caller sees the same objects. The getters return null for an
 * unknown ID, logging it in every case except GetItem.
 */
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

/// <summary>
/// GameData contains all data loaded from JSON
/// Might contains some global links between loaded data(for example Player might be available from any JSON)
/// </summary>
public class GameData
{
    private static readonly Dictionary<string, GameAction> m_actions = new Dictionary<string, GameAction>();
    private static readonly Dictionary<string, Entity> m_items = new Dictionary<string, Entity>();
    private static readonly Dictionary<string, Entity> m_activities = new Dictionary<string, Entity>();
    private static readonly Dictionary<string, Entity> m_jobs = new Dictionary<string, Entity>();
    private static readonly Dictionary<string, Objective> m_objectives = new Dictionary<string, Objective>();
    private static readonly Dictionary<string, GameEvent> m_events = new Dictionary<string, GameEvent>();
    private static readonly Dictionary<string, Impact> m_impacts = new Dictionary<string, Impact>();

    private static readonly List<State> m_playerStates = new List<State>();

    /// <summary>
    /// Empties the listed tables in place; the dictionary and list instances are kept, so
    /// references taken from the accessors still point at the live tables.
    /// </summary>
    public static void ClearData()
    {
        PlayerStates.Clear();
        Actions.Clear();
        Items.Clear();
        Activities.Clear();
        Jobs.Clear();
        Objectives.Clear();
        Events.Clear();
    }

    #region Accessors

    public static List<State> PlayerStates => m_playerStates;

    public static Dictionary<string, GameAction> Actions => m_actions;

    public static Dictionary<string, Entity> Items => m_items;

    public static Dictionary<string, Entity> Activities => m_activities;

    public static Dictionary<string, Entity> Jobs => m_jobs;

    public static Dictionary<string, Objective> Objectives => m_objectives;

    public static Dictionary<string, GameEvent> Events => m_events;

    public static Dictionary<string, Impact> Impacts => m_impacts;


    /// <summary>
    /// A missing name is logged and gives null, so callers must check before use.
    /// </summary>
    public static GameAction GetAction(string name)
    {
        if (Actions.ContainsKey(name))
            return Actions[name];

        Debug.Log("GameDatabase: Action " + name + " doesn't exist");
        return null;
    }

    #region Entities

    /// <summary>
    /// The as cast returns null when the stored entity is not an Item, so a wrong-typed entry looks
    /// the same as a missing one; unlike the other getters, no message is logged.
    /// </summary>
    public static Item GetItem(string id)
    {
        if (Items.ContainsKey(id))
            return Items[id] as Item;
        return null;
    }

    /// <summary>
    /// Activity and job lookups also use as casts, so an entry of another Entity type yields null,
    /// but only a missing ID is logged.
    /// </summary>
    public static Activity GetActivity(string id)
    {
        if (Activities.ContainsKey(id))
            return Activities[id] as Activity;

        Debug.Log("GameDatabase: Activity " + id + " doesn't exist");
        return null;
    }
    public static Job GetJob(string id)
    {
        if (Jobs.ContainsKey(id))
            return Jobs[id] as Job;

        Debug.Log("GameDatabase: Job " + id + " doesn't exist");
        return null;
    }

    #endregion

    public static Objective GetObjective(string id)
    {
        if (Objectives.ContainsKey(id))
            return Objectives[id];
        Debug.Log("GameDatabase: Objective " + id + " doesn't exist");

        return null;
    }

    /// <summary>
    /// EventCommand skips the event when this returns null.
    /// </summary>
    public static GameEvent GetEvent(string id)
    {
        if (Events.ContainsKey(id))
            return Events[id];

        Debug.Log("GameDatabase: GameEvent " + id + " doesn't exist");
        return null;
    }

    public static Impact GetImpact(string id)
    {
        if (Impacts.ContainsKey(id))
            return Impacts[id];

        Debug.Log("GameDatabase: Impact " + id + " doesn't exist");
        return null;
    }
    #endregion
}
