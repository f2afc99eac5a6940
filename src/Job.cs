/*
 * Job is an Entity limited to one instance, both in the base constructor and in MaxCount.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Job : Entity
{

    public Job(string id, int maxLevel = 0, bool isVisible = true)
        : base(id, 1, maxLevel, isVisible)
    {

    }

    public override int MaxCount()
    {
        return 1;
    }
}
