namespace CalnoVia.Properties;

/// <summary>
/// Checks text entered for a property; named by a text definition's validator attribute.
/// </summary>
public interface IPropertyValidator
{
    bool IsValid(string text);
}
