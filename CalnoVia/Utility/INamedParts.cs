/*
 * Declares a collection of named parts with string keys and string values that can be indexed,
 * enumerated as pairs, filled from a dictionary or another collection, and printed into a
 * StringBuilder.
 */
using System.Collections.Generic;
using System.Text;

namespace CalnoVia.Utility
{
    public interface INamedParts : IEnumerable<KeyValuePair<string, string>>
    {
        int Count { get; }
        string this[string name] { get; set; }
        bool ContainsKey(string key);
        IEnumerable<string> Keys { get; }
        void CopyFrom(Dictionary<string, string> parts);
        void CopyFrom(INamedParts source);
        bool TryAdd(string name, string value);
        StringBuilder Show(StringBuilder sb);
    }
}
