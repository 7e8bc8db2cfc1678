/*
 * Builds genealogy TagEvent objects from the TMG event table, then attaches witness rows to them
 * as participants, then creates families from marriage events. Convert runs these three passes in
 * a fixed order, and each pass relies on the one before it. People, places and names come from
 * converters the project already holds, so those converters must be filled for lookups to resolve.
 * In the first two passes, a failing row is logged or wrapped and the error is rethrown, so one
 * bad record stops the conversion.
 */
namespace CalnoVia.TMG;

internal class EventConverter
{
    private static readonly CalnoVia.Utility.ILogger log = CalnoVia.Utility.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());
    private readonly Project _project;
    private readonly IPrinterCodes _printerCodes;
    private readonly TmgTagTypes _tmgTagTypes;
    private readonly PersonConverter _people;
    private readonly PlaceConverter _places;
    /// <summary>
    /// Sized to the event table's highest ID plus one, so each event row's ID can be used directly
    /// as its slot.
    /// </summary>
    private readonly CalnoVia.Utility.IndexById<CalnoVia.Genealogy.TagEvent> _events;

    internal EventConverter(Project project)
    {
        _project = project;
        _events = new CalnoVia.Utility.IndexById<CalnoVia.Genealogy.TagEvent>(_project.EventTable.HighestID + 1);
        _printerCodes = project.PrinterCodes;
        _tmgTagTypes = project.TagTypes;
        _people = project.PersonConverter;
        _places = project.PlaceConverter;
    }

    internal CalnoVia.Genealogy.TagEvent this[int id] => _events[id];
    internal CalnoVia.Utility.IndexById<CalnoVia.Genealogy.TagEvent> Events => _events;

    /// <summary>
    /// Counts event rows that finished ConvertEvent without an exception. Because a failure
    /// rethrows, this equals the number of rows handled before the one that failed.
    /// </summary>
    internal int Converted { get; private set; }

    internal void Convert()
    {
        ConvertEvents();
        // Must follow ConvertEvents, because each witness row finds its event in _events by
        // EventID.
        ConvertParticipants();
        // Runs last so that witness rows have already marked principals and primaries on marriage
        // events before families are built from them.
        AddFamiliesFromMarriages();
    }

    private void ConvertEvents()
    {
        foreach (var row in _project.EventTable)
            ConvertEvent(row);
    }

    private void ConvertEvent(TmgEventRow row)
    {
        // Declared outside the try so the catch can report it. It stays 0 if reading row.ID itself
        // throws.
        var id = 0;
        try
        {
            id = row.ID;
            var tagType = _tmgTagTypes.GetTagType(row.TagTypeID);
            var tagEvent = new CalnoVia.Genealogy.TagEvent(tagType);
            // The event is indexed before its date, place and note are filled, so if a later step
            // fails the partly built event stays in the index.
            _events.AddItem(tagEvent, id);
            var dateValue = row.Date;
            tagEvent.Date = TmgDate.GetGenDate(dateValue);
            var sortDateValue = row.SortDate;
            // Reuses the date already parsed rather than parsing the same value a second time.
            if (sortDateValue.Equals(dateValue))
                tagEvent.SortDate = tagEvent.Date;
            else
                tagEvent.SortDate = TmgDate.GetGenDate(sortDateValue);
            var placeId = row.PlaceID;
            // Place IDs 0 and 1 add no place. A higher ID is looked up with GetItemOrNull, and the
            // result is passed to AddPlace as returned.
            if (placeId > 1)
                tagEvent.AddPlace(_places.Places.GetItemOrNull(placeId));
            if (row.Note.Length > 0 && !_project.SuppressMemo)
            {
                // Source describes the current record while codes are replaced. For example, a tag
                // labelled Birth with PER1 = 0 and PER2 = 5, where person number 5 has ID 1234,
                // gives "Birth (event) for person #1,234".
                _printerCodes.Source = $"{tagType.Label} (event){GetIDsForMessage(row.PER1, row.PER2)}";
                Memo.GetSplitParts(_printerCodes, tagEvent.Memo, "Note", row.Note, _project);
            }
            // PER1 and PER2 become non-primary Principal participants; a zero or unresolved number
            // adds nothing.
            AddParticipant(tagEvent, row.PER1);
            AddParticipant(tagEvent, row.PER2);
            Converted++;
        }
        catch (System.Exception ex)
        {
            // Reports the event number and its principals, writes the row text when there is any,
            // and rethrows so the whole conversion stops at this row.
            log.Error("Error loading event #{0}{1}: {2}", id.ToString("N0"), GetIDsForMessage(row.PER1, row.PER2), ex.Message);
            var rowText = row.ToString();
            if (rowText != null)
                log.Info(rowText);
            throw;
        }
    }

    /// <summary>
    /// Builds a suffix naming up to two principals by their converted IDs, lower person number
    /// first. Numbers of 0 or below are left out, and a number that does not resolve shows "?". For
    /// example, p1 = 7 and p2 = 3, where 3 maps to ID 12 and 7 does not resolve, gives " for person
    /// #12 and #?". Two zeros give an empty string.
    /// </summary>
    private string GetIDsForMessage(int p1, int p2)
    {
        var sb = CalnoVia.Text.StringBuilderPool.Get();
        void AddID(int id)
        {
            if (id > 0)
            {
                var person = _people.ByPersonNumber(id);
                sb.Append(sb.Length == 0 ? " for person #" : " and #");
                sb.Append(person != null ? person.ID.ToString("N0") : "?");
            }
        }
        try
        {
            AddID(System.Math.Min(p1, p2));
            AddID(System.Math.Max(p1, p2));
            return sb.ToString();
        }
        finally
        {
            // Runs after ToString has produced the result, so returning the pooled builder does
            // not affect the string handed back.
            CalnoVia.Text.StringBuilderPool.Return(sb);
        }
    }

    /// <summary>
    /// Returns true only when the number is non-zero, resolves to a person, and a Principal
    /// participant has been appended.
    /// </summary>
    private bool AddParticipant(CalnoVia.Genealogy.TagEvent tagEvent, int personNumber)
    {
        if (personNumber == 0)
            return false;
        var person = _people.ByPersonNumber(personNumber);
        if (person == null)
            return false;
        var participant = new CalnoVia.Genealogy.Participant(person, CalnoVia.Genealogy.ParticipantCode.Principal, false, null);
        tagEvent.Participants.Add(participant);
        return true;
    }

    private void ConvertParticipants()
    {
        foreach (var row in _project.WitnessTable)
        {
            try
            {
                ConvertParticipant(row);
            }
            catch (System.Exception e)
            {
                // The person is looked up again only for the message and shows "?" if it does not
                // resolve. The original error is kept as the inner exception.
                var person = _project.PersonConverter.ByPersonNumber(row.PersonNumber);
                var personId = person != null ? person.ID.ToString() : "?";
                throw new System.Exception($"Error converting participant to event, record={row.ID}, person={personId}, role={row.RoleName}, eventId={row.EventID}", e);
            }
        }
    }

    /// <summary>
    /// Finds the event and person for a witness row and works out the sentence and whether the tag
    /// is excluded for this person. It then either updates a participant already present from
    /// PER1/PER2 or adds a new Witness.
    /// </summary>
    private void ConvertParticipant(TmgEventWitnessRow row)
    {
        // An EventID with no indexed event ends in an exception, which ConvertParticipants wraps
        // with the row details.
        var tagEvent = _events[row.EventID];
        var person = _people.ByPersonNumber(row.PersonNumber);
        var exclude = false;
        var sentence = TmgTagTypes.GetParticipantSentence(row.Sentence, _project.SentenceLanguage);
        (exclude, sentence) = _project.TagTypes.AdjustExcludedSentence(sentence);
        if (tagEvent.TagType.Group == CalnoVia.Genealogy.TagGroup.Internal)
        {
            var tagName = tagEvent.TagType.Name;
            if (tagName.Equals("FamilySectionNote") || tagName.Equals("NarrativeChildren"))
                sentence = TmgTagTypes.ConvertFSN(sentence);
        }
        var roleName = row.RoleName;
        var role = tagEvent.TagType.GetRoleByName(roleName);
        // An unknown role name is logged and replaced by "00001", the role name the name converter
        // gives principals. role.Label is read below, so the tag type must define that role.
        if (role == null)
        {
            log.Error("Invalid role converting participant to event, record={0}, person={1}, role={2}, eventId={3}", row.ID.ToString(), person.ID.ToString(), row.RoleName, row.EventID.ToString());
            roleName = "00001";
            role = tagEvent.TagType.GetRoleByName(roleName);
        }
        // Role-based exclusion is checked only when the sentence did not already exclude and is
        // empty. A non-empty custom sentence leaves the person included.
        if (!exclude && string.IsNullOrEmpty(sentence))
            exclude = TmgTagTypes.RoleIsExcluded(tagEvent.TagType.Roles, roleName, person);
        var primary = row.Primary;
        CalnoVia.Genealogy.Participant participant;
        // The witness memo is stored on the event under "@<person ID>@", for example "@57@".
        // GetSplitParts also names extra parts "@57@2", "@57@3" when the memo holds "||".
        if (!string.IsNullOrEmpty(row.Memo))
        {
            var name = $"@{person.ID}@";
            Memo.GetSplitParts(_printerCodes, tagEvent.Memo, name, row.Memo, _project);
        }
        // A person already added from PER1/PER2 is updated in place: primary is taken from this
        // row and Sequence is reset to 0. A new person is added as Witness, non-primary, with
        // the row's sequence.
        participant = tagEvent.Participants.Get(person);
        if (participant != null)
        {
            var newParticipant = new CalnoVia.Genealogy.Participant(person, CalnoVia.Genealogy.ParticipantCode.Principal, primary, roleName, role.Label)
            {
                Sentence = sentence,
                Sequence = 0
            };
            participant.Update(newParticipant);
            // A witness row that marks an existing participant primary also makes this event the
            // person's Birth or Death when the tag group is Birth or Death.
            if (primary)
            {
                if (tagEvent.TagType.Group == CalnoVia.Genealogy.TagGroup.Birth)
                    person.Birth = tagEvent;
                else if (tagEvent.TagType.Group == CalnoVia.Genealogy.TagGroup.Death)
                    person.Death = tagEvent;
            }
        }
        else
        {
            participant = new CalnoVia.Genealogy.Participant(person, CalnoVia.Genealogy.ParticipantCode.Witness, false, roleName, role.Label)
            {
                Sentence = sentence,
                Sequence = row.Sequence
            };
            tagEvent.Participants.Add(participant);
        }
        // A NameID above 0 links the participant to a specific name record. It is found only if
        // the name converter has already indexed that record; otherwise Name is set to null.
        if (row.NameID > 0)
            participant.Name = _project.NameConverter.Names.GetItemOrNull(row.NameID);
        // An excluded tag keeps the participant on the event but is not added to the person's own
        // tag list.
        if (!exclude)
            person.Tags.Add(tagEvent);
    }

    private void AddFamiliesFromMarriages()
    {
        foreach (var tagEvent in _events)
        {
            if (tagEvent.TagType.Group == CalnoVia.Genealogy.TagGroup.Marriage)
                FamilyFromMarriage(tagEvent);
        }
    }

    private void FamilyFromMarriage(CalnoVia.Genealogy.TagEvent tagMarriage)
    {
        // Only participants whose IsPrincipal holds are treated as spouses. A marriage with none,
        // or with more than two, gets no family.
        var principals = tagMarriage.Participants.Filter(participant => { return participant.IsPrincipal; });
        if (principals.Count != 2 && principals.Count != 1)
            return;
        // With a single principal the partner is null, so the lookup below looks for a family in
        // which this person has no spouse.
        var secondEntry = principals.Count == 2 ? principals[1] : null;
        var secondPerson = secondEntry != null ? secondEntry.Person : null;
        var family = GetFamilyBySpouse(principals[0].Person, secondPerson);
        // A family that already exists for the same couple ends the method, so a second marriage
        // event for them creates no further family.
        if (family != null)
            return;
        family = new CalnoVia.Genealogy.Family(_project.GetNextFamilyID())
        {
            Marriage = tagMarriage
        };
        // Each principal becomes a parent once. The Get check keeps a person listed twice among
        // the principals from being added twice.
        for (int index = 0; index < principals.Count; index++)
        {
            var participant = principals[index];
            if (family.Participants.Get(participant.Person) == null)
                AddFamilyMemberParent(family, participant);
        }
    }

    /// <summary>
    /// Scans the person's families for the first one in which the spouse of this person is the
    /// given partner, compared by reference. A null partner matches a family where GetSpouseOf
    /// finds no spouse. Returns null when nothing matches.
    /// </summary>
    private static CalnoVia.Genealogy.Family GetFamilyBySpouse(CalnoVia.Genealogy.Person person, CalnoVia.Genealogy.Person partner)
    {
        var families = person.Families;
        for (int index = 0; index < families.Count; index++)
        {
            var family = families[index];
            var spousePerson = family.Participants.GetSpouseOf(person)?.Person;
            if (spousePerson == partner)
                return family;
        }
        return null;
    }

    /// <summary>
    /// Adds the person with a parent code chosen from their gender and keeps their primary flag. It
    /// also adds the family to the person's Families list, which is what lets GetFamilyBySpouse
    /// find it for later marriages.
    /// </summary>
    private static void AddFamilyMemberParent(CalnoVia.Genealogy.Family family, CalnoVia.Genealogy.Participant parent)
    {
        var participantCode = parent.CodeByGenderForParent();
        family.Participants.Add(new CalnoVia.Genealogy.Participant(parent.Person, participantCode, parent.IsPrimary, null));
        parent.Person.Families.Add(family);
    }
}
