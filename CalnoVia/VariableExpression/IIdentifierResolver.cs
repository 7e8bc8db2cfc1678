/*
 * Declares mapping of a raw identifier string to a resolved string.
 */
namespace CalnoVia.VariableExpression
{
    public interface IIdentifierResolver
    {
        string Resolve(string rawIdentifier);
    }
}
