/*
 * Declares lookup of property values by string key, with an existence check.
 */
namespace CalnoVia.Utility
{
    public interface IPropertyCollection
    {
        string GetPropertyValue(string key);
        bool HasProperty(string key);
    }
}
