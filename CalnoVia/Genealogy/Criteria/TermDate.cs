/*
 * Shares the date comparison used by date-based terms. A subclass supplies GetDate to pull a
 * GenDateRange from a person, optionally for one tag, and Evaluate hands that range to the
 * DateComparer built at construction.
 */
namespace CalnoVia.Genealogy.Criteria
{
    using System;
    using System.Diagnostics;
    using System.Xml;

    using CalnoVia.Properties;

    [DebuggerDisplay("{_itemTitle}")]
    internal class TermDate : CriteriaTerm
    {
        #region Private Fields

        /// <summary>
        /// Protected so subclasses can use the same comparer directly.
        /// </summary>
        protected readonly DateComparer _dateComparer;

        #endregion Private Fields

        #region Constructors

        public TermDate(PropertiesContext context, XmlElement valueElement)
        {
            SetItemTitle("Date", context.File.GetValueString(valueElement, "item.title"));

            _dateComparer = new DateComparer(context, valueElement);
        }

        public TermDate(string op, string date1, string date2)
        {
            _dateComparer = new DateComparer(op, date1, date2);
        }

        #endregion Constructors

        #region Evaluate

        public override bool Evaluate(Person person)
        {
            GenDateRange date = GetDate(person, null);
            return _dateComparer.Evaluate(date);
        }

        public override bool Evaluate(Person person, Tag tag)
        {
            GenDateRange date = GetDate(person, tag);
            return _dateComparer.Evaluate(date);
        }

        /// <summary>
        /// Parses the string through DateComparer.GetDate and never calls GetDate below, so it
        /// works on a TermDate that does not override GetDate.
        /// </summary>
        public bool Evaluate(string date)
        {
            return _dateComparer.Evaluate(DateComparer.GetDate(date));
        }

        #endregion Evaluate

        /// <summary>
        /// A class that does not override this throws NotSupportedException from both person
        /// Evaluate overloads.
        /// </summary>
        protected virtual GenDateRange GetDate(Person person, Tag? tag)
        {
            throw new NotSupportedException();
        }
    }
}
