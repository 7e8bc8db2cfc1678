/*
 * Passes people whose generation distance below a subject lies between a minimum and a maximum.
 * The constructor fetches a descendant-direction RelativeGeneration for the subject from
 * Database.RelativeGenerations, honouring the include-spouses flag. Evaluate only looks up the
 * person's generation in it.
 */
namespace CalnoVia.Genealogy.Criteria
{
    using System.Diagnostics;
    using System.Text;
    using System.Xml;

    using CalnoVia.Properties;

    [DebuggerDisplay("{_itemTitle}")]
    internal sealed class TermDescendantGen : CriteriaTerm
    {
        #region Private Fields

        private readonly RelativeGeneration _relativeGen;
        private readonly int _max;
        private readonly int _min;

        #endregion Private Fields

        #region Constructors

        public TermDescendantGen(PropertiesContext context, XmlElement valueElement)
        {
            PropertyFile file = context.File;

            SetItemTitle("Descendant Generations", file.GetValueString(valueElement, "item.title"));

            int subjectId = file.GetValueInt(valueElement, "criteria.subject");
            bool incSpouses = file.GetValueBoolean(valueElement, "criteria.include-spouses");

            _min = file.GetValueInt(valueElement, "criteria.generations-min");
            _max = file.GetValueInt(valueElement, "criteria.generations-max");

            // The subject ID is not stored in this class; Explain reads it back from
            // _relativeGen.SubjectId.
            _relativeGen = Database.RelativeGenerations.GetRelativeGeneration(subjectId, RelativeGeneration.Direction.Descendants, incSpouses);
        }

        #endregion Constructors

        #region Evaluate

        public override bool Evaluate(Person person)
        {
            int gen = _relativeGen.Generation(person.ID);
            // Both bounds are inclusive: with min 1 and max 2, generations 1 and 2 pass and
            // generation 3 fails.
            return gen >= _min && gen <= _max;
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            AppendPrefix(sb, depth + 1).Append("Subject: #").AppendLine(_relativeGen.SubjectId.ToString());
            AppendPrefix(sb, depth + 1).Append("Min: ").AppendLine(_min.ToString());
            AppendPrefix(sb, depth + 1).Append("Max: ").AppendLine(_max.ToString());
        }

        #endregion Evaluate
    }
}
