using System;

/// <summary>
/// Requirement, to check on entity's state
/// In json file must have class type EntityRequirement with constructor params (ID,operation)
/// ----------------------------
/// ID - item's identification.
/// operation - operation type:
/// "add" - req to send if can't add new item(item count +1 > maxcount)
/// "exist" - req to send if item exist(item count> 0)
/// "unexist" - req to send if item doesn't exist(item count==0)
/// "can_update" - req to send item can update item to the next level
/// "not_maxlevel" - req to send if item doesn't have maximum level
/// "remove" - req to send if have enough items(count>=count)
/// ----------------------------
/// </summary>
public abstract class EntityRequirement : Requirement
{
    protected Entity m_entity;
    protected string Operation = string.Empty;

    #region Construct/Init

    protected EntityRequirement(string ID, string operation)
    {
        if (string.IsNullOrEmpty(operation))
            throw new ArgumentException("Wrong operation " + ID);

        Operation = operation;
        this.ID = ID;
    }

    public string ID { get; private set; }

    #endregion

    #region Logic

    /// <summary>
    /// The result is cached until OnResultChanged sets ResultChanged. The checks run in order, and
    /// a later match overwrites an earlier one. A null entity gives false for every operation.
    /// </summary>
    public override bool Check(int count = 1)
    {
        if (ResultChanged)
        {
            if (Operation == "add")
                CachedResult = m_entity == null || m_entity.MaxCount() == -1 ||
                               m_entity.MaxCount() >= m_entity.Count() + count;

            if (Operation == "unexist")
                CachedResult = m_entity == null || m_entity.Count() == 0;

            // This runs after the "add" and "unexist" checks, so a null entity ends up false even
            // for those, and the checks below that read the entity are skipped.
            if (m_entity == null)
                CachedResult = false;

            else if (Operation == "exist")
                CachedResult = m_entity.Count() > 0;

            else if (Operation == "levelup" || Operation == "can_update")
                CachedResult = m_entity.Level() < m_entity.MaxLevel() && m_entity.CheckLevelUpRequirement();

            else if (Operation == "not_maxlevel")
                CachedResult = m_entity.Level() < m_entity.MaxLevel();

            else if (Operation == "remove")
                CachedResult = m_entity.Count() >= count;

            ResultChanged = false;
        }

        return CachedResult;
    }

    /// <summary>
    /// Subscribes to the entity's state changes to invalidate the cache. The lambda is never
    /// removed, so switching entities keeps the old subscription.
    /// </summary>
    protected virtual void SetEntity(Entity e)
    {
        if (e != null && m_entity != e)
        {
            m_entity = e;
            UpdateLevelRequirements();
            m_entity.OnStateChangedEvent += (s) =>
            {
                if (s.Name == "level" || s.Name == "count" || s.Name == "max_level" || s.Name == "max_count")
                {
                    OnResultChanged();
                    if (s.Name == "level")
                        UpdateLevelRequirements();

                }
            };
            OnResultChanged();
        }
    }

    protected virtual void UpdateLevelRequirements()
    {
        if (m_entity.Levels.Count == 0)
            return;

        try
        {
            // Unhooks the previous level's requirements before hooking the current ones, so only
            // one level's set is listened to after a level change.
            if (m_entity.Level() != 1)
                foreach (var requirement in m_entity.Levels[m_entity.Level() - 1].levelUpRequirements)
                    requirement.OnRequirementResultChanged -= OnLevelRequirementResultChanged;

            if (m_entity.Level() < m_entity.MaxLevel())
                foreach (var requirement in m_entity.Levels[m_entity.Level()].levelUpRequirements)
                    requirement.OnRequirementResultChanged += OnLevelRequirementResultChanged;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
            throw;
        }
    }

    protected virtual void OnLevelRequirementResultChanged(Requirement r)
    {
        OnResultChanged();
    }

    #endregion
}
