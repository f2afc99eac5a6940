/// <summary>
/// What an ItemCommand, ActivityCommand or JobCommand does. The data's "type" attribute picks it:
/// set, change (with a % value: SetPercent, ChangePercent), add, remove, levelup, setlevel.
/// </summary>
public enum EntityCommandType
{
    Change,
    ChangePercent,
    Set,
    SetPercent,
    Add,
    Remove,
    LevelUp,
    SetLevel
}
