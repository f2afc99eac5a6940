/*
 * Models one kind of game object whose quantity, level and experience are held as named float
 * States, with per-level command lists swapped in as the level changes. Construction adds
 * max_count, max_level, count, level and experience. LevelData entries added later set the level
 * range and, once level 1 is added, activate it. Raising or lowering count runs or undoes the
 * active receive commands, DoDailyCommands runs the daily ones with the current count, and setting
 * experience can chain level-ups. State changes are forwarded through OnStateChangedEvent while
 * count is above zero, and states are saved and loaded through SaveGameSystem under type- and
 * ID-based keys.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using CodeStage.AntiCheat.ObscuredTypes;

//--------------------------------
//Example JSON to generate a entity on a singleton Database
/*{
   "item_str":{
	  "class":"Entity",
	  "params":[
		 "item_str",
		 10,
		 3
	  ],
	  "states":[
		 {
			"name":"weight",
			"value":1
		 }
	  ],
	  "levels":[
		 {
			"name":"lvl1",
			"commands":[
			   {
				  "class":"EntityCommand",
				  "params":[
					 0,
					 "item_str",
					 "weight",
					 5
				  ]
			   }
			]
		 },
		 {
			"name":"lvl2",
			"commands":[
			   {
				  "class":"EntityCommand",
				  "params":[
					 0,
					 "item_str",
					 "value",
					 0.75
				  ]
			   }
			]
		 },
		 {
			"name":"lvl3",
			"commands":[
			   {
				  "class":"EntityCommand",
				  "params":[
					 0,
					 "item_str",
					 "value",
					 0.95
				  ]
			   }
			]
		 }
	  ],
	  "recieve_commands":[
		 {
			"class":"EntityCommand",
			"params":[
			   0,
			   "monstr",
			   "happiness",
			   -20
			]
		 },
		 {
			"class":"ItemCommand",
			"params":[
			   1,
			   "item_str"
			]
		 }
	  ],
	  "requirements":[
		 {
			"class":"ArithmeticRequirement",
			"params":[
			   "happiness>20"
			]
		 }
	  ],
	  "daily_commands":[
		 {
			"class":"PlayerCommand",
			"params":[
			   0,
			   "health",
			   "10"
			]
		 }
	  ]
   }
}*/

/// <summary>
/// Main and only class to interact with every kind of item.
/// In json file must have class type Entity with constructor params (id,maxCount,maxLevel, isVisible)
/// ----------------------------
/// id - item's identification.
/// maxCount - maximum count of items, default value is -1 (no limit).
/// maxLevel - maximum level of items, default value is 1 (one level)
/// ----------------------------
/// </summary>
public class Entity
{
    //-----------------------------
    private readonly List<Command> m_dailyCommands = new List<Command>();
    /// <summary>
    /// Keys are 1-based level numbers; SetLevel only moves to a level that has an entry here.
    /// </summary>
    private readonly Dictionary<int, LevelData> m_levelsData = new Dictionary<int, LevelData>();

    //--------------------
    private readonly List<Command> m_receiveCommands = new List<Command>();
    /// <summary>
    /// Keyed by state name; AddState subscribes the entity to each State stored here, so changes to
    /// these objects reach OnStateChanged.
    /// </summary>
    private readonly Dictionary<string, State> m_states = new Dictionary<string, State>();

    /// <summary>
    /// Only states added with visible set are listed, in the order they were added.
    /// </summary>
    private List<State> m_visibleStates = new List<State>();

    /// <summary>
    /// maxCount -1 means no limit in IncreaseCount. The level stays 0 here even when maxLevel is
    /// positive, because SetLevel needs a LevelData entry and none exist yet; AddLevelData for
    /// level 1 activates it.
    /// </summary>
    public Entity(string id, int maxCount = -1, int maxLevel = 1, bool isVisible = true)
    {
        ID = id;
        IsVisible = isVisible;
        AddState(new State("max_count", maxCount), true);
        AddState(new State("max_level", maxLevel), true);
        InitBasicStates();
        // Subscribes to the global save and load events, so every constructed entity takes part in
        // saving and loading.
        SaveGameSystem.OnSave += OnSave;
        SaveGameSystem.OnLoad += OnLoad;
    }

