/// <summary>
/// A command that, when executed, looks up an impact by its ID in GameData. Depending on
/// CommandType, it adds or removes one duration period. The count argument is not used, a missing
/// impact is skipped silently, and undo does nothing.
/// </summary>
public class ImpactCommand:Command
{
    public ImpactCommandType CommandType { get; private set; }
    public string ID { get; private set; }

    public ImpactCommand(ImpactCommandType type, string id)
    {
        this.CommandType = type;
        this.ID = id;
    }
    /// <summary>
    /// Выбор действия с импактом
    /// </summary>
    /// <param name="count">Количество сработаных событий</param>
    protected override void DoCommand(int count)
    {
        var impact = GameData.GetImpact(ID);
        if (CommandType == ImpactCommandType.add)
        {
            if (impact != null)
                impact.AddImpact();
        }
        else if (CommandType == ImpactCommandType.remove)
        {
            if (impact != null)
                impact.RemoveImpact();
        }
    }
    protected override void UndoCommand(int count)
    {
        
    }
}
