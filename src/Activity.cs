/// <summary>
/// Something the player does (a sport, a course...). Built by the data loader as (id, maxLevel,
/// visible). Like a job, it is either done or not: at most one at a time, and leaving it takes it
/// away. Its type name gives the save keys "activity.&lt;id&gt;.&lt;state&gt;" that Player.OnLoad reads.
/// </summary>
public class Activity : Entity
{
    public Activity(string id, int maxLevel = 0, bool isVisible = true)
        : base(id, 1, maxLevel, isVisible)
    {
    }
}