    #region Events

    public event GameExpression.ExpressionChangedEvent OnDailyExpressionUpdate;
    public event State.StateChangedEvent OnStateChangedEvent;

    #endregion

    #region Properties

    public string ID { get; private set; }
    public bool IsVisible { get; private set; }

    #endregion

    #region SaveLoad
    /// <summary>
    /// The core states are added with replace set, so calling this again resets count, level and
    /// experience to 0 on the existing State objects instead of adding duplicates. The SetLevel(1)
    /// call only takes effect if LevelData for level 1 is already present.
    /// </summary>
    public virtual void InitBasicStates()
    {
        AddState(new State("count", 0f), true);
        AddState(new State("level", 0f), true);
        AddState(new State("experience", 0f), true);
        if (MaxLevel() > 0 && Level() != 1)
            SetLevel(1);
    }

    /// <summary>
    /// Keys are the lowercased full type name, the entity ID and the state name joined by dots; for
    /// a type named Entity with no namespace and ID item_str, the weight state becomes
    /// entity.item_str.weight. max_count, max_level and start_sell_price are skipped here and in
    /// OnLoad, so they come from data, not from saves.
    /// </summary>
    public virtual void OnSave()
    {
        foreach (var keyValuePair in States)
        {
            if (keyValuePair.Value.Name == "max_count"
                || keyValuePair.Value.Name == "max_level"
                || keyValuePair.Value.Name == "start_sell_price")
                continue;//do not save those states

            SaveGameSystem.Instance.AddState(
                string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, keyValuePair.Value.Name),
                keyValuePair.Value);
        }
    }

    public virtual void OnLoad()
    {
        foreach (var key in States)
        {
            if (key.Value.Name == "max_count"
               || key.Value.Name == "max_level"
               || key.Value.Name == "start_sell_price")
                continue;

            // A state with no saved entry keeps its current value.
            if (SaveGameSystem.Instance.GetLoadedStates(
                string.Format("{0}.{1}.{2}", GetType().ToString().ToLower(), ID, key.Value.Name),
                out var state))
            {
                key.Value.Value = state;

                if (key.Value.Name == "level")
                {
                    // Example: a saved level of 5 with max_level 3 is loaded as 3.
                    if (state > GetState("max_level").Value)
                        key.Value.Value = GetState("max_level").Value;
                    // Receive commands are not rerun on load because their effects are already in
                    // the saved states. Only the command lists are rebuilt, for the clamped level.
                    SetLevel(Convert.ToInt32(key.Value.Value), false);
                }
            }
        }
    }
    #endregion

    #region Accessors

    public List<Command> ReceiveCommands => m_receiveCommands;

    public List<Command> DailyCommands => m_dailyCommands;

    public Dictionary<string, State> States => m_states;

    public List<State> VisibleStates => m_visibleStates;

    public Dictionary<int, LevelData> Levels => m_levelsData;

    #endregion

    #region DailyCommands

    /// <summary>
    /// A negative count is corrected to 0 and nothing runs; a zero count also runs nothing.
    /// Otherwise the commands run only if every daily command's requirement passes for the current
    /// count, and each one is executed with that count, e.g. 3 for three owned units.
    /// </summary>
    public virtual void DoDailyCommands()
    {
        int c = Count();
        if (c < 0)
        {
            States["count"].Value = 0f;
            return;
        }
        if (c == 0)
            return;

        if (CheckDailyCommandsRequirements())
            for (int i = 0; i < DailyCommands.Count; i++)
                DailyCommands[i].Execute(c);
    }

    /// <summary>
    /// Subscribes to the command's expression changes so they surface as OnDailyExpressionUpdate; a
    /// command already in the list is only logged, so it is never subscribed twice.
    /// </summary>
    public void AddDailyCommand(Command c)
    {
        if (!DailyCommands.Contains(c))
        {
            DailyCommands.Add(c);
            c.OnExpressionChangedEvent += OnDailyCommandExpressionChanged;
        }
        else
            Debug.Log("Entity already have this Command");
    }

    /// <summary>
    /// Unsubscribing before clearing keeps commands from a previous level from raising
    /// OnDailyExpressionUpdate after SetLevel swaps the list.
    /// </summary>
    public void RemoveAllDailyCommands()
    {
        foreach (var command in DailyCommands)
        {
            command.OnExpressionChangedEvent -= OnDailyCommandExpressionChanged;
        }

        DailyCommands.Clear();
    }

    /// <summary>
    /// All-or-nothing: the first failing requirement returns false, and an empty list passes.
    /// </summary>
    public bool CheckDailyCommandsRequirements()
    {
        int c = Count();
        foreach (var command in DailyCommands)
        {
            if (!command.CheckRequirement(c))
                return false;
        }

        return true;
    }

    #endregion

    #region ReceiveCommands

    /// <summary>
    /// Each command runs once with no count; IncreaseCount calls this for every single unit added,
    /// and UndoReceiveCommands reverses it for each unit removed.
    /// </summary>
    public void DoReceiveCommands()
    {
        foreach (var command in ReceiveCommands)
        {
            command.Execute();
        }
    }

    public void UndoReceiveCommands()
    {
        foreach (var command in ReceiveCommands)
        {
            command.UnExecute();
        }
    }

    /// <summary>
    /// Commands added here are dropped at the next successful SetLevel, which rebuilds this list
    /// from that level's LevelData.
    /// </summary>
    public void AddReceiveCommand(Command c)
    {
        if (!ReceiveCommands.Contains(c))
            ReceiveCommands.Add(c);
        else
            Debug.Log("Entity already have this Command");
    }

    #endregion

    #region States

    /// <summary>
    /// A new name is stored and subscribed; an existing name is ignored unless replace is set, in
    /// which case only the value is copied onto the stored State, keeping its subscription and
    /// visibility. Adding sell_price first records its value as start_sell_price, which SetLevel(1)
    /// restores. The visible flag has effect only on the first add.
    /// </summary>
    public void AddState(State s, bool replace = false, bool visible = false)
    {
        if (!States.ContainsKey(s.Name))
        {
            if (s.Name == "sell_price")
                AddState(new State("start_sell_price", s.Value));

            States.Add(s.Name, s);
            if (visible && !VisibleStates.Contains(s))
                VisibleStates.Add(s);

            s.OnStateChanged += OnStateChanged;
        }
        else if (replace)
            States[s.Name].Value = s.Value;
    }

    /// <summary>
    /// Returns null for an unknown name; Experience reads through this without a check and relies
    /// on InitBasicStates having added experience.
    /// </summary>
    public State GetState(string name)
    {
        if (States.ContainsKey(name))
            return States[name];
        return null;
    }

    #region Count

    /// <summary>
    /// The cast truncates the float value, so a count of 2.9 reads as 2; Level and MaxCount read
    /// their states the same way.
    /// </summary>
    public virtual int Count()
    {
        return (int)States["count"].Value;
    }

    public virtual int MaxCount()
    {
        return (int)States["max_count"].Value;
    }

    /// <summary>
    /// Allowed when max_count is -1 or still above count; e.g. max 3 with count 3 does nothing.
    /// Receive commands run before the count changes.
    /// </summary>
    public virtual void IncreaseCount()
    {
        if (MaxCount() == -1 || MaxCount() > Count())
        {
            DoReceiveCommands();
            var state = States["count"];
            state.Value = state.Value + 1f;
        }
    }

    /// <summary>
    /// Nothing happens at count 0. When the last unit is removed, every state with a DefaultValue
    /// is reset to it and the level returns to 1 with experience 0; because OnStateChanged ignores
    /// non-count changes at count 0, these resets raise no OnStateChangedEvent and trigger no
    /// experience check.
    /// </summary>
    public virtual void DecreaseCount()
    {
        if (Count() > 0)
        {
            UndoReceiveCommands();
            var state = States["count"];
            state.Value = state.Value - 1f;

            if (Count() == 0)
            {
                foreach (var keyValue in States)
                    if (keyValue.Value.DefaultValue != null)
                        keyValue.Value.Value = (float)keyValue.Value.DefaultValue;

                if (MaxLevel() > 0)
                {
                    SetLevel(1);
                    Experience = 0f;
                }
            }
        }
    }

    #endregion

    #region Level

    public int Level()
    {
        return (int)States["level"].Value;
    }

    /// <summary>
    /// Ignored unless i is at most max_level, not 0, and has LevelData. With doRecieveCommands set,
    /// the old level's receive commands are undone and the new ones executed, each with the current
    /// count. Daily commands are swapped the same way, and the level state is written last, so
    /// handlers of the level change already see the new command lists.
    /// </summary>
    public virtual void SetLevel(int i, bool doRecieveCommands = true)
    {
        if (i <= MaxLevel() && i != 0 && m_levelsData.ContainsKey(i))
        {
            // Returning to level 1 restores the starting sell price; this needs start_sell_price,
            // which AddState creates alongside sell_price.
            if (i == 1 && States.ContainsKey("sell_price"))
                States["sell_price"].Value = States["start_sell_price"].Value;

            if (doRecieveCommands)
                foreach (var command in m_receiveCommands)
                    command.UnExecute(Count());

            m_receiveCommands.Clear();
            foreach (var recieveCommand in m_levelsData[i].receiveCommands)
            {
                m_receiveCommands.Add(recieveCommand);
                if (doRecieveCommands)
                    recieveCommand.Execute(Count());
            }

            RemoveAllDailyCommands();
            foreach (var dailyCommand in m_levelsData[i].dailyCommands)
                AddDailyCommand(dailyCommand);

            States["level"].Value = i;
        }
    }

    /// <summary>
    /// The current level's onLevelUp commands run before moving up, so they act while the old level
    /// is still active. Needs LevelData for the current level, since the dictionary lookup throws
    /// KeyNotFoundException otherwise.
    /// </summary>
    public virtual void LevelUp()
    {
        if (!IsMaxLevel())
        {
            foreach (var command in Levels[Level()].onLevelUpCommands)
            {
                command.Execute(Count());
            }

            SetLevel(Level() + 1);
        }
    }

    /// <summary>
    /// Stops at level 1 and reverses no onLevelUp commands.
    /// </summary>
    public virtual void LevelDown()
    {
        if (MaxLevel() > 0 && Level() > 1)
            SetLevel(Level() - 1);
    }

    #endregion

    #region MaxLevel

    /// <summary>
    /// An exact comparison, so it is true only when level equals max_level.
    /// </summary>
    public virtual bool IsMaxLevel()
    {
        return Level() == MaxLevel();
    }

    public virtual void SetMaxLevel(int l)
    {
        States["max_level"].Value = l;
    }

    public virtual int MaxLevel()
    {
        return (int)States["max_level"].Value;
    }

    #endregion

    #region LevelData

    /// <summary>
    /// Appends at the next number, e.g. with two levels stored the new one becomes level 3.
    /// </summary>
    public void AddLevelData(LevelData data)
    {
        AddLevelData(data, m_levelsData.Count + 1);
    }

    /// <summary>
    /// Dictionary.Add throws if level i already exists. max_level is raised to i when lower but
    /// never lowered, and adding level 1 activates it at once, running its receive commands with
    /// the current count.
    /// </summary>
    public void AddLevelData(LevelData data, int i)
    {
        m_levelsData.Add(i, data);
        if (MaxLevel() < i)
            SetMaxLevel(i);

        if (i == 1)
            SetLevel(1);
    }

    public string GetCurrentLevelName()
    {
        return m_levelsData[Level()].name;
    }

    /// <summary>
    /// Returns an empty string at the top level.
    /// </summary>
    public string GetNextLevelName()
    {
        if (IsMaxLevel())
            return string.Empty;
        return m_levelsData[Level() + 1].name;
    }

    /// <summary>
    /// Levels up while the next level's experience threshold is met. Example: at level 1 with
    /// thresholds 100 for level 2 and 250 for level 3, setting experience to 300 climbs to level 3.
    /// If the current level's level-up requirements fail, experience is capped at the next
    /// threshold and the loop stops, so surplus experience is not kept.
    /// </summary>
    private void UpdateExperience()
    {
        while (CanGetExperience() && Levels[Level() + 1].requireExperience <= Experience)
        {
            if (CheckLevelUpRequirement())
            {
                LevelUp();
            }
            else
            {
                Experience = Levels[Level() + 1].requireExperience;
                break;
            }
        }
    }

    /// <summary>
    /// IsMaxLevel and the empty check come first so Levels[Level() + 1] is only read when a next
    /// level should exist. A threshold of -1 marks a level not reachable through experience.
    /// </summary>
    public bool CanGetExperience()
    {
        if (!IsMaxLevel() && Levels.Count != 0 && Levels[Level() + 1].requireExperience != -1f)
            return true;
        return false;
    }

    /// <summary>
    /// Requirements stored on the current level gate the move to the next one; an empty list
    /// passes.
    /// </summary>
    public bool CheckLevelUpRequirement()
    {
        foreach (var r in Levels[Level()].levelUpRequirements)
        {
            if (!r.Check())
                return false;
        }

        return true;
    }

    #region Experience

    public float Experience
    {
        get { return GetState("experience").Value; }
        set { GetState("experience").Value = value; }
    }

    /// <summary>
    /// Level 1 always starts from 0; other levels report their own threshold, e.g. 100 for a level
    /// 2 that required 100.
    /// </summary>
    public float CurrentLevelExperience()
    {
        float experience = Levels[Level()].requireExperience;
        if (Level() == 1)
            experience = 0f;
        return experience;
    }

    /// <summary>
    /// Returns -1 when no further level can be reached through experience.
    /// </summary>
    public float NextLevelExperience()
    {
        if (CanGetExperience())
            return Levels[Level() + 1].requireExperience;
        return -1f;
    }

    #endregion

    #endregion
    #region Events

    /// <summary>
    /// While count is 0 only changes to count itself are forwarded, so entities with no units stay
    /// silent. An experience change runs the level-up check before listeners are told.
    /// </summary>
    private void OnStateChanged(State s)
    {
        if (Count() == 0 && s.Name != "count")
            return;

        if (s != null && s.Name == "experience")
            UpdateExperience();

        OnStateChangedEvent?.Invoke(s);
    }

    /// <summary>
    /// Suppressed while the entity has no units, as in OnStateChanged.
    /// </summary>
    private void OnDailyCommandExpressionChanged(GameExpression e)
    {
        if (Count() == 0)
            return;

        OnDailyExpressionUpdate?.Invoke(e);
    }

    #endregion

    #endregion

    #region LevelData Class
    /// <summary>
    /// Per-level configuration that SetLevel copies into the entity's active command lists;
    /// requireExperience defaults to -1, meaning the level is not reached through experience.
    /// </summary>
    public class LevelData
    {
        public List<Command> dailyCommands = new List<Command>();
        public List<Command> receiveCommands = new List<Command>();
        public List<Command> onLevelUpCommands = new List<Command>();
        public List<Requirement> levelUpRequirements = new List<Requirement>();
        public string name = string.Empty;
        public float requireExperience = -1f;

        public LevelData() { }

        #region ReceiveCommands

        /// <summary>
        /// Each Add method here ignores and logs a duplicate, so a command or requirement appears
        /// at most once per list.
        /// </summary>
        public void AddReceiveCommand(Command c)
        {
            if (!receiveCommands.Contains(c))
                receiveCommands.Add(c);
            else
                Debug.Log("LevelData already have this Command");
        }

        #endregion

        #region DailyCommands

        public void AddDailyCommand(Command c)
        {
            if (!dailyCommands.Contains(c))
                dailyCommands.Add(c);
            else
                Debug.Log("LevelData already have this Command");
        }

        #endregion

        #region OnLevelUpCommands

        public void AddLevelUpCommand(Command c)
        {
            if (!onLevelUpCommands.Contains(c))
                onLevelUpCommands.Add(c);
            else
                Debug.Log("LevelData already have this Command");
        }

        #endregion

        #region Requirements

        public void AddLevelUpRequirement(Requirement r)
        {
            if (!levelUpRequirements.Contains(r))
                levelUpRequirements.Add(r);
            else
                Debug.Log("LevelData already have this requirement");
        }

        #endregion
    }
    #endregion
}
