/*
 * Date criterion that tests the tag's own date, which it supplies to the TermDate base through the
 * GetDate override; the person argument is ignored.
 */
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria
{

  [System.Diagnostics.DebuggerDisplay("TermTagDate, {_itemTitle}")]
  internal sealed class TermTagDate : TermDate
  {

  public TermTagDate(PropertiesContext context, XmlElement valueElement)
    : base(context, valueElement)
    {
    }

  protected override GenDateRange GetDate(Person person, Tag tag)
    {
    return tag.Date;
    }

  }
}
