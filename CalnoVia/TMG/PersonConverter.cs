/*
 * Builds genealogy Person objects from the project's person table and files each one in two
 * indexes, one keyed by the row's REF_ID and one by its PER_NO. The constructor sizes both indexes
 * from the table's highest values. Convert must therefore run before the indexer, People or
 * ByPersonNumber are used. GetIdsForPersonNumber reads the person-number index to build a short
 * label that shows both numbers.
 */
using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.TMG;

public sealed class PersonConverter {
    private readonly IndexById<Person> _people;
    private readonly IndexById<Person> _personByPersonNumber;
    private readonly Project _project;

    public Person this[int id] => _people[id];

    public IndexById<Person> People => _people;

    public Person? ByPersonNumber(int personNumber) => _personByPersonNumber.GetItemOrNull(personNumber);

    internal PersonConverter(Project project) {
        _project = project;
        // Sized one past HighestID so that the highest reference ID is itself a usable slot.
        _people = new IndexById<Person>(project.PersonTable.HighestID + 1);
        // The person-number index is sized the same way, from the largest PER_NO in the table.
        int maxPer_No = project.PersonTable.Max(row => row.PER_NO);
        _personByPersonNumber = new IndexById<Person>(maxPer_No + 1);
    }

    internal void Convert() {
        foreach (var personRow in _project.PersonTable) {
            ConvertPerson(personRow);
        }
    }

    private void ConvertPerson(TmgPersonRow row) {
        // The Person takes the row's REF_ID, and that same ID becomes its key in _people below.
        var person = new Person(row.REF_ID);
        SetGender(person, row.SEX);
        SetLiving(person, row.LIVING);
        SetAttribute(person, "Reference", row.REFERENCE);
        SetAttribute(person, "BirthOrder", row.BIRTHORDER);
        SetAttribute(person, "MultipleBirth", row.MULTIBIRTH);
        SetAttribute(person, "Adopted", row.ADOPTED);
        SetAttribute(person, "AncestorInterest", row.ANCE_INT);
        SetAttribute(person, "DescendantInterest", row.DESC_INT);
        // Custom flags are written after the standard attributes, so a flag whose key matches one
        // of those names writes over that name's value.
        if (row.CustomFlagCount > 0) {
            foreach (var flag in row.CustomFlags) {
                SetAttribute(person, flag.Key, flag.Value);
            }
        }
        SetChangeDate(person, row.LAST_EDIT);

        _people.AddItem(person, person.ID);
        _personByPersonNumber.AddItem(person, row.PER_NO);
    }

    /// <summary>
    /// Example: person number 12 whose Person has ID 40 gives "ID #40/12"; an unknown person number
    /// gives "ID #?/12".
    /// </summary>
    public string GetIdsForPersonNumber(int personNumber) {
        var sb = StringBuilderPool.Get();
        try {
            var found = ByPersonNumber(personNumber);
            if (found is not null) {
                sb.Append("ID #").Append(found.ID);
            }
            else {
                sb.Append("ID #?");
            }
            sb.Append('/').Append(personNumber);
            return sb.ToString();
        }
        finally {
            // The text is copied out by ToString before the pooled builder goes back in finally.
            StringBuilderPool.Return(sb);
        }
    }

    private static void SetChangeDate(Person person, DateTime? last_edit) {
        if (last_edit.HasValue) {
            // The change date keeps only day precision; a null LAST_EDIT leaves ChangeDate as it
            // was.
            person.ChangeDate = new DateTimeDepth(last_edit.GetValueOrDefault(), DateDepth.Day);
        }
    }

    private static void SetAttribute(Person person, string attributeName, string value) => person.Attributes[attributeName] = value;

    private static void SetAttribute(Person person, string attributeName, char value) => person.Attributes[attributeName] = value.ToString();

    private static void SetGender(Person person, char value) {
        // Lower-case letters are folded to upper case, and every other value, blank included,
        // becomes 'U'.
        person.Gender = value switch {
            'F' or 'f' => 'F',
            'M' or 'm' => 'M',
            _ => 'U'
        };
    }

    private static void SetLiving(Person person, char value) {
        // Only an exact upper-case 'N' marks the person deceased, through the flag trigger; any
        // other value leaves the person unchanged.
        if (value.Equals('N')) {
            person.SetDeceased(DeceasedTrigger.Flag);
        }
    }
}
