/*
 * Filters tags by whether they are the primary tag for the person. The setting chooses
 * primary-only, not-primary or, for any other value, no filtering. The matching method is bound
 * once into a TagPredicate that Evaluate calls.
 */
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria
{

  [System.Diagnostics.DebuggerDisplay("{_itemTitle}")]
  internal sealed class TermTagPrimary : CriteriaTerm
    {
    #region Member Variables

    private const string kKey = "item.tag-filter-primary";
    private const string kPrimaryOnly = "primary-only";
    private const string kNonPrimaryOnly = "not-primary";
    private readonly TagPredicate _predicate;
    private readonly string _type;

    #endregion // Member Variables

    #region Initialization

    public TermTagPrimary(PropertiesContext context, XmlElement valueElement)
      {
      SetItemTitle("Tag Primary", context.File.GetValueString(valueElement, "item.title"));

      _type = context.File.GetValueString(valueElement, kKey);
      // Any other value, including an empty setting, falls back to Both, which accepts every tag.
      _predicate = _type switch
        {
        kPrimaryOnly => new TagPredicate(PrimaryOnly),
        kNonPrimaryOnly => new TagPredicate(NonPrimaryOnly),
        _ => new TagPredicate(Both)
        };
      }

    #endregion // Initialization

    #region CriteriaTerm Methods

    public override bool Evaluate(Person person, Tag tag)
      {
      return _predicate(person, tag);
      }

    private bool PrimaryOnly(Person person, Tag tag)
      {
      return tag.Participants.IsPrimaryFor(person);
      }

    private bool NonPrimaryOnly(Person person, Tag tag)
      {
      return !tag.Participants.IsPrimaryFor(person);
      }

    private bool Both(Person person, Tag tag)
      {
      return true;
      }

    /// <summary>
    /// Writes only the title followed directly by the setting text, with no separator and no base
    /// explanation.
    /// </summary>
    public override void Explain(StringBuilder sb, int depth)
      {
      AppendPrefix(sb, depth).Append(_itemTitle).AppendLine(_type);
      }

    #endregion // CriteriaTerm Methods
    }
}
