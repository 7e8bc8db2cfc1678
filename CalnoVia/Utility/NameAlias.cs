/*
 * Maps names to aliases without regard to case, and falls back to the name itself when no alias is
 * registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalnoVia.Utility
{
    public sealed class NameAlias : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _map;

        public NameAlias()
        {
            _map = new Dictionary<string, string>(24, StringComparer.OrdinalIgnoreCase);
        }

        public bool ContainsKey(string key)
        {
            return _map.ContainsKey(key);
        }

        /// <summary>
        /// Throws on a key that is already present, including one that differs only in case.
        /// </summary>
        public void AddName(string key, string alias)
        {
            _map.Add(key, alias);
        }

        /// <summary>
        /// For example, with Foo mapped to Bar, GetAlias("FOO") returns Bar and GetAlias("Baz")
        /// returns Baz.
        /// </summary>
        public string GetAlias(string key)
        {
            if (_map.TryGetValue(key, out var name))
                return name;
            return key;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _map.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _map.GetEnumerator();
    }
}
