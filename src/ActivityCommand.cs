/*
 * Turns an activity command (add, remove, level up, set level, or change one state value) into
 * requirement checks and into changes on the player's activities, and reverses them on undo.
 * InitRequirement picks requirements by command type. DoCommand applies add and remove count times
 * but level changes once. UndoCommand mirrors DoCommand. Activities are looked up through the
 * Player singleton, and a missing activity or state is logged and skipped.
 */
using UnityEngine;

/// <summary>
/// activity state change command
/// change the specific state value of a activity
/// [activity]/add activity/[id] 
/// [activity]/remove activity/[id] 
/// [activity]/levelup activity/[id] 
/// [activity]/[state]/change activity/[id]/[state] -> arg0= (value > 0) or (value < 0)
/// </summary>
public class ActivityCommand : EntityCommand
{
    #region Constructor
    public ActivityCommand(EntityCommandType commandType, string activityID,string state="",GameExpression exp=null) : base(commandType, activityID,state,exp) 
    {

    }
    #endregion

    #region Override Functions
    /// <summary>
    /// Called by the base class to register requirements for the command type; Change and SetLevel
    /// build expression text that embeds the value expression's own text.
    /// </summary>
    protected override void InitRequirement()
    {
        switch (CommandType)
        {
            case EntityCommandType.Change:
                // A negative change adds a check that the negated current state is at most the
                // expression; with expression text -5 it reads -1 * activity.id.state<=-5, which
                // holds only while the state is 5 or more, so one subtraction of 5 leaves it at
                // zero or above.
                if (this.Value < 0)
                {
                    AddRequirement(new Requirement("-1 * activity." + ID + "." + State + "<=" + GameExpressionValue.ExpressionString));
                }
                AddRequirement(new ActivityRequirement   (ID, "exist"));
                break;
            case EntityCommandType.Add:
                AddRequirement(new ActivityRequirement   (ID, "add"));
                break;
            case EntityCommandType.Remove:
                AddRequirement(new ActivityRequirement   (ID, "remove"));
                break;
            case EntityCommandType.LevelUp:
                AddRequirement(new ActivityRequirement   (ID, "levelup"));
                break;
            case EntityCommandType.SetLevel:
                // SetLevel is allowed only when the activity's max_level is at least the requested
                // level expression.
                AddRequirement(new Requirement("activity." + ID + ".max_level>=" + GameExpressionValue.ExpressionString));
                break;
        }
    }

    protected override void DoCommand(int count)
    {
        switch (CommandType)
        {
            case EntityCommandType.Add:
                // Add and Remove repeat once per count, so a count of 3 adds or removes the
                // activity three times.
                for (int i = 0; i < count; i++)
                {
                    Player.Instance.AddActivity(ID);
                }
                break;
            case EntityCommandType.Remove:
                for (int i = 0; i < count; i++)
                {
                    Player.Instance.RemoveActivity(ID);
                }
                break;
            default:
                // An activity the player lacks ends the command quietly, while a key that maps to
                // null is logged as an error.
                if (Player.Instance.Activities.ContainsKey(ID) == false)
                {
                    return;
                }
                Activity a = Player.Instance.Activities[ID];
                if (a == null)
                {
                    Debug.LogError(string.Format("Player doesn't have activity: {0}", ID));
                    return;
                }
                if (CommandType == EntityCommandType.LevelUp)
                {
                    if (a.IsMaxLevel())
                    {
                        Debug.LogError(string.Format("{0} activity level already max", ID));
                        return;
                    }
                    a.LevelUp();
                }else if (CommandType == EntityCommandType.SetLevel)
                {
                    // Value is compared as a float before it is truncated, so a value of 2.9 with
                    // max level 3 passes and sets level 2.
                    if (a.MaxLevel() < Value)
                    {
                        Debug.LogError(string.Format("{0} can't set level {1}", ID, Value));
                        return;
                    }
                    a.SetLevel((int)Value, false);
                    // Experience is set to the chosen level entry's requireExperience, so it
                    // follows a direct level jump.
                    a.Experience = a.Levels[(int)Value].requireExperience;
                }
                else
                {
                    State s = a.GetState(State);
                    if (s == null)
                    {
                        Debug.LogError(string.Format("Activity {0} doesn't have state: {1}", ID, State));
                        return;
                    }
                    // Change applies Calc, inherited from the base command, to the state's current
                    // value with the count.
                    s.Value = Calc(s.Value, count);
                }
                break;
        }
    }

    protected override void UndoCommand(int count)
    {
        switch (CommandType)
        {
            // Undo swaps add and remove, each repeated count times.
            case EntityCommandType.Add:
                for (int i = 0; i < count; i++)
                {
                    Player.Instance.RemoveActivity(ID);
                }
                break;
            case EntityCommandType.Remove:
                for (int i = 0; i < count; i++)
                {
                    Player.Instance.AddActivity(ID);
                }
                break;
            default:
                Activity a = Player.Instance.GetActivity(ID);
                if (a == null)
                {
                    Debug.LogError(string.Format("Player doesn't have acitivity: {0}", ID));
                    return;
                }
                // A single LevelDown reverses the single LevelUp that DoCommand makes.
                if (CommandType == EntityCommandType.LevelUp)
                {
                    a.LevelDown();
                }
                else
                {
                    State s = a.GetState(State);
                    if (s == null)
                    {
                        Debug.LogError(string.Format("Activity {0} doesn't have state: {1}", ID, State));
                        return;
                    }
                    // Set-style commands overwrite the value without keeping the old one, so there
                    // is nothing to restore and undo is refused; the state lookup runs first, so a
                    // missing state is reported before this.
                    if (CommandType == EntityCommandType.Set
                        || CommandType == EntityCommandType.SetPercent
                        || CommandType == EntityCommandType.SetLevel)
                    {
                        Debug.LogWarning("Command cannot be undo");
                        return;
                    }
                    // Passes true as Calc's third argument, the only difference from the call in
                    // DoCommand.
                    s.Value = Calc(s.Value, count, true);
                }
                break;
        }
    }
    #endregion
}
