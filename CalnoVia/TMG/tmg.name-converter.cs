/*
 * Builds TagName objects from the TMG name table. Each name is added to its person as a tag with
 * that person as principal participant, and the primary row becomes the person's Name. After every
 * row is indexed, name-part values are loaded and display formatters are assigned in parallel,
 * both working over the same name index. The person converter must already hold every person a
 * name row refers to, because a missing person stops the conversion.
 */
using System.Linq;

namespace CalnoVia.TMG;

internal sealed class NameConverter
{
    private static readonly CalnoVia.Utility.ILogger log = CalnoVia.Utility.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());
    private readonly Project _project;
    private readonly IPrinterCodes _codes;
    private readonly TmgTagTypes _tmgTagTypes;
    private readonly PersonConverter _people;
    private readonly CalnoVia.Utility.IndexById<CalnoVia.Genealogy.TagName> names;

    internal CalnoVia.Genealogy.TagName this[int id] => names[id];
    internal CalnoVia.Utility.IndexById<CalnoVia.Genealogy.TagName> Names => names;

    internal NameConverter(Project project)
    {
        _project = project;
        _codes = project.PrinterCodes;
        _tmgTagTypes = project.TagTypes;
        _people = project.PersonConverter;
        names = new CalnoVia.Utility.IndexById<CalnoVia.Genealogy.TagName>(project.NameTable.HighestID + 1);
    }

    internal void Convert()
    {
        ConvertNames();
        // Both actions read the filled index, so ConvertNames has to finish first. Parallel.Invoke
        // returns only when both are done, and it rethrows their failures inside an
        // AggregateException.
        System.Threading.Tasks.Parallel.Invoke(
            () => _project.LoadNamePartValues(names),
            AssignStyles
        );
    }

    private void ConvertNames()
    {
        foreach (var row in _project.NameTable)
            ConvertName(row);
    }

    private void ConvertName(TmgNameRow row)
    {
        var person = _people.ByPersonNumber(row.PersonNumber);
        // A row whose person does not resolve throws before the try, so it is logged here without
        // a person ID.
        if (person == null)
        {
            log.Error("Error loading person for name record");
            log.Info(row.ToString());
            throw new System.ArgumentException("Invalid person record number");
        }
        try
        {
            var tagType = _tmgTagTypes.GetTagType(row.TagTypeID);
            var exclude = false;
            var sentence = string.Empty;
            // Only non-primary names get a sentence and can be excluded. A primary name always
            // keeps exclude false and an empty sentence.
            if (!row.Primary)
            {
                sentence = TmgTagTypes.GetParticipantSentence(row.Sentence, _project.SentenceLanguage);
                (exclude, sentence) = _project.TagTypes.AdjustExcludedSentence(sentence);
                // With no custom sentence, the exclusion rules of role "00001" can exclude the
                // name, but only when the project ignores excluded tags.
                if (!exclude && string.IsNullOrEmpty(sentence) && _project.IgnoreExcludedTags && TmgTagTypes.RoleIsExcluded(tagType.Roles, "00001", person))
                    exclude = true;
            }
            var tagName = new CalnoVia.Genealogy.TagName(tagType, person)
            {
                Excluded = exclude
            };
            // Indexed by row ID so that AssignStyles can use the same ID to find this row's
            // StyleID in the name table.
            names.AddItem(tagName, row.ID);
            if (row.Primary)
                person.Name = tagName;
            var dateValue = row.Date;
            tagName.Date = TmgDate.GetGenDate(dateValue);
            var sortDateValue = row.SortDate;
            if (sortDateValue.Equals(dateValue))
                tagName.SortDate = tagName.Date;
            else
                tagName.SortDate = TmgDate.GetGenDate(sortDateValue);
            // The person is the name's Principal participant. It is primary exactly when the row
            // is, and it carries the same exclusion flag as the tag.
            var participant = new CalnoVia.Genealogy.Participant(person, CalnoVia.Genealogy.ParticipantCode.Principal, row.Primary, "00001")
            {
                Excluded = exclude
            };
            tagName.InferGiven = row.InferGiven;
            tagName.InferSurname = row.InferSurname;
            if (sentence.Length > 0)
                participant.Sentence = sentence;
            tagName.Participants.Add(participant);
            person.Tags.Add(tagName);
            // Notes are skipped when memos are suppressed, and for primary names also when
            // primary-name memos are suppressed.
            if (row.Note.Length > 0 && !_project.SuppressMemo)
                if (!row.Primary || !_project.SuppressPrimaryNameMemo)
                {
                    _codes.Source = $"{tagType.Label} (name) for person #{person.ID}";
                    Memo.GetSplitParts(_codes, tagName.Memo, "Note", row.Note, _project);
                }
        }
        catch (System.Exception e)
        {
            log.Error("Error loading name record {0} for person #{1}: {2}", row.ID.ToString("N0"), person.ID.ToString("N0"), e.Message);
            log.Info(row.ToString());
            throw;
        }
    }

    /// <summary>
    /// Walks every slot up to HighestID, skipping empty ones. Each name gets the formatter for its
    /// row's StyleID, or the standard formatter when no "N" style is stored under that ID.
    /// </summary>
    private void AssignStyles()
    {
        var formatters = GetFormatters();
        for (int index = 0, length = names.HighestID + 1; index < length; index++)
        {
            var name = names.GetItemOrNull(index);
            if (name != null)
                name.Formatter = formatters.GetItemOrNull((int)_project.NameTable[index].StyleID) ?? CalnoVia.Genealogy.TagName.StandardFormatter;
        }
    }

    private CalnoVia.Utility.IndexById<CalnoVia.Genealogy.FormatNameWithTemplate> GetFormatters()
    {
        // The index is sized by the highest "N" style ID plus one. Other styles count as -1, so a
        // table with no "N" style gives size 0.
        var formatters = new CalnoVia.Utility.IndexById<CalnoVia.Genealogy.FormatNameWithTemplate>(_project.StyleTable.Max(style => style.TypeCode == 'N' ? style.ID : -1) + 1);
        var standardNamePartNameSpan = _project.GetStandardNamePartNames();
        foreach (var style in _project.StyleTable)
        {
            if (style.TypeCode == 'N') // Formatter specific to name style
            {
                var partMap = Project.GetPartMap(style.Name, style.Labels, standardNamePartNameSpan);
                formatters.AddItem(
                    new CalnoVia.Genealogy.FormatNameWithTemplate(_project.Parser, partMap, style.OutputTemplate, style.SurnameDisplayTemplate, style.Name),
                    style.ID
                );
            }
        }
        return formatters;
    }
}
