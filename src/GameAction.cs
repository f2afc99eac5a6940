/*
 * Groups commands and requirements under an ID and category; Do runs every command only when both
 * the commands' own requirements and the action's requirements pass, then notifies OnAction
 * subscribers.
 */
using System.Collections.Generic;

/// <summary>
/// Main GameCore class for game events
/// </summary>
public class GameAction
{
    public delegate void OnActionDelegate(GameAction a);

    public OnActionDelegate OnAction;

    #region Construct/Init

    /// <summary>
    /// Both lists keep insertion order, and AddCommand and AddRequirement skip duplicates with a
    /// log message.
    /// </summary>
    private readonly List<Command> m_commands = new List<Command>();
    private readonly List<Requirement> m_requirements = new List<Requirement>();

    public GameAction(string id, string category, float delay = 0f)
    {
        ID = id;
        Category = category;
        Delay = delay;
    }

    public List<Command> Commands => m_commands;

    public List<Requirement> Requirements => m_requirements;

    public string ID { get; private set; }
    public string Category { get; private set; }

    public float Delay { get; private set; }

    #endregion

    #region Commands

    public void AddCommand(Command c)
    {
        if (!Commands.Contains(c))
            Commands.Add(c);
        else
            UnityEngine.Debug.Log("GameAction already have this Command");
    }

    #endregion

    #region Requirements

    public void AddRequirement(Requirement r)
    {
        if (!Requirements.Contains(r))
            Requirements.Add(r);
        else
            UnityEngine.Debug.Log("GameAction already have this requirement");
    }

    #endregion

    #region Logic

    /// <summary>
    /// Each command's requirement is checked for a count of 1; an empty list passes.
    /// </summary>
    public bool CheckCommandsRequirements()
    {
        foreach (var command in Commands)
        {
            if (!command.CheckRequirement(1))
                return false;
        }

        return true;
    }

    public bool CheckRequirements()
    {
        foreach (var requirement in Requirements)
        {
            if (!requirement.Check())
                return false;
        }

        return true;
    }

    /// <summary>
    /// Command requirements are checked before the action's own, and nothing runs unless both pass;
    /// OnAction is raised only after all commands have executed, so listeners never hear of a
    /// skipped action.
    /// </summary>
    public void Do()
    {
        if (!CheckCommandsRequirements() || !CheckRequirements())
            return;

        foreach (var command in Commands)
        {
            command.Execute();
        }

        OnAction?.Invoke(this);
    }

    #endregion

}
