/*
 * Base for game commands that hold a value expression and a list of requirements, and that run or
 * reverse themselves through subclass hooks. Execute itself does not test requirements, so
 * CheckRequirement must be called first when they matter; undo runs only when AllowUndo is set.
 * Changes in the bound expression and in requirement results are passed on as events, so listeners
 * can refresh without polling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class Command
{
    public event Requirement.RequirementResultChanged OnRequirementResultChangedEvent;
    public event GameExpression.ExpressionChangedEvent OnExpressionChangedEvent;

    //if allow undo
    public bool AllowUndo;
    //requirements list, if any of them return false,the execution of command will fail
    readonly List<Requirement> m_requirements = new List<Requirement>();
    //state
    public string State { get; protected set; }
    //expression of value
    private GameExpression m_gameExpressionValue;

    public bool IgnoreRequirements{ get; set; }

    public GameExpression GameExpressionValue
    {
        get
        {
            return m_gameExpressionValue;
        }
        set
        {
            // Unhooking the old expression first keeps a replaced expression from still raising
            // this command's change event.
            if (m_gameExpressionValue != null)//unbind old expression
            {
                m_gameExpressionValue.OnExpressionChanged -= OnGameExpressionChanged;
                m_gameExpressionValue = null;
            }

            m_gameExpressionValue = value;
            if (m_gameExpressionValue != null)
            {
                m_gameExpressionValue.OnExpressionChanged += OnGameExpressionChanged;
            }
        }
    }

    //return value of expression
    public float Value
    {
        get
        {
            // No expression, or an empty expression text, counts as 0.
            if (this.GameExpressionValue != null && this.GameExpressionValue.ExpressionString != string.Empty)
            {
                var v = Convert.ToSingle(this.GameExpressionValue.Value);
                return v;
            }
            return 0;
        }
    }

    public bool IsVisible = true;

    #region Constructor and Init
    protected Command(){}

    public bool CheckRequirement(int count=1)
    {
        // No requirements, or IgnoreRequirements set, passes; otherwise the first failing
        // requirement ends the loop and fails the check.
        if (m_requirements.Count == 0 ||IgnoreRequirements)
        {
            return true;
        }
        foreach (var r in m_requirements)
        {
            if (!r.Check(count))
            {
                return false;
            }
        }
        return true;
    }

    public void AddRequirement(Requirement r)
    {
        // Duplicates are skipped, so each requirement is checked and subscribed only once.
        if (!m_requirements.Contains(r))
        {
            m_requirements.Add(r);
            r.OnRequirementResultChanged += OnRequirementResultChanged;
        }
    }
    #endregion

    #region Command execution
    public void Execute(int count=1)
    {
        DoCommand(count);    
    }

    public void UnExecute(int count=1)
    {
        if (AllowUndo)
        {
            UndoCommand(count);
        }   
    } 

    protected abstract void DoCommand(int count);

    protected abstract void UndoCommand(int count);
    #endregion

    private void OnGameExpressionChanged(GameExpression e)
    {
        if (OnExpressionChangedEvent != null)
        {
            OnExpressionChangedEvent.Invoke(e);
        }
    }

    private void OnRequirementResultChanged(Requirement r)
    {
        // Result changes from always-true requirements are not passed on.
        if (r.GetType() != typeof(AlwaysTrueRequirement) && OnRequirementResultChangedEvent != null)
        {
            OnRequirementResultChangedEvent.Invoke(r);
        }
    }
}
