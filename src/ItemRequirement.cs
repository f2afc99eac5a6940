/// <summary>
/// Item check that returns its cached result until ResultChanged is set, looks up the item through
/// GameData on first use, then defers to EntityRequirement.
/// </summary>
public class ItemRequirement : EntityRequirement
{

    public ItemRequirement(string ID, string operation)
        : base(ID, operation)
    {
    }

    public override bool Check(int count = 1)
    {
        if (!ResultChanged)
        {
            return CachedResult;
        }
        if (m_entity == null)
        {
            SetEntity(GameData.GetItem(ID));
        }
        return base.Check(count);
    }
}
