/*
 * Checks an add, remove, levelup or exist operation on one activity, returning the cached result
 * until it changes and binding the activity from GameData on the first real check.
 */
using UnityEngine;

public class ActivityRequirement:EntityRequirement {
    public ActivityRequirement(string ID, string operation) : base(ID, operation)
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
            SetEntity(GameData.GetActivity(ID));

        }
       return base.Check(count);
    }
}
