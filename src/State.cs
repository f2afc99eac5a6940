/// <summary>
/// A named float value of the player, an entity, an event, an impact or an objective. Setting
/// Value to a new value remembers the old one in PreviousValue and raises OnStateChanged; setting
/// the value it already holds changes nothing (Entity.UpdateExperience caps experience by setting
/// it, which would otherwise call itself again).
/// </summary>
public class State
{
    public delegate void StateChangedEvent(State s);
    public event StateChangedEvent OnStateChanged;

    private float m_value;

    /// <summary>
    /// The third argument is accepted as the data files and callers give it; nothing in the game
    /// reads it back, so it has no behaviour here.
    /// </summary>
    public State(string name, float value, bool flag = true, float? defaultValue = null)
    {
        Name = name;
        m_value = value;
        PreviousValue = value;
        DefaultValue = defaultValue;
    }

    public string Name { get; private set; }

    /// <summary>
    /// The value the state is put back to when its entity's last copy is sold (Entity.DecreaseCount).
    /// Null means the state is left as it is.
    /// </summary>
    public float? DefaultValue { get; private set; }

    /// <summary>
    /// The value before the last assignment.
    /// </summary>
    public float PreviousValue { get; private set; }

    public float Value
    {
        get { return m_value; }
        set
        {
            if (m_value == value)
                return;
            PreviousValue = m_value;
            m_value = value;
            OnStateChanged?.Invoke(this);
        }
    }
}
