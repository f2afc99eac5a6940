/*
 * Holds the single player's named numeric states, owned items, activities and job, creates them on
 * first access and advances them on GameController's next-day event. States live in one dictionary
 * keyed by name and change mostly through PlayerCommand, which adds, adds a percentage, sets or
 * sets a percentage. It also keeps current values within their max_ states and credits money gains
 * to total_score and total_money. Requirement caches a boolean expression result until its
 * GameExpression reports a change. Save and load go through SaveGameSystem under "player.<name>"
 * keys, while gold and total_score are also kept in ObscuredPrefs so they outlast a restart.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class Player
{
    static Player m_instance;
    /// <summary>
    /// Creates the instance on first use and subscribes NextDay before Init runs, so from the first
    /// access onward the singleton both exists and listens for new days.
    /// </summary>
    public static Player Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new Player();
                GameController.OnNextDay += m_instance.NextDay;
                m_instance.Init();
            }
            return m_instance;
        }
        private set { m_instance = value; }
    }

    /// <summary>
    /// State objects stay in place for the whole session. AddPlayerState with replace only
    /// overwrites Value, so handlers attached to a State stay attached through restarts and loads.
    /// </summary>
    readonly Dictionary<string, State> m_states = new Dictionary<string, State>();
    public Dictionary<string, State> States
    {
        get { return m_states; }
    }

    readonly Dictionary<string, Item> m_items = new Dictionary<string, Item>();
    public Dictionary<string, Item> Items
    {
        get { return m_items; }
    }

    readonly Dictionary<string, Activity> m_activities = new Dictionary<string, Activity>();
    public Dictionary<string, Activity> Activities
    {
        get { return m_activities; }
    }

    public Job CurrentJob { get; private set; }

    /// <summary>
    /// Casts the day state's float to int, which truncates, so 3.9 reads as 3.
    /// </summary>
    public int Day
    {
        get
        {
            return (int)GetPlayerState("day").Value;
        }
    }

    private Command m_nextDayCommand;

    /// <summary>
    /// InitStates must run first, because subscribing to money looks the state up by name and
    /// GetPlayerState returns null for a missing one. The next-day command adds 1 to day each time
    /// it runs.
    /// </summary>
    void Init()
    {
        InitStates();
        GetPlayerState("money").OnStateChanged += OnMoneyChange;
        m_nextDayCommand = new PlayerCommand(PlayerCommandType.Change, "day", (GameExpression)"1", true);
        SaveGameSystem.OnSave += OnSave;
        SaveGameSystem.OnLoad += OnLoad;

        // Gold and total_score start from ObscuredPrefs rather than from defaults, and fall back
        // to 0 when nothing is stored.
        State state = new State("gold", CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("gold", 0));
        state.OnStateChanged += OnGoldStateChange;
        AddPlayerState(state, true);
        AddPlayerState(new State("total_score", CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("total_score", 0)), true);
    }

    /// <summary>
    /// Each call resets these states to their starting values. Because replace is set, a second
    /// call overwrites values on the existing State objects instead of adding new ones.
    /// </summary>
    void InitStates()
    {
        AddPlayerState(new State("day", 1), true);
        AddPlayerState(new State("money", 200), true);
        AddPlayerState(new State("total_money", 0), true);
        AddPlayerState(new State("max_energy", 100), true);
        AddPlayerState(new State("energy", 100, false), true);
        AddPlayerState(new State("max_mood", 100), true);
        AddPlayerState(new State("mood", 100, false), true);
        AddPlayerState(new State("max_hunger", 100), true);
        AddPlayerState(new State("hunger", 100, false), true);
        AddPlayerState(new State("taps", 0f), true);
        AddPlayerState(new State("days_to_die", 5f, false), true);
    }

    /// <summary>
    /// Clears owned items, activities and the job, and resets the InitStates values. Gold and
    /// total_score are not in InitStates, so they keep their values.
    /// </summary>
    public void OnRestart()
    {
        Items.Clear();
        Activities.Clear();
        CurrentJob = null;
        InitStates();
    }

    /// <summary>
    /// Writes every state under "player.&lt;name&gt;", then also stores total_score and gold in
    /// ObscuredPrefs. On a Windows debug build, the stored total_score is written as 0 right after.
    /// </summary>
    public void OnSave()
    {
        foreach (var item in States)
        {
            SaveGameSystem.Instance.AddState("player." + item.Value.Name, item.Value);
        }
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetFloat("total_score", GetPlayerState("total_score").Value);
        if (Application.platform == RuntimePlatform.WindowsPlayer && Debug.isDebugBuild)
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetFloat("total_score", 0);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("gold", Convert.ToInt32(GetPlayerState("gold").Value));
    }

    /// <summary>
    /// Restores each state that has a saved value, then rebuilds the collections from the GameData
    /// catalogues. An item or activity counts as owned when its saved count is above 0, and the
    /// first job found with such a count becomes CurrentJob. total_score is then read from
    /// ObscuredPrefs, overriding the value just restored.
    /// </summary>
    public void OnLoad()
    {
        foreach (var item in States)
        {
            if (SaveGameSystem.Instance.GetLoadedStates("player." + item.Value.Name, out float v))
                item.Value.Value = v;
        }
        foreach (var item in GameData.Items)
        {
            if (SaveGameSystem.Instance.GetLoadedStates($"item.{item.Value.ID}.count", out float v))
            {
                if (v > 0 && !Items.ContainsKey(item.Value.ID))
                    Items.Add(item.Value.ID, item.Value as Item);
            }
        }
        foreach (var item in GameData.Activities)
        {
            if (SaveGameSystem.Instance.GetLoadedStates($"activity.{item.Value.ID}.count", out float v))
            {
                if (v > 0 && !Activities.ContainsKey(item.Value.ID))
                    Activities.Add(item.Value.ID, item.Value as Activity);
            }
        }
        foreach (var item in GameData.Jobs)
        {
            if (SaveGameSystem.Instance.GetLoadedStates($"job.{item.Value.ID}.count", out float v))
            {
                if (v > 0 && CurrentJob == null)
                    CurrentJob = item.Value as Job;
            }
        }
        GetPlayerState("total_score").Value = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetFloat("total_score");
    }

    public void OnMoneyChange(State s)
    {
        var incValue = s.Value - s.PreviousValue;
        if (s.Name == "money")
        {
            if (incValue > 0)
            {
            }
        }
    }

    /// <summary>
    /// Copies every gold change into ObscuredPrefs at once, so gold is stored without waiting for a
    /// save.
    /// </summary>
    void OnGoldStateChange(State s)
    {
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("gold", Convert.ToInt32(s.Value));
    }

    /// <summary>
    /// Runs once per in-game day: adds 1 to day, runs the daily commands of each owned item and
    /// activity and of the current job, then checks survival.
    /// </summary>
    public void NextDay()
    {
        m_nextDayCommand.Execute();

        for (int i = 0; i < Items.Count; i++)
        {
            Items.ElementAt(i).Value.DoDailyCommands();
        }
        for (int i = 0; i < Activities.Count; i++)
        {
            Activities.ElementAt(i).Value.DoDailyCommands();
        }
        if (CurrentJob != null)
        {
            CurrentJob.DoDailyCommands();
        }

        // The list is created only when hunger, mood or energy is at or below 0, so null means
        // none of them is depleted.
        List<State> listOfStates = null;
        if (GetPlayerState("hunger").Value <= 0)
        {
            listOfStates = listOfStates ?? new List<State>();
            listOfStates.Add(GetPlayerState("hunger"));
        }
        if (GetPlayerState("mood").Value <= 0)
        {
            listOfStates = listOfStates ?? new List<State>();
            listOfStates.Add(GetPlayerState("mood"));
        }
        if (GetPlayerState("energy").Value <= 0)
        {
            listOfStates = listOfStates ?? new List<State>();
            listOfStates.Add(GetPlayerState("energy"));
        }

        // While any of them is depleted, days_to_die drops by one per day and a warning names one
        // randomly chosen depleted state. With hunger at 0 and days_to_die at 5, the counter
        // becomes 4 and the message says 4 days. Once the counter reaches 0, no message is sent.
        // Any day with nothing depleted puts the counter back to 5.
        if (listOfStates != null)
        {
            var counter = GetPlayerState("days_to_die");
            counter.Value = counter.Value - 1;
            if (GetPlayerState("days_to_die").Value <= 0)
                return;

            string text = string.Empty;
            // Random.Range with int bounds excludes the upper bound, so the index always falls
            // inside the list.
            var state = listOfStates[UnityEngine.Random.Range(0, listOfStates.Count)];
            if (state.Name == "energy")
            {
                text += LanguageController.GetStringByID("low_energy", true, true);
            } else if (state.Name == "mood")
            {
                text += LanguageController.GetStringByID("low_mood", true, true);
            }
            if (state.Name == "hunger")
            {
                text += LanguageController.GetStringByID("low_hunger", true, true);
            }
            text += " ";
            text += LanguageController.GetStringByID("you_will_die", true, true);
            text +=  " " + GetPlayerState("days_to_die").Value + " " + LanguageController.GetStringByID("you_will_die_day", true, true);
            NotificationCenter.Instance.MakeCommonNotification(text);
        }
        else
            GetPlayerState("days_to_die").Value = 5f;
    }

    /// <summary>
    /// Adds a new State under its name. For a name already present, it copies only the value when
    /// replace is true and otherwise ignores the call.
    /// </summary>
    public void AddPlayerState(State s, bool replace = false)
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
    /// Logs and returns null for an unknown name, so a caller that reads .Value directly needs the
    /// state to exist.
    /// </summary>
    public State GetPlayerState(string name)
    {
        if (States.ContainsKey(name))
        {
            return States[name];
        }
        Debug.Log(string.Format("Player has no State: {0}", name));
        return null;
    }

    public static float Money()
    {
        return Instance.GetPlayerState("money").Value;
    }

    /// <summary>
    /// Items holds the GameData object itself and raises its count. The first add inserts the
    /// entry, and later adds only increase the count.
    /// </summary>
    public void AddItem(string itemID)
    {
        Item item = GameData.GetItem(itemID);
        if (Items.ContainsKey(item.ID))
        {
            Items[item.ID].IncreaseCount();
        }
        else
        {
            Items.Add(itemID, item);
            Items[item.ID].IncreaseCount();
        }
    }

    /// <summary>
    /// Decreases the count and drops the entry once the count reaches exactly 0. An unknown ID is
    /// only logged.
    /// </summary>
    public void RemoveItem(string itemID)
    {
        if (Items.ContainsKey(itemID))
        {
            Items[itemID].DecreaseCount();
            if (Items[itemID].Count() == 0)
            {
                Items.Remove(itemID);
            }
        }
        else
        {
            Debug.Log(string.Format("Player doesn't have item {0}", itemID));
        }
    }

    public Item GetItem(string itemID)
    {
        if (Items.ContainsKey(itemID))
        {
            return Items[itemID];
        }
        return null;
    }

    /// <summary>
    /// Works like AddItem: the first add inserts the GameData activity, and every add raises its
    /// count.
    /// </summary>
    public void AddActivity(string activityID)
    {
        Activity a = GameData.GetActivity(activityID);
        if (Activities.ContainsKey(a.ID))
        {
            Activities[a.ID].IncreaseCount();
        }
        else
        {
            Activities.Add(activityID, a);
            Activities[a.ID].IncreaseCount();
        }
    }

    public void RemoveActivity(string activityID)
    {
        if (Activities.ContainsKey(activityID))
        {
            Activities[activityID].DecreaseCount();
            if (Activities[activityID].Count() == 0)
            {
                Activities.Remove(activityID);
            }
        }
        else
        {
            Debug.Log(string.Format("Player doesn't have activity {0}", activityID));
        }
    }

    public Activity GetActivity(string activityID)
    {
        if (Activities.ContainsKey(activityID))
        {
            return Activities[activityID];
        }
        return null;
    }

    /// <summary>
    /// Only one job is held. A call while a job is set does nothing, so switching jobs needs
    /// RemoveJob first.
    /// </summary>
    public void AddJob(string jobID)
    {
        if (CurrentJob == null)
        {
            CurrentJob = GameData.GetJob(jobID);
            CurrentJob.IncreaseCount();
        }
    }

    /// <summary>
    /// Requires CurrentJob to be set, since it decreases that job's count before clearing it.
    /// </summary>
    public void RemoveJob()
    {
        CurrentJob.DecreaseCount();
        CurrentJob = null;
    }

    /// <summary>
    /// Removes the job only when the given ID matches the current job.
    /// </summary>
    public void RemoveJob(string jobID)
    {
        if (CurrentJob != null && CurrentJob.ID == jobID)
        {
            RemoveJob();
        }
    }
}

/// <summary>
/// Applies its expression's numeric Value to one named player state, in one of four ways: adding
/// it, adding it as a percentage, setting it, or setting a percentage of the current value.
/// </summary>
public class PlayerCommand : Command
{
    public PlayerCommandType CommandType { get; private set; }

    /// <summary>
    /// Global factor applied to positive money changes from commands that have CanBeMultiplied set.
    /// </summary>
    public static ObscuredFloat MoneyMultiplier = 1;
    public bool CanBeMultiplied = true;


    public PlayerCommand(PlayerCommandType commandType, string state, GameExpression exp, bool CanBeMultiplied = true)
    {
        CommandType = commandType;
        State = state;
        GameExpressionValue = exp;
        this.CanBeMultiplied = CanBeMultiplied;
        // A negative Change gets a requirement that the state can cover the cost. For state money
        // and expression -50, the condition reads -1 * player.money<=-50, which holds only while
        // money is at least 50.
        if (commandType == PlayerCommandType.Change && Value < 0)
        {
            AddRequirement(new Requirement((GameExpression)("-1 * player." + State + "<=" + GameExpressionValue.ExpressionString)));
        }
    }

    protected override void DoCommand(int count)
    {
        var s = Player.Instance.GetPlayerState(State);
        if (s == null)
        {
            Debug.LogError(string.Format("Player doesn't have state: {0}", State));
            return;
        }

        var result = 0f;
        // Only money gains are multiplied. With MoneyMultiplier 2, Value 100 and count 1, money
        // 300 becomes 500. Losses are scaled by count alone.
        if (s.Name == "money" && Value > 0)
        {
            result = Calc(s.Value, CanBeMultiplied ? (float)MoneyMultiplier * count : count);
        }
        else
        {
            result = Calc(s.Value, count);
        }

        // A money gain, multiplier included, is added to total_score and total_money. Losses leave
        // both unchanged.
        if (s.Name == "money")
        {
            var score = result - s.Value;
            if (score > 0)
            {
                var totalScoreState = Player.Instance.GetPlayerState("total_score");
                totalScoreState.Value = totalScoreState.Value + score;

                var totalMoneyState = Player.Instance.GetPlayerState("total_money");
                totalMoneyState.Value = totalMoneyState.Value + score;
            }
        }
        else if (s.Name == "energy")
        {
            // Energy, mood and hunger are clipped to their max_ states, so +30 energy at 90 with a
            // maximum of 100 ends at 100.
            var maxState = Player.Instance.GetPlayerState("max_energy");
            if (result > maxState.Value) result = maxState.Value;
        }
        else if (s.Name == "mood")
        {
            var maxState = Player.Instance.GetPlayerState("max_mood");
            if (result > maxState.Value) result = maxState.Value;
        }
        else if (s.Name == "hunger")
        {
            var maxState = Player.Instance.GetPlayerState("max_hunger");
            if (result > maxState.Value) result = maxState.Value;
        }
        else if (s.Name == "max_hunger")
        {
            // Lowering a max_ state pulls the current value down with it: setting max_hunger to 80
            // while hunger is 95 leaves hunger at 80. Raising a maximum leaves the current value
            // alone.
            var hungerState = Player.Instance.GetPlayerState("hunger");
            if (result < hungerState.Value)
                hungerState.Value = result;
        }
        else if (s.Name == "max_mood")
        {
            var moodState = Player.Instance.GetPlayerState("mood");
            if (result < moodState.Value)
                moodState.Value = result;
        }
        else if (s.Name == "max_energy")
        {
            var energyState = Player.Instance.GetPlayerState("energy");
            if (result < energyState.Value)
                energyState.Value = result;
        }

        // The target state is written last, after any related states above have been adjusted.
        s.Value = result;
    }

    protected override void UndoCommand(int count)
    {
        var s = Player.Instance.GetPlayerState(State);
        if (s == null)
        {
            Debug.LogError(string.Format("Player doesn't have state: {0}", State));
            return;
        }
        if (CommandType == PlayerCommandType.Set || CommandType == PlayerCommandType.SetPercent)
        {
            Debug.LogWarning("Command cannot be undo");
            return;
        }

        // Undo applies Change or ChangePercent inverted and skips DoCommand's money and cap rules.
        // For ChangePercent, +10% takes 100 to 110, and undoing it takes 110 back to 100.
        var result = Calc(s.Value, count, true);
        s.Value = result;
    }

    /// <summary>
    /// Evaluates the GameExpression, converts its value to float and passes it to the float Calc.
    /// </summary>
    float Calc(GameExpression expVal, float mul = 1, bool invert = false)
    {
        return Calc(Convert.ToSingle(expVal.Value), mul, invert);
    }

    /// <summary>
    /// Set ignores the input, so Value 50 with mul 2 gives 100. SetPercent scales the input, so 80
    /// with Value 50 gives 40. An unknown type is logged and the input is returned unchanged.
    /// </summary>
    float Calc(float inputValue, float mul = 1, bool invert = false)
    {
        switch (CommandType)
        {
            case PlayerCommandType.Change:
                inputValue = inputValue + Value * mul * (invert ? -1 : 1);
                break;
            case PlayerCommandType.ChangePercent:
                inputValue = invert ? inputValue / (1 + Value * mul / 100f) : inputValue + inputValue / 100f * Value * mul;
                break;
            case PlayerCommandType.Set:
                inputValue = Value * mul;
                break;
            case PlayerCommandType.SetPercent:
                inputValue = inputValue / 100f * Value * mul;
                break;
            default:
                Debug.Log(string.Format("Player command CommandType {0} doesn't exist", CommandType));
                break;
        }
        return inputValue;
    }
}

public class PlayerRequirement : Requirement
{
    public PlayerRequirement(GameExpression exp) : base(exp) { }
}

/// <summary>
/// Boolean condition over a GameExpression that caches its last result and raises
/// OnRequirementResultChanged whenever the expression reports a change.
/// </summary>
public class Requirement
{
    public delegate void RequirementResultChanged(Requirement e);
    public event RequirementResultChanged OnRequirementResultChanged;

    public GameExpression GameExpressionValue { get; private set; }
    protected bool CachedResult;
    protected bool ResultChanged = true;

    protected Requirement()
    {
        GameExpressionValue = null;
    }

    /// <summary>
    /// Joins the three parts with no separator, so "player.money", "&gt;=" and "50" become
    /// "player.money&gt;=50".
    /// </summary>
    public Requirement(string l, string o, string r) : this((GameExpression)(l + o + r))
    {}

    public Requirement(GameExpression exp)
    {
        GameExpressionValue = exp;
        if (GameExpressionValue != null)
        {
            GameExpressionValue.OnExpressionChanged += OnExpressionChanged;
        }
    }

    /// <summary>
    /// A null expression always fails. Otherwise the expression is evaluated only on the first
    /// check or after a change, and the cached result is returned in between. count is not used
    /// here.
    /// </summary>
    public virtual bool Check(int count = 1)
    {
        if (GameExpressionValue == null)
            return false;

        
        if (!ResultChanged)
            return CachedResult;

        CachedResult = Convert.ToBoolean(GameExpressionValue.Value);

        ResultChanged = false;

        return CachedResult;
    }

    /// <summary>
    /// Marks the cache stale before notifying listeners, so a listener that calls Check gets a
    /// fresh result.
    /// </summary>
    protected virtual void OnResultChanged()
    {
        ResultChanged = true;
        if (OnRequirementResultChanged != null)
            OnRequirementResultChanged(this);
    }

    private void OnExpressionChanged(GameExpression e)
    {
        OnResultChanged();
    }
}
