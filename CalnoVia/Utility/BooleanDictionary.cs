/*
 * Maps string names to flags, where a name never set reads as false.
 */
using System.Collections.Generic;

namespace CalnoVia.Utility;
public class BooleanDictionary
{
    private readonly Dictionary<string, bool> _dictionary;

    public BooleanDictionary()
    {
        _dictionary = [];
    }

    public bool this[string name]
    {
        get => GetValue(name);
        set => SetValue(name, value);
    }

    /// <summary>
    /// Returns the stored value so that a set can be used inside an expression.
    /// </summary>
    public bool SetValue(string name, bool value)
    {
        _dictionary[name] = value;
        return value;
    }

    public bool GetValue(string name)
    {
        _dictionary.TryGetValue(name, out bool value);
        return value;
    }
}
