/*
 * Filters tags by the person's role in them: principal-only keeps tags where the person is a
 * principal, witness-only keeps the rest, and any other setting keeps every tag. The choice is
 * bound once into a TagPredicate.
 */
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria
{
  [System.Diagnostics.DebuggerDisplay("{_itemTitle}")]
  internal sealed class TermTagPrincipal : CriteriaTerm
    {
    #region Member Variables

    private const string kKey = "item.tag-filter-witnessed";
    private const string kPrincipalOnly = "principal-only";
    private const string kWitnessOnly = "witness-only";
    private readonly TagPredicate _filter;

    #endregion // Member Variables

    #region Initialization

    public TermTagPrincipal(PropertiesContext context, XmlElement valueElement)
      {
      string principal = context.File.GetValueString(valueElement, kKey);

      // The setting value itself serves as the item title.
      SetItemTitle("Tag Principal", principal);

      TagPredicate condition = principal switch
        {
        kPrincipalOnly => new TagPredicate(PrincipalOnly),
        kWitnessOnly => new TagPredicate(WitnessOnly),
        _ => new TagPredicate(Both)
        };

      _filter = condition;
      }

    #endregion // Initialization

    #region CriteriaTerm Methods

    public override bool Evaluate(Person person, Tag tag)
      {
      return _filter(person, tag);
      }

    private bool PrincipalOnly(Person person, Tag tag)
      {
      return tag.Participants.IsPrincipal(person);
      }

    private bool WitnessOnly(Person person, Tag tag)
      {
      // Any person who is not a principal of the tag passes, whether or not they are listed as a
      // participant.
      return !tag.Participants.IsPrincipal(person);
      }

    private bool Both(Person person, Tag tag)
      {
      return true;
      }


    #endregion // CriteriaTerm Methods
    }
}
