/*
 * Supplies each person's last change date to the inherited date comparison, ignoring the tag.
 */
using System.Diagnostics;
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("TermPersonLastEdited, {" + nameof (_itemTitle) + "}")]
    sealed class TermPersonLastEdited : TermDate
    {
        public TermPersonLastEdited(PropertiesContext context, XmlElement valueElement)
            : base(context, valueElement) 
        {
        }

        protected override GenDateRange GetDate(Person person, Tag? tag)
        {
            // A change date with no depth is reported as unassigned instead of being converted.
            if (person.ChangeDate.Depth == DateDepth.None)
            {
                return GenDateRange.Unassigned;
            }

            return new GenDateRange(person.ChangeDate.DateTime);
        }
    }
}
