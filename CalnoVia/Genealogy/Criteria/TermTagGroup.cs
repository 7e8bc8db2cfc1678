/*
 * Matches a tag by the group of its tag type. The operator and group name come from the settings,
 * and Evaluate tests the tag type's group for equality or inequality.
 */
using System;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria
{
  [System.Diagnostics.DebuggerDisplay("{_itemTitle}")]
  internal sealed class TermTagGroup : CriteriaTerm
    {
    #region Member Variables

    private readonly TagGroup _group;
    private readonly bool _equals;

    #endregion // Member Variables

    #region Initialization

    public TermTagGroup(PropertiesContext context, XmlElement valueElement)
      {
      PropertyFile file = context.File;

      string operatorString = file.GetValueString(valueElement, "criteria-event-group.operator");
      // Any operator other than 'equals', compared without case, means not-equal.
      _equals = operatorString.EqualsIgnoreCase("equals");

      string groupString = file.GetValueString(valueElement, "criteria-event-group.group");
      // A group name that Enum.TryParse cannot parse falls back to TagGroup.None, so 'equals' then
      // matches only tags in group None.
      if (Enum.TryParse(groupString, out TagGroup group))
        {
        _group = group;
        }
      else
        {
        _group = TagGroup.None;
        }

      SetItemTitle("Tag Group", _group.GetName());
      }

    #endregion // Initialization

    #region CriteriaTerm Methods

    public override bool Evaluate(Person person, Tag tag)
      {
      if (_equals)
        {
        return tag.TagType.Group == _group;
        }

      return tag.TagType.Group != _group;
      }


    #endregion // CriteriaTerm Methods
    }
}
