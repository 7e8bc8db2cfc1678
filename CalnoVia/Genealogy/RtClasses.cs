/*
 * Collects generated CSS classes in insertion order and deduplicates them by a caller-supplied
 * key, compared without regard to case. Each new class gets a name derived from its CSS property
 * and value, built only from letters, digits and hyphens.
 */
using CalnoVia.Text;

namespace CalnoVia.Genealogy;

public sealed class RtClasses
{
    private const string kAllowedChars
        = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    public RtClasses()
    {
        Classes = [];
        _keys = new Dictionary<string, RtClass>(StringComparer.OrdinalIgnoreCase);
    }

    public List<RtClass> Classes { get; }

    /// <summary>
    /// An existing key returns the first class stored under it, even when the parameter or value
    /// differ. Only Item1 of value.SplitAt(',') goes into the name, while the rule keeps the whole
    /// value.
    /// </summary>
    internal RtClass Add(string key, string parameter, string value)
    {
        if (_keys.TryGetValue(key, out var existing))
        {
            return existing;
        }
        
        var keyAdjustedValue = value.SplitAt(',').Item1;
        var name = GetName(parameter, keyAdjustedValue);
        var rtClass = new RtClass(parameter, name, value);
        Classes.Add(rtClass);
        _keys.Add(key, rtClass);
        
        return rtClass;
    }

    internal bool Contains(string key)
    {
        return _keys.ContainsKey(key);
    }
    
    /// <summary>
    /// Known properties get a two-letter code and others are copied as they are; every character of
    /// the value outside kAllowedChars becomes a hyphen. For example "color" with "#ff0000" gives
    /// "rt-tc-ff0000", and "font-size" with "1.5em" gives "rt-fs-1-5em".
    /// </summary>
    private static string GetName(string parameter, string value)
    {
        var sb = StringBuilderPool.Get(parameter.Length + value.Length);
        try
        {
            sb.Append("rt-");
            switch (parameter)
            {
                case "background-color":
                    sb.Append("bc");
                    // The value must be non-empty for both colour cases, because value[0] is read
                    // before any length check.
                    if (value[0] == '#')
                    {
                        value = value.Substring(1);
                    }
                    break;

                case "color":
                    sb.Append("tc");
                    if (value[0] == '#')
                    {
                        value = value.Substring(1);
                    }
                    break;
                
                case "font-family":
                    sb.Append("ff");
                    value = value.Replace("'", string.Empty)
                                 .Replace("\"", string.Empty);
                    break;

                case "font-size":
                    sb.Append("fs");
                    break;

                default:
                    sb.Append(parameter);
                    break;
            }

            sb.Append('-');

            for (var i = 0; i < value.Length; i++)
            {
                var c = value[i];

                if (kAllowedChars.IndexOf(value[i]) != -1)
                {
                    sb.Append(c);    
                }
                else
                {
                    sb.Append('-');
                }
            }

            return sb.ToString();
        }
        finally
        {
            // The string is taken before the builder goes back to the pool, so the returned name
            // does not depend on later reuse of the builder.
            StringBuilderPool.Return(sb);
        }
    }

    private readonly Dictionary<string, RtClass> _keys;
}
