/*
 * Wraps an NCalc expression whose text can name game states in the form "type.state" or
 * "type.id.state". Such references are bracketed so NCalc treats them as parameters. When one is
 * evaluated, GetState finds the state, subscribes to its change event and supplies its value as a
 * float. A state change marks the result stale and raises OnExpressionChanged. Value reuses the
 * last result unless something changed, a reference was not found, or Rand was used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NCalc;

public class GameExpression
{

    private static readonly List<GameExpression> m_cachedExpressions = new List<GameExpression>();
    /// <summary>
    /// One generator for every Rand call, so draws in quick succession differ.
    /// </summary>
    private static readonly System.Random m_random = new System.Random();
	/// <summary>
	/// For "player.money", group 1 is "player", group 2 is empty and group 3 is "money"; for
	/// "item.x.price" the groups are "item", "x" and "price".
	/// </summary>
	private static readonly string m_statePattern = @"([A-z]+)\.?(\w+)?\.(\w+)";
    private static readonly Regex m_statePatternRegex = new Regex(m_statePattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

    private List<State> m_subscribedStates = new List<State>();
    public List<State> SubscribedStates
    {
        get { return m_subscribedStates; }
    }

    private object m_cachedValue;
    /// <summary>
    /// Cleared once Rand is used, so every later read evaluates again.
    /// </summary>
    private bool m_canBeCached = true;

	/// <summary>
	/// Set when a reference had no matching state; Value then rebuilds the expression before a
	/// read, which retries the lookup.
	/// </summary>
	protected bool ExistUnsubscribedStates = false;
	protected bool Changed = true;

    public event ExpressionChangedEvent OnExpressionChanged;
    public delegate void ExpressionChangedEvent(GameExpression e);

    private GameExpression(string exp)
    {
        if (exp == null)
        {
            throw new System.ArgumentException("Expression string cannot be null");
        }
        else if (exp == string.Empty)
        {
            throw new System.ArgumentException("Expression string cannot be empty");
        }

        ExpressionString = exp;
        SetExpression(ExpressionString);
    }

    public object Value
    {
        get
        {
			if (!Changed && !ExistUnsubscribedStates && m_canBeCached)
			{
				return m_cachedValue;
			}

			if (ExistUnsubscribedStates) SetExpression(ExpressionString);

            // A missing or malformed expression yields 0 with a log entry. An exception during
            // evaluation is printed and rethrown to the caller.
            if (m_expression == null)
            {
                UnityEngine.Debug.LogError("Expression is null: " + ExpressionString);
                return 0;                 
            }
            if (m_expression.HasErrors())
            {
                UnityEngine.Debug.LogError("Expression has error: " + m_expression.Error + " in expression string: " + ExpressionString);
                return 0;
            }
            try
            {
                var result = m_expression.Evaluate();

                m_cachedValue = result;

                Changed = false;
                return result;
            }
            catch (Exception e)
            {
                Console.WriteLine("Expression error: " + e.Message);
                throw;
            }
        }
    }

    public string ExpressionString { get; private set; }

    private Expression m_expression;

    public void SetExpression(float val)
    {
        // Replaces the formula with a constant written in invariant culture, with no parameter
        // handler attached. ExpressionString keeps the old text. EarnMoneyBonus uses this to set
        // its payout.
        m_expression = new Expression(val.ToString(System.Globalization.CultureInfo.InvariantCulture));
        m_expression.Evaluate();
		Changed = true;
    }

    public void SetExpression(string exp)
    {
        if (exp == null) return;

        // Brackets every match, so "player.money + 1" becomes "[player.money] + 1".
        exp = m_statePatternRegex.Replace(exp, new MatchEvaluator(InsertSquereBrackets));
        m_expression = new Expression(exp);

        m_expression.EvaluateParameter += delegate (string name, ParameterArgs args)
                                                {
                                                    // The name arrives without brackets; matching it
                                                    // again splits it into type, id and state.
                                                    var groups = m_statePatternRegex.Match(name);

                                                    var token = GetState(groups.Groups[1].Value, groups.Groups[2].Value, groups.Groups[3].Value);
                                                    // An unknown reference evaluates as 0.0 instead of
                                                    // failing.
                                                    if (token == null)
                                                    {
                                                        args.Result = 0.0;
                                                    }
                                                    else
                                                    {
                                                        args.Result = Convert.ToSingle(token.Value);
                                                    }
                                                };

        m_expression.EvaluateFunction += NCalcFunctionExtension;
        // Evaluating once at once resolves every parameter, which subscribes to the states now
        // rather than on first read. A malformed expression is left to Value, which logs it.
        if (!m_expression.HasErrors())
            m_expression.Evaluate();

        Changed = true;
    }

    private void NCalcFunctionExtension(string name, FunctionArgs args)
    {
        if (name == "Rand")
        {
            m_expression.Options = EvaluateOptions.NoCache;
            m_canBeCached = false;

            // Rand() returns any non-negative int, Rand(n) a value from 0 to n − 1, and Rand(a, b)
            // a value from a to b − 1. Other function names get no result here.
            if (args.Parameters.Length == 0)
            {
                args.Result = m_random.Next();
            }
            else if (args.Parameters.Length == 1)
            {
                args.Result = m_random.Next(Convert.ToInt32(args.Parameters[0].Evaluate()));
            }
            else
            {
                var arg1 = args.Parameters[0].Evaluate();
                var arg2 = args.Parameters[1].Evaluate();
                args.Result = m_random.Next(Convert.ToInt32(arg1), Convert.ToInt32(arg2));
            }
        }
    }

    public static GameExpression CreateExpression(string s)
    {
        if (s == null)
        {
            return null;
        }

        // Reuses an instance with exactly the same text when the list holds one; otherwise builds
        // a new one. Null gives null, and an empty string throws from the constructor.
        var tmp = m_cachedExpressions.Find(a => a.ExpressionString == s);
        if (tmp == null)
        {
            tmp = new GameExpression(s);
        }

        return tmp;
    }

    private State GetState(string type, string id, string state)
    {
        State tmp = null;
        // The type is compared case-insensitively, and the id is ignored for "player". An unknown
        // type, or an id with no match, leaves the result null.
        switch (type.ToLower())
        {
            case "player":
                {
                    tmp = Player.Instance.GetPlayerState(state);
                    break;
                }
            case "item":
                {
                    var entity = GameData.GetItem(id);
                    if (entity != null)
                    {
                        tmp = entity.GetState(state);
                    }
                    break;
                }
            case "activity":
                {
                    var entity = GameData.GetActivity(id);
                    if (entity != null)
                    {
                        tmp = entity.GetState(state);
                    }
                    break;
                }
            case "objective":
                {
                    var obj = GameData.GetObjective(id);
                    if (obj != null)
                    {
                        tmp = obj.GetState(state);
                    }
                    break;
                }
            case "event":
                {
                    var evt = GameData.GetEvent(id);
                    if (evt != null)
                    {
                        tmp = evt.GetState(state);
                    }
                    break;
                }
            case "impact":
                {
                    var impact = GameData.GetImpact(id);
                    if (impact != null)
                    {
                        tmp = impact.GetState(state);
                    }
                    break;
                }
            case "job":
                {
                    var entity = GameData.GetJob(id);
                    if (entity != null)
                    {
                        tmp = entity.GetState(state);
                    }
                    break;
                }
        }

        if (tmp != null)
        {
            // Each state is subscribed once per expression, even when the text names it several
            // times.
            if (!m_subscribedStates.Contains(tmp))
            {
                m_subscribedStates.Add(tmp);
                tmp.OnStateChanged += OnStateUpdate;
            }
            return tmp;
        }

        ExistUnsubscribedStates = true;
        
        return null;
    }

    private static string InsertSquereBrackets(Match m)
    {
        return "[" + m.Value + "]";
    }

    private void OnStateUpdate(State s)
    {
		Changed = true;
        if (OnExpressionChanged != null)
        {
            OnExpressionChanged(this);
        }
    }

    /// <summary>
    /// Lets a plain string such as "player.money * 2" be assigned wherever a GameExpression is
    /// expected.
    /// </summary>
    public static implicit operator GameExpression(string s)
    {
        return CreateExpression(s);
    }

    public static explicit operator GameExpression(float s)
    {
        // Invariant culture keeps 0.5 as "0.5" on locales that write a decimal comma.
        return CreateExpression(s.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

}
