/*
 * Declares a parameter whose value is produced on demand as a string.
 */
namespace CalnoVia.VariableFormatter.EmitExpression
{
    public interface IParameter
    {
        string GetValue();
    }
}
