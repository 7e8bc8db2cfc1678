namespace CalnoVia.VariableExpression;

/// <summary>
/// The allowable values for precedence when parsing expressions
/// </summary>
public static class BindingPower
{
    /// <summary>
    /// The level of precedence for assignment.
    /// </summary>
    public static readonly int Assignment = 2;

    /// <summary>
    /// The level of precedence for logical operations.
    /// </summary>
    public static readonly int Logical = Assignment + 2;

    /// <summary>
    /// The level of precedence for comparison operations.
    /// </summary>
    public static readonly int Comparison = Logical + 2;

    /// <summary>
    /// The level of precedence for the conditional expression.
    /// </summary>
    public static readonly int Conditional = Comparison + 2;

    /// <summary>
    /// The level of precedence for addition and subtraction.
    /// </summary>
    public static readonly int Sum = Conditional + 2;

    /// <summary>
    /// The level of precedence for multiplication.
    /// </summary>
    public static readonly int Product = Sum + 2;

    /// <summary>
    /// The level of precedence for exponentiation.
    /// </summary>
    public static readonly int Exponent = Product + 2;

    /// <summary>
    /// The level of precedence for prefixed expressions.
    /// </summary>
    public static readonly int Prefix = Exponent + 2;

    /// <summary>
    /// The level of precedence for postfixed expressions.
    /// </summary>
    public static readonly int PostFix = Prefix + 2;

    /// <summary>
    /// The level of precedence for a function call.
    /// </summary>
    public static readonly int Call = PostFix + 2;
}
