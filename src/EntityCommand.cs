using System;

/// <summary>
/// Daily command, to change entity count or state 
///  in json file must have class type EntityCommand with constructor params (commandType,ID, stateOrCount,value)
/// new EntityCommand(Type,"ID","StateName","Value") or new EntityCommand(Type,"ID","count","Value")
/// commandType - off constructor params must be EntityCommandType cast to int
/// ID - Entity id in Database
/// stateOrCount - State name or "count" for Entity count
/// Value - value for state
/// Example:"class":"EntityCommand","params":[0,"ID","hunger",-5] (Change on ID state "hunger" -5)
/// </summary>
public abstract class EntityCommand : Command
{
    protected EntityCommand(EntityCommandType commandType,
        string id, string state = "",GameExpression exp = null)
    {
        ID = id;
        CommandType = commandType;
        State = state;
        GameExpressionValue = exp;
        Init();
    }

    //---------------------------------
    public EntityCommandType CommandType { get; private set; } //командный тип
    public string ID { get; private set; }

    protected void Init()
    {
        InitRequirement();
    }

    #region Logic

    protected virtual void InitRequirement()
    {
    }

    /// <summary>
    /// Count scales the effect. With Change, a Value of 5 and a count of 3, the result is +15. With
    /// ChangePercent, 100 becomes 115. The Set modes ignore invert, so undoing them does not
    /// restore the old value.
    /// </summary>
    protected virtual float Calc(float inputValue, int count = 1, bool invert = false)
    {
        //Calc value:
        switch (CommandType)
        {
            case EntityCommandType.Change:
                inputValue += Value * count * (invert ? -1 : 1);
                break;
            case EntityCommandType.ChangePercent:
                inputValue = invert ? inputValue / (1 + Value * count / 100f) : inputValue + inputValue / 100f * Value * count;
                break;
            case EntityCommandType.Set:
                inputValue = Value * count;
                break;
            case EntityCommandType.SetPercent:
                inputValue = inputValue / 100f * Value * count;
                break;
        }

        return inputValue;
    }
    #endregion
}
