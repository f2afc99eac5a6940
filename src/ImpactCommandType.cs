/// <summary>
/// What an ImpactCommand does with its impact. The names are lowercase because the data loader
/// parses the lowercased "type" attribute straight into this enum.
/// </summary>
public enum ImpactCommandType
{
    add,
    remove
}
