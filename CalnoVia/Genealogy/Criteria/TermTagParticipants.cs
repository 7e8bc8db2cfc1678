/*
 * Counts a tag's participants and tests one count against the configured comparison. There are six
 * possible counts: all or other participants, principals and witnesses, where 'other' leaves out
 * the person being evaluated. The type setting picks an index into the count array at
 * construction, and Evaluate fills the array and passes the chosen entry to the comparer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria
{

  [System.Diagnostics.DebuggerDisplay("{_itemTitle}")]
  internal sealed class TermTagParticipants : CriteriaTerm
    {
    #region Member Variables

    private const int kIndexAllParticipants = 0;
    private const int kIndexOtherParticipants = 1;
    private const int kIndexAllPrincipals = 2;
    private const int kIndexOtherPrincipals = 3;
    private const int kIndexAllWitnesses = 4;
    private const int kIndexOtherWitnesses = 5;

    private readonly CountComparison _comparison;
    private readonly ICountCompare _comparer;
    private readonly string _type;
    private readonly int _countIndex;
    /// <summary>
    /// Counts used when the tag has exactly one participant, who is treated as the evaluated person
    /// and as a principal: one participant and one principal in all, and zero for every other
    /// count.
    /// </summary>
    private readonly int[] _onePrincipal = new int[6] { 1, 0, 1, 0, 0, 0 };
    #endregion // Member Variables

    #region Initialization

    public TermTagParticipants(PropertiesContext context, XmlElement valueElement)
      {
      PropertyFile file = context.File;

      SetItemTitle("Participants", file.GetValueString(valueElement, "item.title"));

      _comparison = new CountComparison(context, valueElement);
      _comparer = _comparison.Comparer;

      _type = file.GetValueString(valueElement, "criteria-tag-participants.type");
      _countIndex = _type switch
        {
          "all-participants" => kIndexAllParticipants,
          "other-participants" => kIndexOtherParticipants,
          "all-principals" => kIndexAllPrincipals,
          "other-principals" => kIndexOtherPrincipals,
          "all-witnesses" => kIndexAllWitnesses,
          "other-witnesses" => kIndexOtherWitnesses,
          _ => throw new ArgumentException("Unrecognized criteria-tag-participants.type type: " + _type)
          };
      }

    #endregion // Initialization

    #region CriteriaTerm Methods

    public override bool Evaluate(Person person, Tag tag)
      {
      Participants participants = tag.Participants;
      // The single-participant case skips both the loop and the principal lookup.
      if (participants.Count == 1)
        {
        return _comparer.Compare(_onePrincipal[_countIndex]);
        }

      // The array entries follow the order of the kIndex constants.
      int[] counts = new int[6];
      counts[kIndexAllParticipants] = participants.Count;
      counts[kIndexOtherParticipants] = participants.Count - 1;
      for (int i = 0; i < participants.Count; i++)
        {
        if (participants[i].IsPrincipal)
          {
          counts[kIndexAllPrincipals]++;
          }
        else
          {
          counts[kIndexAllWitnesses]++;
          }
        }

      // Each 'other' count drops one from the group the person belongs to, and a person who is not
      // a principal is counted as a witness. Example: with 2 principals and 3 witnesses and the
      // person a witness, other-principals is 2 and other-witnesses is 2, while other-participants
      // is Count - 1.
      bool isPrincipal = participants.IsPrincipal(person);
      if (isPrincipal)
        {
        counts[kIndexOtherPrincipals] = counts[kIndexAllPrincipals] - 1;
        counts[kIndexOtherWitnesses] = counts[kIndexAllWitnesses];
        }
      else
        {
        counts[kIndexOtherPrincipals] = counts[kIndexAllPrincipals];
        counts[kIndexOtherWitnesses] = counts[kIndexAllWitnesses] - 1;
        }
      return _comparer.Compare(counts[_countIndex]);
      }

    public override void Explain(StringBuilder sb, int depth)
      {
      base.Explain(sb, depth);

      AppendPrefix(sb, depth + 1).Append("Type: ").AppendLine(_type);
      AppendPrefix(sb, depth + 1).Append("Operator: ").AppendLine(_comparison.Operator);
      AppendPrefix(sb, depth + 1).Append("Comparand: ").AppendLine(_comparison.Comparand.ToString());
      }


    #endregion // CriteriaTerm Methods
    }
}
