/*
 * Models a game objective whose progress lives in named float states, with open and achieved
 * stored as 1 or 0. Requirements added for opening and achieving notify it when their result
 * changes. It opens once all open requirements pass, and it is achieved once it is open and all
 * achieve requirements pass. Achieve also needs every command's requirement to pass, then records
 * an analytics event and runs the commands. States are saved to and restored from SaveGameSystem
 * under keys built from the type name, ID and state name, and requirement changes are ignored
 * while a load is in progress.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using LS3Client;
using UnityEngine;

public class Objective
{
	public delegate void ObjectiveEvent(Objective o);

	private readonly List<Command> m_commands = new List<Command>();

	private readonly List<Requirement> m_requirementsToAchieve = new List<Requirement>();

	private readonly List<Requirement> m_requirementsToOpen = new List<Requirement>();

	/// <summary>
	/// Keyed by state name; GetState returns null for names not present.
	/// </summary>
	private readonly Dictionary<string, State> m_states = new Dictionary<string, State>();

	public string ID { get; private set; }

	public bool IsVisible { get; private set; }

	public event ObjectiveEvent OnAchieveChanged;

	public event ObjectiveEvent OnOpenChanged;

	public Objective(string ID, bool IsVisible = true)
	{
		InitBasicStates();
		GetState("open").OnStateChanged += OnStateChanged;
		GetState("achieved").OnStateChanged += OnStateChanged;
		this.ID = ID;
		Achieved = false;
		this.IsVisible = IsVisible;
		SaveGameSystem.OnSave += OnSave;
		SaveGameSystem.OnLoad += OnLoad;
	}

	public virtual void InitBasicStates()
	{
		AddState(new State("open", 0f, true, null), true);
		AddState(new State("achieved", 0f, true, null), true);
	}

	public virtual void OnSave()
	{
		foreach (KeyValuePair<string, State> state in States)
		{
			// The key is the lower-cased type name, the ID and the state name, for example
			// objective.tutorial.open for an Objective with ID tutorial.
			SaveGameSystem.Instance.AddState($"{GetType().ToString().ToLower()}.{ID}.{state.Value.Name}", state.Value);
		}
	}

	public virtual void OnLoad()
	{
		foreach (KeyValuePair<string, State> state in States)
		{
			float value;
			// States without a saved value keep their current value.
			if (SaveGameSystem.Instance.GetLoadedStates($"{GetType().ToString().ToLower()}.{ID}.{state.Value.Name}", out value))
			{
				state.Value.Value = value;
			}
		}
		CheckRequirementsToOpen();
		CheckRequirementsToAchieve();
	}

	public Dictionary<string, State> States => m_states;

	public List<Command> Commands => m_commands;

	public List<Requirement> RequirementsToOpen => m_requirementsToOpen;

	public List<Requirement> RequirementsToAchieve => m_requirementsToAchieve;

	public bool Achieved
	{
		get
		{
			// Only a value of exactly 1 counts as achieved.
			return GetState("achieved").Value == 1f;
		}
		protected set
		{
			GetState("achieved").Value = (value ? 1f : 0f);
		}
	}

	public bool Open
	{
		get
		{
			return GetState("open").Value == 1f;
		}
		protected set
		{
			GetState("open").Value = (value ? 1f : 0f);
		}
	}

	private void OnStateChanged(State s)
	{
		if (s.Name == "open")
		{
			if (this.OnOpenChanged != null)
			{
				this.OnOpenChanged(this);
			}
		}
		else if (s.Name == "achieved" && this.OnAchieveChanged != null)
		{
			this.OnAchieveChanged(this);
		}
	}

	public void AddState(State s, bool replace = false)
	{
		if (!States.ContainsKey(s.Name))
		{
			States.Add(s.Name, s);
		}
		else if (replace)
		{
			// With replace, the existing State object is kept and only its value is copied, so
			// handlers attached to it stay attached.
			States[s.Name].Value = s.Value;
		}
	}

	public State GetState(string name)
	{
		if (States.ContainsKey(name))
		{
			return States[name];
		}
		return null;
	}

	public void AddCommand(Command c)
	{
		if (!Commands.Contains(c))
		{
			Commands.Add(c);
		}
		else
		{
			UnityEngine.Debug.Log("Objective already have this Command");
		}
	}

	public void AddRequirementToOpen(Requirement r)
	{
		if (!RequirementsToOpen.Contains(r))
		{
			RequirementsToOpen.Add(r);
			// Handlers are attached only while the objective is not achieved; requirements added
			// to an achieved objective are stored but not watched.
			if (!Achieved)
			{
				r.OnRequirementResultChanged += OnOpenRequirementChanged;
			}
		}
		else
		{
			UnityEngine.Debug.Log("Objective already have this requirement to open");
		}
	}

	private void OnOpenRequirementChanged(Requirement r)
	{
		// Ignored once the objective is open or achieved, and during loading.
		if (Achieved || Open || SaveGameSystem.Instance.IsLoading)
		{
			return;
		}
		Open = CheckRequirementsToOpen();
		if (Open && CheckRequirementsToAchieve())
		{
			Achieve();
		}
	}

	public void AddRequirementToAchieve(Requirement r)
	{
		if (!RequirementsToAchieve.Contains(r))
		{
			RequirementsToAchieve.Add(r);
			if (!Achieved)
			{
				r.OnRequirementResultChanged += OnAchieveRequirementChanged;
			}
		}
		else
		{
			UnityEngine.Debug.Log("Objective already have this requirement to achieve");
		}
	}

	private void OnAchieveRequirementChanged(Requirement r)
	{
		if (SaveGameSystem.Instance.IsLoading)
		{
			return;
		}
		if (Achieved)
		{
			return;
		}
		if (ID == "win_picture_exhibition")
		{
			UnityEngine.Debug.Log("Achieve requirements changed: " + ID);
		}
		// A change to an achieve requirement can also open the objective, but only if all open
		// requirements pass.
		if (!Open)
		{
			Open = CheckRequirementsToOpen();
			if (!Open)
			{
				return;
			}
		}
		// The changed requirement is checked first, as a quick reject before all of them are
		// checked.
		if (r.Check())
		{
			if (CheckRequirementsToAchieve())
			{
				Achieve();
			}
		}
	}

	public bool CheckCommandsRequirements()
	{
		foreach (Command command in Commands)
		{
			if (!command.CheckRequirement())
			{
				return false;
			}
		}
		return true;
	}

	public bool CheckRequirementsToOpen()
	{
		// An empty list passes, so an objective without open requirements opens as soon as any
		// achieve requirement changes.
		foreach (Requirement item in RequirementsToOpen)
		{
			if (!item.Check())
			{
				return false;
			}
		}
		return true;
	}

	public bool CheckRequirementsToAchieve()
	{
		foreach (Requirement item in RequirementsToAchieve)
		{
			if (!item.Check())
			{
				return false;
			}
		}
		return true;
	}

	public bool Achieve()
	{
		if (Achieved)
		{
			return true;
		}
		// If any command's requirement fails, nothing changes and false is returned; an objective
		// that is already achieved returns true at once.
		if (!CheckCommandsRequirements())
		{
			return false;
		}
		Achieved = true;
		GameAnalytics.NewDesignEvent("Objective:Achieved:" + ID, Player.Instance.Day);
		foreach (Command command in Commands)
		{
			command.Execute();
		}
		return true;
	}

	public bool HaveOpenRequirements()
	{
		return RequirementsToOpen.Count > 0;
	}
}
