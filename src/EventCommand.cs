/// <summary>
/// Command, to trigger a game event
///  in json file must have class type EventCommand with constructor params (commandType,ID)
/// commandType - off constructor params must be EventCommandType cast to int
/// ID - GameEvent id in Database
/// </summary>
public class EventCommand : Command
{
    public EventCommand(EventCommandType commandType, string id)
    {
        CommandType = commandType;
        ID = id;
    }

    //---------------------------------
    public EventCommandType CommandType { get; private set; } //командный тип
    public string ID { get; private set; }

    #region Logic

    /// <summary>
    /// A missing event is ignored here. GetEvent only logs it.
    /// </summary>
    protected override void DoCommand(int count)
    {
        var ev = GameData.GetEvent(ID);
        if (CommandType == EventCommandType.Do)
            if (ev != null)
                ev.Do();
    }

    /// <summary>
    /// Game events cannot be undone.
    /// </summary>
    protected override void UndoCommand(int count)
    {
    }

    #endregion
}
