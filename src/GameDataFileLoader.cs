/*
 * Reads XML game data into the static GameData collections. Init takes each text asset in order
 * and hands its XML to TryLoadData. TryLoadData picks a section parser from the name of the
 * top-level element. Each section parser builds entities out of the shared state, command,
 * requirement and level parsers. Files are processed in order, so a later file that repeats an
 * item, activity, job, objective, event or impact id edits the entry already loaded. A repeated
 * action id is skipped instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameDataFileLoader: MonoBehaviour
{
    /// <summary>
    /// Order matters: an entity created by an earlier file can only be edited by a later one. Any
    /// parse exception propagates out and stops the loading of the remaining files.
    /// </summary>
    public static void Init(TextAsset[] files)
    {
        TextAsset file;
        for (int i = 0; i < files.Length; i++)
        {
            file = files[i];
            string xmlText = file.text;
            // On a Windows debug player, an .xml file with the asset's name under the streaming
            // assets folder replaces the built-in asset text. For example, a TextAsset named items
            // is overridden by items.xml there, if that file exists.
            if (Application.platform == RuntimePlatform.WindowsPlayer && Debug.isDebugBuild)
            {
                try
                {
                    if (System.IO.File.Exists(GetPath(file.name + ".xml")))
                    {
                        xmlText = System.IO.File.ReadAllText(GetPath(file.name + ".xml"));
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogWarning(ex.ToString());
                    // The exception is logged and then rethrown, so a bad override file aborts
                    // Init rather than falling back to the asset text.
                    throw;
                }
            }
            TryLoadData(xmlText);
        }
    }
	
    /// <summary>
    /// parse xml data from text and init containers
    /// </summary>
    /// <param name="xmlText"></param>
    private static void TryLoadData(string xmlText)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xmlText);
        // An XmlDocument has only one element child, so each file feeds one section. Declarations,
        // comments and unknown element names reach the default case and are ignored.
        foreach (XmlNode parentNode in doc.ChildNodes)
        {
            switch (parentNode.Name)
            {
                case "PlayerStatesData":    //Player data
                    InitPlayerStates(parentNode);
                    break;
                case "ItemsData":        // Items data (Item, Increament, Engineer etc...)
                    InitItems(parentNode);
                    break;
                case "ActionsData":        // Player actions data
                    InitActions(parentNode);
                    break;
                case "ActivitiesData":        // Player activities data  
                    InitActivities(parentNode);
                    break;
                case "JobsData":        // Player jobs data  
                    InitJobs(parentNode);
                    break;
                case "ObjectivesData":        // Player objectvies data
                    InitObjectives(parentNode);
                    break;
                case "EventsData":
                    InitEvents(parentNode);
                    break;
                case "ImpactsData":
                    InitImpacts(parentNode);
                    break;
                default: break;
            }
        }
    }
    private static void InitPlayerStates(XmlNode node)
    {
        XmlNode parentNode;
        // Init player states
        parentNode = node["states"];
        foreach (State state in ParseStates(parentNode))
        {
            // Whether a state counts as a duplicate depends on State's own equality. Duplicates
            // are logged and the first one loaded is kept.
            if (!GameData.PlayerStates.Contains(state))
            {
                GameData.PlayerStates.Add(state);
            }
            else
            {
                Debug.Log(string.Format("GameDatabase: Player state {0} already exist", state.Name));
            }
        }
    }
    private static void InitActions(XmlNode node)
    {
        // Init player actions
        XmlNodeList nodes = node.SelectNodes("action");
        foreach (XmlNode n in nodes)
        {
            string ActionID = n.Attributes["id"].Value;
            // Unlike items, a repeated action id is not edited: the first definition wins and the
            // later one is only logged.
            if (GameData.Actions.ContainsKey(ActionID))
            {
                Debug.Log(string.Format("GameDatabase: Action {0} already exist", ActionID));
                continue;
            }
            string category = n.Attributes["category"] != null ? n.Attributes["category"].Value : string.Empty;
            // Delay and event chance use invariant-culture parsing, so decimals must use a dot,
            // for example "0.5", whatever the device locale.
            float delay = n.Attributes["delay"] != null ? float.Parse(n.Attributes["delay"].Value, CultureInfo.InvariantCulture) : 0;
            
            GameAction action = new GameAction(ActionID, category, delay);
            foreach (Command com in ParseCommands(n["commands"]))
            {
                action.AddCommand(com);
            }
            foreach (Requirement req in ParseRequirements(n["requirements"]))
            {
                action.AddRequirement(req);
            }
            GameData.Actions.Add(ActionID, action);
        }
    }
    private static void InitItems(XmlNode node)
    {
        XmlNode parentNode;
        // Init player income from items
        XmlNodeList nodes = node.SelectNodes("item");
        foreach (XmlNode n in nodes)
        {
            string id = n.Attributes["id"].Value;
            bool visible = n.Attributes["visible"] != null ? bool.Parse(n.Attributes["visible"].Value) : true;
            // Defaults when the attributes are absent: max_count -1, max_level 0, visible true,
            // category empty.
            int maxCount = n.Attributes["max_count"] != null ? int.Parse(n.Attributes["max_count"].Value) : -1;
            int maxLevel = n.Attributes["max_level"] != null ? int.Parse(n.Attributes["max_level"].Value) : 0;
            string category = n.Attributes["category"] != null ? n.Attributes["category"].Value : string.Empty;
            //Created Item or edit
            Item item = null;
            bool canEdit = false;
            // Edit path for an id already loaded. The existing item's basic states are
            // re-initialised, and this node's states are applied to it. Its max_count, max_level,
            // visible and category attributes are parsed but not used on this path.
            if (GameData.Items.ContainsKey(id))
            {
                item = GameData.Items[id] as Item;
                item.InitBasicStates();
                canEdit = true;
            }
            else
            {
                item = new Item(id, maxCount, maxLevel, visible, category);
            }

            //Init states
            parentNode = n["states"];
            // The callback form passes each state's visible attribute (default false) to AddState.
            // The returned list is not needed here.
            ParseStates(parentNode, (State s, bool isVisible) => {
                item.AddState(s, true, isVisible);
            });
            // An edited item keeps the receive commands, daily commands and levels from its first
            // definition, and it is already in GameData.Items, so adding it again is skipped.
            if(canEdit)
            {
                continue;   //Range item data parsed
            }
            
            //Init Commands
            parentNode = n["receive"];
            foreach (Command c in ParseCommands(parentNode))
            {
                item.AddReceiveCommand(c);
            }
            parentNode = n["commands"];
            foreach (Command c in ParseCommands(parentNode))
            {
                item.AddDailyCommand(c);
            }
            //Create levels
            ParseLevelsData(n["levels"], item);
            //Add to game data
            GameData.Items.Add(item.ID, item);
        }
    }
    private static void InitActivities(XmlNode node)
    {
        XmlNode parentNode;
        // Init player activities
        XmlNodeList nodes = node.SelectNodes("activity");
        foreach (XmlNode n in nodes)
        {
            string id = n.Attributes["id"].Value;
            bool visible = n.Attributes["visible"] != null ? bool.Parse(n.Attributes["visible"].Value) : true;
            int maxLevel = n.Attributes["max_level"] != null ? int.Parse(n.Attributes["max_level"].Value) : 0;

            //Created
            Activity activity = null;
            bool canEdit = false;
            // Activities follow the same create-or-edit rule as items, but they have no max_count
            // or category.
            if (GameData.Activities.ContainsKey(id))
            {
                activity = GameData.Activities[id] as Activity;
                activity.InitBasicStates();
                canEdit = true;
            }
            else
            {
                activity = new Activity(id, maxLevel, visible);
            }

            //Init states
            parentNode = n["states"];
            ParseStates(parentNode, (State s, bool isVisible) => {
                activity.AddState(s, true, isVisible);
            });
            if (canEdit)
            {
                continue;   //Range data parsed
            }

            //Init Commands
            parentNode = n["receive"];
            foreach (Command c in ParseCommands(parentNode))
            {
                activity.AddReceiveCommand(c);
            }
            parentNode = n["commands"];
            foreach (Command c in ParseCommands(parentNode))
            {
                activity.AddDailyCommand(c);
            }
            //Create levels
            ParseLevelsData(n["levels"], activity);

            //Add to gamedata
            GameData.Activities.Add(activity.ID, activity);
        }
    }
    private static void InitJobs(XmlNode node)
    {
        XmlNode parentNode;
        // Init player jobs
        XmlNodeList nodes = node.SelectNodes("job");
        foreach (XmlNode n in nodes)
        {
            string id = n.Attributes["id"].Value;
            bool visible = n.Attributes["visible"] != null ? bool.Parse(n.Attributes["visible"].Value) : true;
            int maxLevel = n.Attributes["max_level"] != null ? int.Parse(n.Attributes["max_level"].Value) : 0;

            //Create job or modify job
            Job job = null;
            bool canEdit = false;
            if (GameData.Jobs.ContainsKey(id))
            {
                job = GameData.Jobs[id] as Job;
                job.InitBasicStates();
                canEdit = true;
            }
            else
            {
                job = new Job(id, maxLevel, visible);
            }

            //Init states
            parentNode = n["states"];
            // Jobs use the list form of ParseStates, so every job state is added as not visible
            // whatever its visible attribute says.
            foreach (State s in ParseStates(parentNode))
            {
                job.AddState(s, true, false);
            }
            if (canEdit)
            {
                continue;   //Range data already parsed
            }

            //Init Commands
            parentNode = n["receive"];
            foreach (Command c in ParseCommands(parentNode))
            {
                job.AddReceiveCommand(c);
            }
            parentNode = n["commands"];
            foreach (Command c in ParseCommands(parentNode))
            {
                job.AddDailyCommand(c);
            }
            //Create levels
            ParseLevelsData(n["levels"], job);

            //Add to gamedata
            GameData.Jobs.Add(job.ID, job);
        }
    }
    private static void InitObjectives(XmlNode node)
    {
        // Init player objectives
        XmlNodeList nodes = node.SelectNodes("objective");
        foreach (XmlNode n in nodes)
        {
            string id = n.Attributes["id"].Value;
            bool visible = n.Attributes["visible"] != null ? bool.Parse(n.Attributes["visible"].Value) : true;

            //Modify objective
            if (GameData.Objectives.ContainsKey(id))
            {
                // A repeated objective id only resets the existing objective's basic states.
                // Nothing else in the node is read.
                GameData.Objectives[id].InitBasicStates();
                continue;
            }

            Objective obj = new Objective(id, visible);

            //Init Commands
            foreach (Command c in ParseCommands(n["commands"]))
            {
                obj.AddCommand(c);
            }

            // The achieve and open requirement lists stay separate on the objective. A missing
            // section simply adds nothing.
            foreach (Requirement c in ParseRequirements(n["achieve"]))
            {
                obj.AddRequirementToAchieve(c);
            }

            foreach (Requirement c in ParseRequirements(n["open"]))
            {
                obj.AddRequirementToOpen(c);
            }
            GameData.Objectives.Add(id, obj);
        }
    }
    /// <summary>
    /// Parse events data
    /// </summary>
    /// <param name="parentNode"></param>
    private static void InitEvents(XmlNode parentNode)
    {
        XmlNodeList nodes = parentNode.SelectNodes("event");
        foreach (XmlNode n in nodes)
        {
            string id = n.Attributes["id"].Value;
            //Modify event
            if (GameData.Events.ContainsKey(id))
            {
                // A repeated event id resets its basic states and then overwrites state values
                // from this node, with replace set to true. Its chance, max_count and other
                // attributes are ignored.
                GameData.Events[id].InitBasicStates();
                foreach (State s in ParseStates(n["states"]))
                {
                    GameData.Events[id].AddState(s, true);
                }
                continue;
            }
            //Create gameevent
            bool visible = n.Attributes["visible"] != null ? bool.Parse(n.Attributes["visible"].Value) : true;
            bool isRandom = n.Attributes["random"] != null ? bool.Parse(n.Attributes["random"].Value) : false;
            bool isGreat = n.Attributes["great"] != null ? bool.Parse(n.Attributes["great"].Value) : false;
            // With max_count -1, GameEvent.Do applies no cap on how many times the event happens.
            int maxCount = n.Attributes["max_count"] != null ? int.Parse(n.Attributes["max_count"].Value) : -1;
            // Here chance defaults to 1, not 0 as in the GameEvent constructor. Random.Range with
            // float bounds never exceeds 1, so the roll in GameEvent.Do always passes, and
            // requirements alone decide whether the event fires.
            float chance = n.Attributes["chance"] != null ? float.Parse(n.Attributes["chance"].Value, CultureInfo.InvariantCulture) : 1;
            GameEvent @event = new GameEvent(id, chance, maxCount, visible, isGreat, isRandom);

            //Parse commands
            foreach (Command c in ParseCommands(n["commands"]))
            {
                @event.AddCommand(c);
            }
            //Parse requirements
            foreach (Requirement r in ParseRequirements(n["requirements"]))
            {
                @event.AddRequirement(r);
            }
            //Parse states
            foreach (State s in ParseStates(n["states"]))
            {
                @event.AddState(s, true);
            }

            GameData.Events.Add(id, @event);
        }
    }

    private static void InitImpacts(XmlNode parentNode)
    {
        XmlNodeList nodes = parentNode.SelectNodes("impact");
        foreach (XmlNode n in nodes)
        {
            string id = n.Attributes["id"].Value;
            //Modificate  impact
            if (GameData.Impacts.ContainsKey(id))
            {
                GameData.Impacts[id].InitBasicStates();
                continue;
            }
            //Create Impact
            int duration = n.Attributes["duration"] != null ? int.Parse(n.Attributes["duration"].Value) : 0;
            string type = n.Attributes["type"] != null ? n.Attributes["type"].Value : "none";
            // The type is lowercased and parsed as positive, negative or none, with none as the
            // default. Any other text makes Enum.Parse throw, and the exception leaves Init.
            Impact.ImpactType tp = (Impact.ImpactType)Enum.Parse(typeof(Impact.ImpactType), type.ToLower());
            Impact impact = new Impact(id, tp, duration);

            //Parse commands
            foreach (Command c in ParseCommands(n["commands"]))
            {
                impact.AddCommand(c);
            }

            //Save impact
            GameData.Impacts.Add(id, impact);
        }
    }
    #region Elements parser
    /// <summary>
    /// Each child element of node becomes a State built from its name and value attributes. The
    /// callback runs before the state is appended, so it sees states in document order. A null node
    /// gives an empty list.
    /// </summary>
    private static List<State> ParseStates(XmlNode node, Action<State, bool> callback = null)
    {
        List<State> states = new List<State>();

        if (node == null) return states;
        XmlAttributeCollection attrs;
        foreach (XmlNode child in node.ChildNodes)
        {
            attrs = child.Attributes;
            // The value attribute is parsed twice, and the same number goes to both numeric
            // constructor arguments.
            State state = new State(attrs["name"].Value, float.Parse(attrs["value"].Value, CultureInfo.InvariantCulture), true, float.Parse(attrs["value"].Value, CultureInfo.InvariantCulture));
            if (callback != null)
            {
                // A missing visible attribute gives false; "true" or "false" is read through
                // Convert.ToBoolean.
                bool isVisible = attrs["visible"] != null && Convert.ToBoolean(attrs["visible"].Value);
                callback(state, isVisible);
            }
            states.Add(state);
        }

        return states;
    }
    private static List<Requirement> ParseRequirements(XmlNode node)
    {
        List<Requirement> requirements = new List<Requirement>();

        // A missing or empty section yields an empty list, so callers can pass n["…"] without
        // checking for null.
        if (node == null || node.ChildNodes.Count == 0) return requirements;

        foreach (XmlNode child in node.ChildNodes)
        {
            Requirement r = null;
            //Parse child values
            string exp = child.Attributes["exp"] != null ? child.Attributes["exp"].Value : null;
            string left = child.Attributes["left"] != null ? child.Attributes["left"].Value : null;
            string right = child.Attributes["right"] != null ? child.Attributes["right"].Value : null;
            string operation = child.Attributes["operation"] != null ? child.Attributes["operation"].Value : null;
            string id = child.Attributes["id"] != null ? child.Attributes["id"].Value : null;

            // The element name picks the requirement class. A requirement element holds an
            // expression or a comparison, while item, activity, job, objective and event elements
            // name a target by id.
            switch (child.Name)
            {
                case "requirement":
                    // If exp is present it takes precedence, and any left, operation and right
                    // attributes on the same element are ignored.
                    if (exp != null)
                    {
                        exp = ReplaceBoolSymbols(exp);
                        r = new Requirement(exp);
                    }
                    else
                    {
                        operation = ReplaceBoolSymbols(operation);
                        r = new Requirement(left, operation, right);
                    }
                    break;
                case "item":
                    // For the typed requirements, the operation text is passed on as written, with
                    // no symbol replacement.
                    r = new ItemRequirement(id, operation);
                    break;
                case "activity":
                    r = new ActivityRequirement(id, operation);
                    break;
                case "job":
                    r = new JobRequirement(id, operation);
                    break;
                case "objective":
                    r = new ObjectiveRequirement(id, operation);
                    break;
                case "event":
                    r = new EventRequirement(id, operation);
                    break;
            }

            requirements.Add(r);
        }
        return requirements;
    }

    /// <summary>
    /// Turns XML-safe words into comparison operators by plain substring replacement. The order is
    /// required: "equal" is inside "gequal", "lequal" and "notequal", so those must go first. For
    /// example, "gequal" becomes "&gt;=". If "equal" were replaced first, it would become "g==".
    /// </summary>
    private static string ReplaceBoolSymbols(string s)
    {
        s = s.Replace("gequal", ">=");
        s = s.Replace("lequal", "<=");
        s = s.Replace("notequal", "!=");
        s = s.Replace("equal", "==");
        s = s.Replace("greater", ">");
        s = s.Replace("less", "<");
        return s;
    }

    private static List<Command> ParseCommands(XmlNode node)
    {
        List<Command> commands = new List<Command>();

        if (node == null || node.ChildNodes.Count == 0) return commands;

        foreach (XmlNode child in node.ChildNodes)
        {
            Command com = null;
            //Parse child
            //attributes
            string id = child.Attributes["id"] != null ? child.Attributes["id"].Value : string.Empty;
            string type = child.Attributes["type"] != null ? child.Attributes["type"].Value.ToLower() : "change";
            string state = child.Attributes["state"] != null ? child.Attributes["state"].Value : string.Empty;
            // A '%' at either end is trimmed off the value and marks it as a percentage. For
            // example, value="10%" gives commandValue "10" and isPercent true, which turns type
            // set into SetPercent. Operator words in the value are also converted.
            string commandValue = child.Attributes["value"] != null ? child.Attributes["value"].Value.Trim(new char[] { '%' }) : null;
            if (commandValue != null)
            {
                commandValue = ReplaceBoolSymbols(commandValue);
            }
            bool isPercent = child.Attributes["value"] != null && child.Attributes["value"].Value.Contains("%");
            bool allowUndo = child.Attributes["undo"] != null && bool.Parse(child.Attributes["undo"].Value);
            // Defaults when the attributes are absent: requirement true, so requirements are
            // checked; visible true; undo false. In the player branch, multiply also defaults to
            // true.
            bool allowRequirements = child.Attributes["requirement"] == null || bool.Parse(child.Attributes["requirement"].Value);
            bool visible = child.Attributes["visible"] == null || Convert.ToBoolean(child.Attributes["visible"].Value);
            if (child.Name == "player")
            {
                PlayerCommandType cType = PlayerCommandType.Change;
                switch (type)
                {
                    // A type other than set or change keeps PlayerCommandType.Change. When no type
                    // is given, it defaults to "change".
                    case "set": cType = (isPercent) ? PlayerCommandType.SetPercent : PlayerCommandType.Set; break;
                    case "change": cType = (isPercent) ? PlayerCommandType.ChangePercent : PlayerCommandType.Change; break;
                }
                bool canBeMultiplied = child.Attributes["multiply"] == null || Convert.ToBoolean(child.Attributes["multiply"].Value);
                com = new PlayerCommand(cType, state, commandValue, canBeMultiplied);
            }
            else if (child.Name == "event")
            {
                EventCommandType cType = EventCommandType.Do;
                com = new EventCommand(cType, id);
            }
            else if (child.Name == "impact")
            {
                // The impact command type comes straight from the lowercased type attribute
                // through Enum.Parse. Text that matches no ImpactCommandType member throws.
                ImpactCommandType cType = (ImpactCommandType)Enum.Parse(typeof(ImpactCommandType), type.ToLower());
                com = new ImpactCommand(cType, id);
            }
            else   //Child Entity
            {
                // An unrecognised type keeps Change. The percent variants exist only for set and
                // change.
                EntityCommandType cType = EntityCommandType.Change;
                switch (type)
                {
                    case "set": cType = (isPercent) ? EntityCommandType.SetPercent : EntityCommandType.Set; break;
                    case "change": cType = (isPercent) ? EntityCommandType.ChangePercent : EntityCommandType.Change; break;
                    case "add": cType = EntityCommandType.Add; break;
                    case "remove": cType = EntityCommandType.Remove; break;
                    case "levelup": cType = EntityCommandType.LevelUp; break;
                    case "setlevel": cType = EntityCommandType.SetLevel; break;
                }
                switch (child.Name)
                {
                    case "item":
                        com = new ItemCommand(cType, id, state, commandValue);
                        break;
                    case "activity":
                        com = new ActivityCommand(cType, id, state, commandValue);
                        break;
                    case "job":
                        com = new JobCommand(cType, id, state, commandValue);
                        break;
                }
            }

            // These flags are set after construction, so they apply the same way to every command
            // kind.
            com.IsVisible = visible;
            com.IgnoreRequirements = !allowRequirements;
            com.AllowUndo = allowUndo;
            commands.Add(com);

        }
        return commands;
    }

    /// <summary>
    /// Each level element becomes one LevelData, added to the entity in document order. The
    /// receive, commands and levelup command sections and the requirements section are each
    /// optional.
    /// </summary>
    private static void ParseLevelsData(XmlNode node, Entity e)
    {
        if (node == null) return;
        XmlNodeList nodes = node.SelectNodes("level");
        if (nodes != null)
        {
            foreach (XmlNode lvlNode in nodes)
            {
                //Parse data
                Entity.LevelData data = new Entity.LevelData();

                string name = lvlNode.Attributes["name"] != null ? lvlNode.Attributes["name"].Value : string.Empty;
                // If experience is absent, requireExperience is -1. Name defaults to an empty
                // string.
                float exp = lvlNode.Attributes["experience"] != null ? float.Parse(lvlNode.Attributes["experience"].Value, CultureInfo.InvariantCulture) : -1;
                data.name = name;
                data.requireExperience = exp;
               

                //Parse commands
                foreach (Command c in ParseCommands(lvlNode["receive"]))
                {
                    data.AddReceiveCommand(c);
                }
                foreach (Command c in ParseCommands(lvlNode["commands"]))
                {
                    data.AddDailyCommand(c);
                }
                foreach (Command c in ParseCommands(lvlNode["levelup"]))
                {
                    data.AddLevelUpCommand(c);
                }

                //Parse requirements
                foreach (Requirement r in ParseRequirements(lvlNode["requirements"]))
                {
                    data.AddLevelUpRequirement(r);
                }
                e.AddLevelData(data);
            }
        }
    }
    #endregion
    /// <summary>
    /// Combines a file name with the streaming assets path. The Windows override in Init reaches
    /// the last branch, which uses that combined path directly.
    /// </summary>
    private static string GetPath(string file)
    {
        string path;

        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android, streaming assets sit inside the package, so the file is read through WWW
            // and copied into persistentDataPath/db. That copy's path is returned.
            var loadingPath = System.IO.Path.Combine(Application.streamingAssetsPath, file);
			var loader = new WWW(loadingPath);
			// This loop spins until the read completes, blocking the calling thread.
			while (!loader.isDone) { }
			var filepath = Application.persistentDataPath + "/db";
			// Every file name is written to the same db path, so each Android call overwrites the
			// previous copy.
			System.IO.File.WriteAllBytes(filepath, loader.bytes);
            path = filepath;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            path = System.IO.Path.Combine(Application.streamingAssetsPath, file);
        }
        else
        {
            path = System.IO.Path.Combine(Application.streamingAssetsPath, file);
        }
        return path;
    }
}
