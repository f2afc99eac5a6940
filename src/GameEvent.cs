using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Случайное или детерминированное событие
/// </summary>
public class GameEvent
{
    //События
    public delegate void GameEventDelegate(GameEvent e);
    //событие произошло
    public event GameEventDelegate OnEvent;

    /// <summary>
    /// Событие благостное, привносит положительные эмоции
    /// </summary>
    public bool Great;
    /// <summary>
    /// Событие является случайным
    /// </summary>
    public bool IsRandom;   
    //видимость состояния
    public bool IsVisible { get; private set; }
    // id события
    public string ID { get; private set; }

    private readonly Dictionary<string, State> m_states = new Dictionary<string, State>();
    private readonly List<Command> m_commands = new List<Command>();
    private readonly List<Requirement> m_requirements = new List<Requirement>();

    //Доступ к содержимому атрибутов
    public Dictionary<string, State> States { get { return m_states; } }
    //Доступ к командам
    public List<Command> Commands { get { return m_commands; } }
    //Доступ к требованиям
    public List<Requirement> Requirements { get { return m_requirements; } }

    /// <summary>
    /// Throws if the "happened" state has been removed, since GetState returns null.
    /// </summary>
    public bool IsHappened { get { return GetState("happened").Value > 0; } }

    /// <summary>
    /// Subscribes to the save system for the lifetime of the process; no unsubscribe appears here.
    /// </summary>
    public GameEvent(string ID, float chance = 0, int maxCount = -1, bool IsVisible = true, bool great = false, bool random = false)
    {
        InitBasicStates();

        // Chance and max_count are added without replace, so they are only set at construction.
        AddState(new State("chance", chance), false);
        AddState(new State("max_count", maxCount), false);
        this.ID = ID;
        this.IsVisible = IsVisible;
        this.Great = great;
        this.IsRandom = random;

        SaveGameSystem.OnSave += OnSave;
        SaveGameSystem.OnLoad += OnLoad;
    }
    public virtual void InitBasicStates()
    {
        AddState(new State("happened", 0), true);
    }
	
    #region Save/Load system
    public virtual void OnSave()
    {
        foreach (KeyValuePair<string, State> pair in States)
        {
            // Chance and max_count come from data, so only runtime states such as happened are
            // saved and loaded.
            if (pair.Value.Name == "chance" || pair.Value.Name == "max_count")
            {
                continue;
            }
            // The key is lowercase type name, id and state name, e.g. "gameevent.rain.happened".
            SaveGameSystem.Instance.AddState(
                string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, pair.Value.Name),
                pair.Value);
        }
    }
    public virtual void OnLoad()
    {
        foreach (KeyValuePair<string, State> pair in States)
        {
            if (pair.Value.Name == "chance" || pair.Value.Name == "max_count")
            {
                continue;
            }
            float value;
            if (!SaveGameSystem.Instance.GetLoadedStates(string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, pair.Value.Name),
                out value))
            {
                // A missing saved key leaves the current value untouched.
                continue;
            }
            pair.Value.Value = value;
        }
    }
    #endregion

    /// <summary>
    /// Добавляет состояние к событию
    /// </summary>
    /// <param name="s">Состояние для добавления</param>
    /// <param name="replace">Заменять ли состояние с таким же именем, если оно уже существует</param>
    public void AddState(State s, bool replace = false)
    {
        if (!States.ContainsKey(s.Name))
        {
            States.Add(s.Name, s);
        }
        else if (replace)
        {
            // Replace copies only the value into the existing State, so references held by others
            // stay valid.
            States[s.Name].Value = s.Value;
        }
    }
    /// <summary>
    /// Возвращает состояние с указанным именем или null, если его нет
    /// </summary>
    /// <param name="name">Имя состояния</param>
    public State GetState(string name)
    {
        if (States.ContainsKey(name))
        {
            return States[name];

        }
        return null;
    }
    /// <summary>
    /// Добавляет действие к событию
    /// </summary>
    /// <param name="c">Действие для добавления</param>
    public void AddCommand(Command c)
    {
        if (!Commands.Contains(c))
        {
            Commands.Add(c);
        }
        else
        {
            Debug.Log("GameEvent already have this Command");
        }
    }
    /// <summary>
    /// Добавляет требование для активации события
    /// </summary>
    /// <param name="r">Требование для добавления</param>
    public void AddRequirement(Requirement r)
    {
        if (!Requirements.Contains(r))
        {
            Requirements.Add(r);
        }
        else
        {
            Debug.Log("GameEvent already have this requirement to open");
        }
    }
    /// <summary>
    /// Проверяет выполняются ли для события условия срабатывания
    /// </summary>
    /// <returns>Выполняются/не выполняются</returns>
    public bool CheckRequirements()
    {
        foreach (Requirement req in Requirements)
        {
            if (!req.Check()) return false;
        }
        return true;
    }
    /// <summary>
    /// Если результат генерации случайного числа попадает в вероятность срабатывания события,
    /// и соблюдены все требования
    /// выполняет все действия события и вызывает его
    /// </summary>
    public void Do()
    {
        float chance = GetState("chance").Value;
        int maxCount = (int)GetState("max_count").Value;

        // A chance of zero or less disables the event before any roll.
        if (chance <= 0) return;

        // A max_count of -1 means unlimited; otherwise the event stops once happened reaches it,
        // e.g. max 2 after two firings.
        if (GetState("happened").Value >= maxCount && maxCount != -1) return;

        // Range starts just above zero so a roll can never pass when chance is 0; chance 1 always
        // passes.
        float val = UnityEngine.Random.Range(0.000001f, 1);
        if (val <= chance)
        {
            // Requirements are checked only after a successful roll, so a failed roll costs no
            // requirement checks.
            if (CheckRequirements())
            {
                foreach (Command c in Commands)
                {
                    c.Execute(1);
                }
                var happened = GetState("happened");
                happened.Value += 1;
                // The analytics event carries the current day as its value.
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Event:happened:" + ID, Player.Instance.Day);
                if (OnEvent != null)
                {
                    OnEvent(this);
                }
            }
        }
    }
}
