/*
 * Matches people by whether they have a primary image exhibit, or by whether they lack one, as the
 * primary-image setting selects.
 */
using System.Diagnostics;
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    sealed class TermPersonImage : CriteriaTerm
    {
        private readonly bool _hasImage;

        public TermPersonImage(PropertiesContext context, XmlElement valueElement)
        { 
            SetItemTitle("Person Image", context.File.GetValueString(valueElement, "item.title"));
            // Only the exact, case-sensitive text true selects has-image. Any other value selects
            // lacks-image.
            _hasImage = context.File.GetValueString(valueElement, "criteria.primary-image").Equals("true");
        }
        public override bool Evaluate(Person person)
        {
            // The first exhibit that is both primary and an image settles the result. If there is
            // none, the term matches only when a missing image was asked for.
            foreach (Exhibit exhibit in person.Exhibits)
            {
                if (exhibit.IsPrimary.IsTrue()
                    && exhibit.ExhibitType == ExhibitType.Image)
                {
                    return _hasImage;
                }
            }

            return !this._hasImage;
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            AppendPrefix(sb, depth + 1).Append("Has Image: ").AppendLine(_hasImage.ToString());
        }
    }
}
