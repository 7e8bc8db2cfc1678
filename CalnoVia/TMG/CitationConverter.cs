/*
 * Turns each row of the project's citation table into a Citation and attaches it to the event or
 * name that refers to it. Convert builds a fresh sparse index keyed by row ID. Each row is
 * filtered, matched to a Source through the source converter, filled with memo parts and then
 * handed to AddToParent. Parents are looked up in the event and name converters, so their items
 * must already be present when Convert runs.
 */
using System;
using System.Reflection;
using CalnoVia.Genealogy;
using CalnoVia.Utility;
// ReSharper disable ReturnValueOfPureMethodIsNotUsed

namespace CalnoVia.TMG
{
    internal class CitationConverter
    {
        private const char RLTypeEvent = 'E';
        private const char RLTypeName = 'N';
        private const char RLTypeRelationship = 'F';
        private const char RLTypeSource = 'M';
        private static readonly ILogger log = LogManager.GetLogger(MethodInfo.GetCurrentMethod());

        private readonly Project _project;
        private readonly IPrinterCodes _printerCodes;
        private readonly bool _ignoreExcludedCitations;

        internal CitationConverter(Project project)
        {
            _project = project;
            _printerCodes = project.PrinterCodes;
            _ignoreExcludedCitations = project.IgnoreExcludedCitations;
        }

        /// <summary>
        /// Null until Convert runs; the indexer and Citations read it directly.
        /// </summary>
        private SparseIndexById<Citation> citations = null;
        internal IIndexById<Citation> Citations => citations;
        /// <summary>
        /// Counts only citations that found a parent, not every indexed one.
        /// </summary>
        internal int Converted { get; private set; }
        internal Citation this[int id] => citations[id];

        internal void Convert()
        {
            citations = new SparseIndexById<Citation>();

            foreach (TmgCitationRow row in _project.CitationTable)
            {
                ConvertCitation(row);
            }
        }

        private void ConvertCitation(TmgCitationRow row)
        {
            if (_ignoreExcludedCitations && row.Exclude)
            {
                return;
            }

            // Citations on sources or relationships are dropped before the source lookup, so they
            // are neither indexed nor logged.
            if (row.ReferrerCode is RLTypeSource or RLTypeRelationship)
            {
                return;
            }

            Source source = _project.SourceConverter.ByMajNum(row.SourceID);

            // A missing source skips the row after logging; no Citation is indexed for it.
            if (source is null)
            {
                log.Error("Citation #{0} has unknown source {1} (Parent code='{2}', Parent id='{3}')", row.ID.ToString(), row.SourceID.ToString(), row.ReferrerCode, row.ReferrerID.ToString());
                return;
            }

            Citation citation = new (source)
            {
                Sequence = row.Sequence
            };

            // Indexed by row ID before the parent is resolved, so a citation whose parent is not
            // found still appears in Citations.
            citations.AddItem(citation, row.ID);
            // Set before the memo parts are read, so they run with this context; source 12 gives
            // "citation to source #12".
            _printerCodes.Source = $"citation to source #{source.ID}";

            Memo.GetSplitParts(_printerCodes, citation.Parts, "CD", row.CitationDetail, _project);
            Memo.GetSplitParts(_printerCodes, citation.Parts, "CM", row.CitationMemo, _project);
            Memo.GetPart(_printerCodes, citation.Parts, "CREF", row.CitationReference, _project);

            // Runs after all three part groups are added.
            citation.FindHrefPart();

            AddToParent(citation, row.ReferrerCode, row.ReferrerID);
        }

        private void AddToParent(Citation citation, char referrerCode, int referrerId)
        {
            // Only 'E' and 'N' referrers resolve; any other code, or an ID with no item, yields
            // null and the citation is left unattached.
            Tag parent = referrerCode switch
            {
                RLTypeEvent => (Tag)_project.EventConverter.Events.GetItemOrNull(referrerId),
                RLTypeName => (Tag)_project.NameConverter.Names.GetItemOrNull(referrerId),
                _ => null
            };

            if (parent is not null)
            {
                ++Converted;

                _ = parent.Citations.Add(citation);
            }
        }
    }
}
