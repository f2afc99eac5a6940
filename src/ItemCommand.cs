/*
 * Applies item changes to the player's inventory as entity commands and reverts them.
 * InitRequirement attaches the checks a command must pass, DoCommand carries it out and
 * UndoCommand reverses it, each switching on CommandType. Add and Remove repeat single AddItem or
 * RemoveItem calls, while the other types act on one owned item's level or on a named state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using LS3ServerLib;

public class ItemCommand : EntityCommand
{
    public ItemCommand(EntityCommandType commandType, string itemID, string state = "", GameExpression exp = null)
    : base(commandType, itemID, state, exp)
    {
    }

    protected override void InitRequirement()
    {

        // Set and SetPercent get no requirement here.
        switch (CommandType)
        {
            case EntityCommandType.Change:
                //Item will be remove
                if (Value < 0)
                {
                    // A negative change may not take more than the state holds: with a state of 5,
                    // a change of -3 passes (-5 <= -3) while -7 fails (-5 <= -7).
                    AddRequirement(new Requirement("-1 * item." + ID + "." + this.State + "<=" + GameExpressionValue.ExpressionString));
                }
                AddRequirement(new ItemRequirement(ID, "exist"));
                break;
            case EntityCommandType.Add:
                AddRequirement(new ItemRequirement(ID, "add"));
                break;
            case EntityCommandType.Remove:
                AddRequirement(new ItemRequirement(ID, "remove"));
                break;
            case EntityCommandType.LevelUp:
                AddRequirement(new ItemRequirement(ID, "levelup"));
                break;
            case EntityCommandType.SetLevel:
                // The target level given by the expression may not exceed the item's max_level.
                AddRequirement(new Requirement("item." + ID + ".max_level>=" + GameExpressionValue.ExpressionString));
                break;
        }
    }

    protected override void DoCommand(int count)
    {
        switch (CommandType)
        {
            case EntityCommandType.Add:
                // When an expression is set, its value converted with Convert.ToInt32 decides how
                // many items are added and count is ignored, so a value of 3 adds three items
                // whatever count is.
                if(GameExpressionValue != null)
                {
                    for (int i = 0; i < Convert.ToInt32(GameExpressionValue.Value); i++)
                    {
                        Player.Instance.AddItem(ID);
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        Player.Instance.AddItem(ID);
                    }
                }
                break;
            case EntityCommandType.Remove:
                if(GameExpressionValue != null)
                {
                    for (int i = 0; i < Convert.ToInt32(GameExpressionValue.Value); i++)
                    {
                        Player.Instance.RemoveItem(ID);
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        Player.Instance.RemoveItem(ID);
                    }
                }
                break;
            default:
                // An item the player never got is skipped silently, while a key mapped to null
                // logs an error.
                if (!Player.Instance.Items.ContainsKey(ID))
                {
                    return;
                }
                Item item = Player.Instance.Items[ID];
                if (item == null)
                {
                    Debug.LogErrorFormat("Player doesn't have item: {0}", ID);
                    return;
                }

                if (CommandType == EntityCommandType.LevelUp)
                {
                    // Levelling past the maximum is refused with an error and no change.
                    if (item.IsMaxLevel())
                    {
                        Debug.LogErrorFormat("{0} item level already max", ID);
                        return;
                    }

                    item.LevelUp();
                }
                else if (CommandType == EntityCommandType.SetLevel)
                {
                    // A target above the item's maximum level logs an error and leaves the item
                    // unchanged.
                    if (item.MaxLevel() < Value)
                    {
                        Debug.LogErrorFormat("{0} can't set level {1}", ID, Value);
                        return;
                    }
                    item.SetLevel((int)Value, false);
                    // Experience is set to the threshold of the new level, so a SetLevel to 3
                    // leaves the item at exactly Levels[3].requireExperience.
                    item.Experience = item.Levels[(int)Value].requireExperience;
                }
                else
                {
                    State s = item.GetState(this.State);
                    if (s == null)
                    {
                        Debug.LogErrorFormat("Item {0} doesn't have state: {1}", ID, this.State);
                        return;
                    }
                    // The remaining types rewrite the named state through Calc with count.
                    s.Value = Calc(s.Value, count);
                }
                break;
        }
    }

    protected override void UndoCommand(int count)
    {
        switch (CommandType)
        {

            case EntityCommandType.Add:
                // Undoing an Add removes as many items as DoCommand added, using the same
                // expression-or-count rule, and undoing a Remove mirrors it with AddItem.
                if(GameExpressionValue != null)
                {
                    for (int i = 0; i < Convert.ToInt32(GameExpressionValue.Value); i++)
                    {
                        Player.Instance.RemoveItem(ID);
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        Player.Instance.RemoveItem(ID);
                    }
                }
                break;
            case EntityCommandType.Remove:
                if(GameExpressionValue != null)
                {
                    for (int i = 0; i < Convert.ToInt32(GameExpressionValue.Value); i++)
                    {
                        Player.Instance.AddItem(ID);
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        Player.Instance.AddItem(ID);
                    }
                }
               
                break;
            default:
                Item item = Player.Instance.Items[ID];
                if (item == null)
                {
                    Debug.LogErrorFormat("Player doesn't have item: {0}", ID);
                    return;
                }
                if (CommandType == EntityCommandType.LevelUp)
                {
                    // A LevelUp is reversed with a single LevelDown.
                    item.LevelDown();
                }
                else
                {
                    State s = item.GetState(this.State);
                    if (s == null)
                    {
                        Debug.LogErrorFormat("Item {0} doesn't have state: {1}", ID, this.State);
                        return;
                    }
                    // Set, SetPercent and SetLevel overwrite the value without keeping the old
                    // one, so they are refused here; this check comes after the state lookup, so a
                    // missing state logs that error instead.
                    if (CommandType == EntityCommandType.Set || CommandType == EntityCommandType.SetPercent || CommandType == EntityCommandType.SetLevel)
                    {
                        Debug.LogWarning("Command cannot be undo");
                        return;
                    }
                    // Other state changes are reversed by calling Calc with a third argument of
                    // true.
                    s.Value = Calc(s.Value, count, true);
                }
                break;
        }
    }
}
