/*
 * Declares a parsed expression that reports its result type and string value, and prints itself
 * into a StringBuilder.
 */
using System.Text;

namespace CalnoVia.VariableExpression
{
    public enum ExpressionType { Boolean, Integer, String, Varies }
    public interface IExpression
    {
        ExpressionType ExpressionType { get; }
        string ValueAsString { get; }
        void Print(StringBuilder sb);
   }
}
