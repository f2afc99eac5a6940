/// <summary>
/// What an EventCommand does with its game event: Do rolls and, on success, fires it.
/// </summary>
public enum EventCommandType
{
    Do
}
