/*
 * Holds a property key as a group and a subkey, which are split on or joined with a dot.
 */
using CalnoVia.Text;


namespace CalnoVia.Properties
{
    public sealed class PropertyGroupAndSubkey
    {
        private const char cDelimiter = '.';
        private const string sDelimiter = ".";
        
        /// <summary>
        /// Joins with a dot, so Combine("font", "size") gives "font.size".
        /// </summary>
        public static string Combine(string group, string subKey) => group + sDelimiter + subKey;

        public string Group { get; private set; }
        public string Subkey { get; private set; }

        public PropertyGroupAndSubkey(string group, string subkey)
        {
            Group = group;
            Subkey = subkey;
        }

        public PropertyGroupAndSubkey(string key)
        {
            (Group, Subkey, var index) = key.SplitAt(cDelimiter);
            // An index of -1 means no dot was found, and the subkey then takes the group's value.
            if (index == -1)
            {
                Subkey = Group;
            }
        }

        public override string ToString() => Combine(Group, Subkey);
    }
}
