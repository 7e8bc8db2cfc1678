namespace CalnoVia.VariableExpression;

/// <summary>
/// A simple identifier resolver that bracket-delimits identifiers beginning with a percent sign.
/// </summary>
internal class IdentifierResolver : IIdentifierResolver
{
    /// <summary>
    /// rawIdentifier must be non-empty, because index 0 is read unguarded. "%x" becomes "[%x]", and
    /// "x" is returned unchanged.
    /// </summary>
    public string Resolve(string rawIdentifier)
    {
        // identifiers beginning with % are wrapped in [] to make them valid variable formatter expressions
        return rawIdentifier[0] == '%' ? $"[{rawIdentifier}]" : rawIdentifier;
    }
}
