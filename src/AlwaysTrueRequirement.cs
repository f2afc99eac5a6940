using UnityEngine;

/// <summary>
/// A requirement that always passes; Command does not forward its result changes.
/// </summary>
public class AlwaysTrueRequirement : Requirement
{
    public AlwaysTrueRequirement() : base() { }

    public override bool Check(int count = 1)
    {
        return true;
    }
}
