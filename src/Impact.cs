using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Допускает изменения игрового процесса. Актуален определённый отрезок времени
/// </summary>
public class Impact
{
    public enum ImpactType
    {
        positive,
        negative,
        none
    }

    public delegate void ImpactEvent(Impact i);
    /// <summary>
    /// Событие, которое срабатывает, когда импакт начинает действовать
    /// </summary>
    public event ImpactEvent OnImpactDurationAdd;
    /// <summary>
    /// Событие, которое срабатывает, когда действие импакта заканчивается
    /// </summary>
    public event ImpactEvent OnImpactEnd;

    /// <summary>
    /// уникальный идентификатор
    /// </summary>
    public string ID { get; private set; }
    /// <summary>
    /// Позитивный импакт проявляет положительные эмоции, а негативный - отрицательные
    /// </summary>
    public ImpactType Type { get; private set; }
    /// <summary>
    /// Список команд, исполняемых в конце дня
    /// </summary>
    public List<Command> Commands { get; private set; }
    /// <summary>
    /// Продолжительность импакта
    /// </summary>
    public int Duration { get; private set; }

    /// <summary>Опстающее время действия импакта</summary>
    public int DurationLeft
    {
        get
        {
            // Duration is stored as a float state so it can be saved and loaded with the other
            // states.
            return (int)GetState("duration_left").Value;
        }
        private set
        {
            int prevDuration = (int)GetState("duration_left").Value;
            // Start and end callbacks fire only on crossing zero, e.g. 0 to 3 raises start and 1
            // to 0 raises end; changes between positive values raise nothing.
            if (prevDuration <= 0 && value > 0 && OnImpactDurationAdd != null)
            {
                OnImpactDurationAdd(this);
            }
            if (prevDuration > 0 && value <= 0 && OnImpactEnd != null)
            {
                OnImpactEnd(this);
            }
            GetState("duration_left").Value = value;
        }
    }

    //состояния объекта и его уровня
    private readonly Dictionary<string, State> m_states = new Dictionary<string, State>();
    /// <summary>
    /// Содержимое атрибутов
    /// </summary>
    public Dictionary<string, State> States { get { return m_states; } }

    public Impact(string ID, ImpactType type, int duration)
    {
        InitBasicStates();

        this.ID = ID;
        this.Type = type;
        Commands = new List<Command>();
        Duration = duration;
    }
    /// <summary>
    /// Мгновенно прибавляет один период действия импакта
    /// </summary>
    public void AddImpact()
    {
        // Stacks: adding a 3-day impact with 2 days left gives 5 days left.
        DurationLeft += Duration; // Увеличивает количество дней
    }
    /// <summary>
    /// Убирает один период действия импакта, не опуская оставшееся время ниже нуля
    /// </summary>
    public void RemoveImpact()
    {
        // Example: 2 days left minus a 3-day period gives -1, clamped to 0, which raises the end
        // callback.
        int newDuration = DurationLeft - Duration;
        if (newDuration < 0 )
        {
            newDuration = 0;
        }
        DurationLeft = newDuration;
    }
    /// <summary>
    /// Раз в день выполняет команды и уменьшает оставшееся время действия
    /// </summary>
	public void OnDay()
    {
        // Commands run before the decrement, so a 3-day impact applies its commands on exactly
        // three days.
        if (DurationLeft > 0)
        {
            DoCommands(); //Updates states
            DurationLeft -= 1;
        }
    }
    /// <summary>
    /// Выполняет команды импакта
    /// </summary>
    private void DoCommands()
    {
        foreach (Command c in Commands)
        {
            c.Execute(1);
        }
    }
    /// <summary>
    /// добавляет объект в скоп комманд
    /// </summary>
    /// <param name="c">Команда</param>
    public void AddCommand(Command c)
    {
        if (!Commands.Contains(c))
        {
            Commands.Add(c);
        }
        else
        {
            Debug.Log("Impact already have this Command");
        }
    }
    /// <summary>
    /// возвращает  объект
    /// </summary>
    /// <param name="name">Имя состояния</param>
	public State GetState(string name)
    {
        return States.ContainsKey(name) ? States[name] : null;
    }

    public void AddState(State s, bool replace = false)
    {
        if (!States.ContainsKey(s.Name))
        {
            States.Add(s.Name, s);
        }
        else if (replace)
        {
            States[s.Name].Value = s.Value;
        }
    }
    /// <summary>
    /// Called again when a data file repeats this id, which ends a running impact, resets the
    /// remaining time to zero and subscribes the save handlers once more.
    /// </summary>
    public void InitBasicStates()
    {
        if (GetState("duration_left") != null) DurationLeft = 0;
        var durationLeftState = new State("duration_left", 0);
        AddState(durationLeftState, true);
        SaveGameSystem.OnSave += OnSave;
        SaveGameSystem.OnLoad += OnLoad;
    }

    #region Save/Load system
    public virtual void OnSave()
    {
        foreach (KeyValuePair<string, State> pair in States)
        {
            SaveGameSystem.Instance.AddState(
                string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, pair.Value.Name),
                pair.Value);
        }
    }
    public virtual void OnLoad()
    {
        foreach (KeyValuePair<string, State> pair in States)
        {
            float value;
            if (!SaveGameSystem.Instance.GetLoadedStates(String.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, pair.Value.Name),
                out value))
            {
                continue;
            }
            pair.Value.Value = value;
        }
    }
    #endregion
    
}
