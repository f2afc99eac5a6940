/*
 * Carries out job changes on the player for the entity-command system. InitRequirement attaches a
 * precondition that matches the command type; DoCommand applies the change and UndoCommand
 * reverses it, both passing count on to the base Calc. Add and Remove act on the player directly.
 * The other types act on the player's current job and log an error when there is none; DoCommand
 * also skips them when ID is set and names a different job.
 */
using UnityEngine;

public class JobCommand : EntityCommand
{
    public JobCommand(EntityCommandType commandType, string jobID, string state = "", GameExpression exp = null)
        : base(commandType, jobID, state, exp)
    { }

    protected override void InitRequirement()
    {
        switch (CommandType)
        {
            case EntityCommandType.Change:
                // A negative change must not push the state below zero. If the value expression is
                // "-5", the check is -1 * state <= -5, meaning the state must be at least 5.
                if (Value < 0)
                    AddRequirement(new Requirement((GameExpression)("-1 * job." + ID + "." + State + "<=" + GameExpressionValue.ExpressionString)));
                // Every Change also requires that the job passes the "exist" check.
                AddRequirement(new JobRequirement(ID, "exist"));
                break;
            case EntityCommandType.Add:
                AddRequirement(new JobRequirement(ID, "add"));
                break;
            case EntityCommandType.Remove:
                AddRequirement(new JobRequirement(ID, "remove"));
                break;
            case EntityCommandType.LevelUp:
                AddRequirement(new JobRequirement(ID, "levelup"));
                break;
            case EntityCommandType.SetLevel:
                // The target level may not exceed the job's max_level.
                AddRequirement(new Requirement((GameExpression)("job." + ID + ".max_level>=" + GameExpressionValue.ExpressionString)));
                break;
        }
    }

    protected override void DoCommand(int count)
    {
        switch (CommandType)
        {
            case EntityCommandType.Add:
                Player.Instance.AddJob(ID);
                break;
            case EntityCommandType.Remove:
                // RemoveJob takes no ID, so it clears whichever job is current.
                Player.Instance.RemoveJob();
                break;
            default:
                Job job = Player.Instance.CurrentJob;
                if (job == null)
                {
                    Debug.LogError("Player doesn't have job");
                    break;
                }

                // An empty ID applies the command to whatever job is current.
                if (ID != string.Empty && ID != job.ID)
                    break;

                if (CommandType == EntityCommandType.LevelUp)
                {
                    if (job.IsMaxLevel())
                    {
                        Debug.LogError(string.Format("{0} job level already max", ID));
                        break;
                    }

                    job.LevelUp();
                }
                else if (CommandType == EntityCommandType.SetLevel)
                {
                    // The same level bound as the requirement is checked again here before
                    // SetLevel runs.
                    if (job.MaxLevel() < Value)
                    {
                        Debug.LogError(string.Format("{0} can't set level {1}", ID, Value));
                        break;
                    }

                    // The (int) cast truncates, so a Value of 3.7 sets level 3. Experience is then
                    // set to that level's requirement, which also indexes Levels.
                    job.SetLevel((int)Value, false);
                    //last level exp
                    job.Experience = job.Levels[(int)Value].requireExperience;
                }
                else
                {
                    State state = job.GetState(State);
                    if (state == null)
                    {
                        Debug.LogError(string.Format("Job {0} doesn't have state: {1}", ID, State));
                        break;
                    }

                    // Change and the other state-based types share this path, and Calc decides how
                    // the value is combined.
                    state.Value = Calc(state.Value, count);
                }
                break;
        }
    }

    protected override void UndoCommand(int count)
    {
        switch (CommandType)
        {
            case EntityCommandType.Add:
                // Undoing an Add clears the current job, and undoing a Remove restores the job
                // named by ID.
                Player.Instance.RemoveJob();
                break;
            case EntityCommandType.Remove:
                Player.Instance.AddJob(ID);
                break;
            default:
                Job job = Player.Instance.CurrentJob;
                if (job == null)
                {
                    Debug.LogError(string.Format("Player doesn't have job: {0}", ID));
                    break;
                }

                if (CommandType == EntityCommandType.LevelUp)
                {
                    // LevelUp is reversed with LevelDown and has no level check in this branch.
                    job.LevelDown();
                }
                else
                {
                    State state = job.GetState(State);
                    if (state == null)
                    {
                        Debug.LogError(string.Format("Job {0} doesn't have state: {1}", ID, State));
                        break;
                    }

                    // This check comes after the state lookup, so for these types a missing state
                    // logs an error rather than this warning.
                    if ((CommandType == EntityCommandType.Set) || (CommandType == EntityCommandType.SetPercent) || (CommandType == EntityCommandType.SetLevel))
                    {
                        Debug.LogWarning("Command cannot be undo");
                        break;
                    }

                    // The true argument asks Calc for the reverse of the operation DoCommand
                    // applied.
                    state.Value = Calc(state.Value, count, true);
                }
                break;
        }
    }
}
