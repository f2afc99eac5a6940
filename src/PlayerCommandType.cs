/// <summary>
/// How a PlayerCommand changes a player state: by its value, by a percent of the state, to its
/// value, or to a percent of the state.
/// </summary>
public enum PlayerCommandType
{
    Change,
    ChangePercent,
    Set,
    SetPercent
}
