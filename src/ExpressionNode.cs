/*
 * Evaluates a tree of float nodes: numbers return themselves, state nodes read a State's value at
 * each call, and binary nodes evaluate both children and combine them with one operator.
 * Comparisons give 1 or 0, so their results can feed further arithmetic.
 */
using System;

public abstract class ExpressionNode
{
    public abstract float GetValue();
}

internal class BinaryExpressionNode : ExpressionNode
{
    string Operator { get; set; }
    public ExpressionNode Left { get; set; }
    public ExpressionNode Right { get; set; }

    public BinaryExpressionNode()
    { }

    public BinaryExpressionNode(string o, ExpressionNode l, ExpressionNode r)
    {
        Operator = o;
        Left = l;
        Right = r;
    }

    public override float GetValue()
    {
        // Both children are evaluated first, left then right.
        return Calculate(Left.GetValue(), Right.GetValue());
    }

    public float Calculate(float a, float b)
    {
        var result = 0.0f;
        switch (Operator)
        {
            case "+":
                result = a + b;
                break;
            case "-":
                result = a - b;
                break;
            case "*":
                result = a * b;
                break;
            case "/":
                // Division with a zero on either side gives 0 instead of infinity or NaN; 0/5
                // would give 0 anyway.
                if (a == 0.0f || b == 0.0f)
                    break;
                result = a / b;
                break;
            case "<":
                result = Convert.ToSingle(a < b);
                break;
            case ">":
                result = Convert.ToSingle(a  > b);
                break;
            case "==":
                // Equality allows a difference under 0.01, so 1.005 == 1.0 gives 1 and 1.02 == 1.0
                // gives 0.
                result = Convert.ToSingle(Math.Abs(a - b) < 0.01);
                break;
            case "!=":
                result = Convert.ToSingle(Math.Abs(a - b) > 0.01);
                break;
            case "<=":
                result = Convert.ToSingle(a <= b);
                break;
            case ">=":
                result = Convert.ToSingle(a >= b);
                break;
        }
        // An operator not listed leaves the result at 0.
        return result;
    }


}

internal class NumberExpressionNode : ExpressionNode
{
    public float Value { get; set; }

    public NumberExpressionNode()
    { }

    public NumberExpressionNode(float v)
    {
        Value = v;
    }

    public override float GetValue()
    {
        return Value;
    }

    /// <summary>
    /// Lets float and int literals stand directly where a number node is expected.
    /// </summary>
    public static implicit operator NumberExpressionNode(float v)
    {
        return new NumberExpressionNode(v);
    }

    public static implicit operator NumberExpressionNode(int v)
    {
        return new NumberExpressionNode((float)v);
    }
}

internal class StateExpressionNode : ExpressionNode
{
    State State { get; set; }

    public StateExpressionNode()
    { }

    public StateExpressionNode(State s)
    {
        State = s;
    }

    public override float GetValue()
    {
        // A node without a state evaluates to 0.
        if (State == null)
            return 0;
        return State.Value;
    }

    public static explicit operator StateExpressionNode(State s)
    {
        return new StateExpressionNode(s);
    }
}
