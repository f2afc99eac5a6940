using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns commands into the description lines of objectives and impacts: what a command changes,
/// with the names localized through LanguageController, and its signed amount, coloured by whether
/// the command is good for the player.
/// </summary>
public static class DescriptionHelpers
{
    /// <summary>
    /// The colour as the "RRGGBB" that a &lt;color=#...&gt; tag takes.
    /// </summary>
    public static string ColorToHex(Color32 c)
    {
        return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
    }

    #region Positive

    /// <summary>
    /// Every state of the game is better higher (money, gold, needs, experience...), so a command
    /// is good when it raises its state: a change by a positive amount, a set to a value not
    /// below the current one, a set to 100 percent or more. Getting, levelling up and adding a
    /// positive impact are good; losing, and adding a negative impact, are bad. An event is good
    /// when it is a great one or when all its own commands are.
    /// </summary>
    public static bool IsCommandPositive(Command c)
    {
        if (c is PlayerCommand p)
        {
            switch (p.CommandType)
            {
                case PlayerCommandType.Set:
                    return IsSetPositive(p.Value, Player.Instance.GetPlayerState(p.State));
                case PlayerCommandType.SetPercent:
                    return p.Value >= 100f;
                default:
                    return p.Value >= 0f;
            }
        }

        if (c is EntityCommand e)
        {
            switch (e.CommandType)
            {
                case EntityCommandType.Add:
                case EntityCommandType.LevelUp:
                case EntityCommandType.SetLevel:
                    return true;
                case EntityCommandType.Remove:
                    return false;
                case EntityCommandType.Set:
                    Entity entity = GetEntity(e);
                    return IsSetPositive(e.Value, entity != null ? entity.GetState(e.State) : null);
                case EntityCommandType.SetPercent:
                    return e.Value >= 100f;
                default:
                    return e.Value >= 0f;
            }
        }

        if (c is ImpactCommand i)
        {
            Impact impact = GameData.GetImpact(i.ID);
            bool negative = impact != null && impact.Type == Impact.ImpactType.negative;
            return i.CommandType == ImpactCommandType.add ? !negative : negative;
        }

        if (c is EventCommand ev)
        {
            GameEvent gameEvent = GameData.GetEvent(ev.ID);
            // Commands that fire further events are not followed, so events firing each other
            // cannot loop here.
            return gameEvent != null
                   && (gameEvent.Great
                       || gameEvent.Commands.TrueForAll(x => !(x is EventCommand) && IsCommandPositive(x)));
        }

        return true;
    }

    private static bool IsSetPositive(float value, State current)
    {
        return current == null ? value >= 0f : value >= current.Value;
    }

    #endregion

    #region Description

    /// <summary>
    /// One line for the command, count times over, e.g. "money +$500", "energy -10",
    /// "money +10%", "car +1", "gym level +1", "car speed +5", "flu +3 days". Set modes show the
    /// value the state is set to, e.g. "mood = 50".
    /// </summary>
    public static string GetCommandDescription(Command c, int count = 1)
    {
        if (c is PlayerCommand p)
        {
            bool set = p.CommandType == PlayerCommandType.Set || p.CommandType == PlayerCommandType.SetPercent;
            bool percent = p.CommandType == PlayerCommandType.ChangePercent || p.CommandType == PlayerCommandType.SetPercent;
            return Join(Localize(p.State), FormatAmount(p.Value * count, p.State, set, percent));
        }

        if (c is EntityCommand e)
        {
            string name = Localize(e.ID);
            switch (e.CommandType)
            {
                case EntityCommandType.Add:
                    return Join(name, FormatAmount(EntityAmount(e, count), null, false, false));
                case EntityCommandType.Remove:
                    return Join(name, FormatAmount(-EntityAmount(e, count), null, false, false));
                case EntityCommandType.LevelUp:
                    return Join(name, Localize("level"), FormatAmount(count, null, false, false));
                case EntityCommandType.SetLevel:
                    return Join(name, Localize("level"), FormatAmount(e.Value, null, true, false));
                default:
                    bool set = e.CommandType == EntityCommandType.Set || e.CommandType == EntityCommandType.SetPercent;
                    bool percent = e.CommandType == EntityCommandType.ChangePercent || e.CommandType == EntityCommandType.SetPercent;
                    return Join(name, Localize(e.State), FormatAmount(e.Value * count, e.State, set, percent));
            }
        }

        if (c is ImpactCommand i)
        {
            Impact impact = GameData.GetImpact(i.ID);
            if (impact == null || impact.Duration == 0)
                return Localize(i.ID);
            int days = impact.Duration * count * (i.CommandType == ImpactCommandType.remove ? -1 : 1);
            return Join(Localize(i.ID), FormatAmount(days, null, false, false), Localize("days"));
        }

        if (c is EventCommand ev)
        {
            return Localize(ev.ID);
        }

        return string.Empty;
    }

    /// <summary>
    /// How many copies an add or remove moves: an item command with a value moves that many,
    /// whatever the count; a job is held once; otherwise one per count.
    /// </summary>
    private static float EntityAmount(EntityCommand e, int count)
    {
        if (e is ItemCommand && e.GameExpressionValue != null)
            return e.Value;
        if (e is JobCommand)
            return 1f;
        return count;
    }

    private static string FormatAmount(float value, string state, bool set, bool percent)
    {
        if (percent)
            return string.Format(set ? "= {0:#,0.##}%" : "{0:+#,0.##;-#,0.##}%", value);
        if (state == "money")
            return string.Format(set ? "= {0:$#,0;-$#,0}" : "{0:+$#,0;-$#,0}", value);
        return string.Format(set ? "= {0:#,0.##}" : "{0:+#,0.##;-#,0.##}", value);
    }

    #endregion

    private static Entity GetEntity(EntityCommand e)
    {
        if (e is ItemCommand)
            return GameData.GetItem(e.ID);
        if (e is ActivityCommand)
            return GameData.GetActivity(e.ID);
        if (e is JobCommand)
            return e.ID == string.Empty ? Player.Instance.CurrentJob : GameData.GetJob(e.ID);
        return null;
    }

    private static string Localize(string id)
    {
        return string.IsNullOrEmpty(id) ? string.Empty : LanguageController.GetStringByID(id);
    }

    /// <summary>
    /// The non-empty parts, separated by spaces.
    /// </summary>
    private static string Join(params string[] parts)
    {
        var used = new List<string>();
        foreach (string part in parts)
        {
            if (!string.IsNullOrEmpty(part))
                used.Add(part);
        }
        return string.Join(" ", used);
    }
}
