/*
 * Tests a person's position among a tag's participants. Evaluate walks the participant list up to
 * and including the person, counting all participants, principals and witnesses seen. It then
 * compares the count chosen by the type setting with the target index. Positions are 1-based, so
 * the first principal has principal index 1.
 */
using System;
using System.Text;
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria
{
  [System.Diagnostics.DebuggerDisplay("{_itemTitle}")]
  internal sealed class TermTagParticipantIndex : CriteriaTerm
    {
    #region Member Variables

    private const int kIndex = 0;
    private const int kIndexPrincipal = 1;
    private const int kIndexWitness = 2;

    private readonly string _type;
    private readonly int _indexType;
    private readonly int _target;

    #endregion // Member Variables

    #region Initialization

    public TermTagParticipantIndex(PropertiesContext context, XmlElement valueElement)
      {
      PropertyFile file = context.File;

      SetItemTitle("Participant Index", file.GetValueString(valueElement, "item.title"));

      _type = file.GetValueString(valueElement, "criteria-tag-participant-index.type");
      // An unknown type string throws during construction.
      _indexType = _type switch
        {
          "principal" => kIndexPrincipal,
          "witness" => kIndexWitness,
          "principal-or-witness" => kIndex,
          _ => throw new ArgumentException("Unrecognized criteria-tag-participant-index.type type: " + _type)
          };

      // A target of 0 can match only when no participant of the chosen kind is counted, for
      // example on a tag with no participants.
      _target = file.GetValueInt(valueElement, "criteria-tag-participant-index.index", false);
      }

    #endregion // Initialization

    #region CriteriaTerm Methods

    public override bool Evaluate(Person person, Tag tag)
      {
      Participants participants = tag.Participants;
      int totalIndex = 0;
      int principalIndex = 0;
      int witnessIndex = 0;
      // If the person is not found, the loop runs to the end and the counts become the tag's
      // totals. Example: with principal A, witness B and principal C, evaluating C gives total 3,
      // principal 2 and witness 1.
      for (int i = 0; i < participants.Count; i++)
        {
        totalIndex++;

        Participant participant = participants[i];
        if (participant.IsPrincipal)
          {
          principalIndex++;
          }
        else
          {
          witnessIndex++;
          }
        if (participant.Person == person)
          {
          break;
          }
        }

      int index = _indexType switch
        {
          kIndex => totalIndex,
          kIndexPrincipal => principalIndex,
          kIndexWitness => witnessIndex,
          _ => throw new ArgumentException("Invalid _indexType: " + _indexType.ToString())
          };
      return index == _target;
      }

    public override void Explain(StringBuilder sb, int depth)
      {
      base.Explain(sb, depth);

      AppendPrefix(sb, depth + 1).Append("Type: ").AppendLine(_type);
      AppendPrefix(sb, depth + 1).Append("Index: ").Append(_target).AppendLine();
      }


    #endregion // CriteriaTerm Methods
    }
}
