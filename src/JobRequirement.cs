/// <summary>
/// Checks job conditions for the requirement system. The "no_job" operation bypasses the cache and
/// passes when the player has no current job or that job's "count" state is 0; on first use it
/// subscribes to every job's count changes so that listeners learn of changes. All other operations
/// return the cached result until ResultChanged is set, bind the job named by ID the first time,
/// and defer to the base Check.
/// </summary>
public class JobRequirement : EntityRequirement
{
    private bool m_initialized;

    public JobRequirement(string ID, string operation) : base(ID, operation)
    { }

    private void InitNoJobOperation()
    {
        if (m_initialized)
            return;

        foreach (var pair in GameData.Jobs)
        {
            pair.Value.States["count"].OnStateChanged += (state) =>
            {
                if (state.Name == "count")
                    OnResultChanged();
            };
        }

        m_initialized = true;
    }

    public override bool Check(int count = 1)
    {
        if (Operation == "no_job")
        {
            InitNoJobOperation();
            Job job = Player.Instance.CurrentJob;
            return (job == null) || (job.States["count"].Value == 0);
        }

        if (!ResultChanged)
            return CachedResult;

        if (m_entity == null)
        {
            SetEntity(GameData.GetJob(ID));
        }

        return base.Check(count);
    }
}
