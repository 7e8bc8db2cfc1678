namespace CalnoVia.Genealogy
{
    using System.Linq;

    /// <summary>
    /// English date information catalog.
    /// </summary>
    public sealed class GenDateFormatInformationEnglish : IGenDateFormatInformation
    {
        /// <summary>
        /// Instantiates a new instance of the <see cref="GenDateFormatInformationEnglish"/>
        /// class.
        /// </summary>
        /// <param name="forSecondDate">
        /// <c>true</c> to build information for a second (after) date; otherwise <c>false</c>.
        /// </param>
        public GenDateFormatInformationEnglish(bool forSecondDate = false)
        {
            // The shared qualifier is "BC", even though the property is named for BCE.
            BCE = "BC";

            // Index 0 is empty, so a month number from 1 to 12 indexes its name directly. Month 0
            // or an unknown month formats as an empty string.
            Months =
            [
                string.Empty,
                "January",
                "February",
                "March",
                "April",
                "May",
                "June",
                "July",
                "August",
                "September",
                "October",
                "November",
                "December",
            ];

            // The case variants are built from the arrays above, so they keep the same length and
            // index positions. Any edit to Months is picked up here automatically.
            MonthsLowercase = Months.Select(s => s.ToLower()).ToArray();
            MonthsUppercase = Months.Select(s => s.ToUpper()).ToArray();

            // These follow the same index layout as Months: 0 is empty and 1 to 12 are January to
            // December.
            MonthAbbreviations =
            [
                string.Empty,
                "Jan",
                "Feb",
                "Mar",
                "Apr",
                "May",
                "Jun",
                "Jul",
                "Aug",
                "Sep",
                "Oct",
                "Nov",
                "Dec"
            ];

            MonthAbbreviationsLowercase = MonthAbbreviations.Select(s => s.ToLower()).ToArray();
            MonthAbbreviationsUppercase = MonthAbbreviations.Select(s => s.ToUpper()).ToArray();

            // Each modifier array has 16 slots, and callers index them by position. The first-date
            // and second-date tables must keep the same length and order, even where a slot is
            // empty.
            if (!forSecondDate)
            {
                // An empty entry means that slot prints no word before a first date.
                Modifiers =
                [
                    string.Empty,
                    string.Empty,
                    "Before",
                    "To",
                    "Estimated",
                    "About",
                    "Circa",
                    "Say",
                    "Calculated",
                    "Interpreted",
                    "After",
                    string.Empty,
                    string.Empty,
                    "Between",
                    string.Empty,
                    "From",
                ];

                // Position for position, these match Modifiers. Slot 6 is lowercase "circa", so
                // its uppercase variant becomes "CIRCA".
                ModifierAbbreviations =
                [
                    string.Empty,
                    string.Empty,
                    "Bef",
                    "To",
                    "Est",
                    "Abt",
                    "circa",
                    "Say",
                    "Cal",
                    "Int",
                    "Aft",
                    string.Empty,
                    string.Empty,
                    "Bet",
                    string.Empty,
                    "From",
                ];
            }
            else
            {
                // For a second date, only slots 13 to 15 print a word, placed between the two
                // dates. Every other slot prints nothing.
                Modifiers =
                [
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    "and",
                    "or",
                    "to",
                ];

                // Slot 15 becomes "-" here, so an abbreviated range reads as two dates joined by a
                // hyphen rather than by "to".
                ModifierAbbreviations =
                [
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    "and",
                    "or",
                    "-",
                ];
            }

            // The case variants are derived only once, here. Modifiers never change after
            // construction, but the abbreviation variants are rebuilt whenever
            // AdjustModifiersForGedcom replaces the abbreviations.
            ModifiersLowercase = Modifiers.Select(s => s.ToLower()).ToArray();
            ModifiersUppercase = Modifiers.Select(s => s.ToUpper()).ToArray();
            ModifierAbbreviationsLowercase = ModifierAbbreviations.Select(s => s.ToLower()).ToArray();
            ModifierAbbreviationsUppercase = ModifierAbbreviations.Select(s => s.ToUpper()).ToArray();

            BirthLabel = "Born";
            BirthLabelAbbreviation = "b.";

            MarriageLabel = "Married";
            MarriageLabelAbbreviation = "m.";

            DeathLabel = "Died";
            DeathLabelAbbreviation = "d.";
        }

        /// <summary>
        /// Gets the date information month names.
        /// </summary>
        /// <value>Month names.</value>
        public string[] Months { get; private set; }

        /// <summary>
        /// Gets the date information month names in lower case.
        /// </summary>
        /// <value>Month names in lower case.</value>
        public string[] MonthsLowercase { get; private set; }

        /// <summary>
        /// Gets the date information month names in upper case.
        /// </summary>
        /// <value>Month names in upper case.</value>
        public string[] MonthsUppercase { get; private set; }

        /// <summary>
        /// Gets the date information month abbreviations.
        /// </summary>
        /// <value>Month abbreviations.</value>
        public string[] MonthAbbreviations { get; private set; }

        /// <summary>
        /// Gets the date information month abbreviations in lower case.
        /// </summary>
        /// <value>Month abbreviations in lower case.</value>
        public string[] MonthAbbreviationsLowercase { get; private set; }

        /// <summary>
        /// Gets the date information month abbreviations in upper case.
        /// </summary>
        /// <value>Month abbreviations in upper case.</value>
        public string[] MonthAbbreviationsUppercase { get; private set; }

        /// <summary>
        /// Gets the date information modifiers.
        /// </summary>
        /// <value>Modifiers.</value>
        public string[] Modifiers { get; }

        /// <summary>
        /// Gets the date information modifiers in lower case.
        /// </summary>
        /// <value>Modifiers in lower case.</value>
        public string[] ModifiersLowercase { get; }

        /// <summary>
        /// Gets the date information modifiers in upper case.
        /// </summary>
        /// <value>Modifiers in upper case.</value>
        public string[] ModifiersUppercase { get; }

        /// <summary>
        /// Gets the date information modifier abbreviations.
        /// </summary>
        /// <value>Modifier abbreviations.</value>
        public string[] ModifierAbbreviations { get; private set; }

        /// <summary>
        /// Gets the date information modifier abbreviations in lower case.
        /// </summary>
        /// <value>Modifier abbreviations in lower case.</value>
        public string[] ModifierAbbreviationsLowercase { get; private set; }

        /// <summary>
        /// Gets the date information modifier abbreviations in upper case.
        /// </summary>
        /// <value>Modifier abbreviations in upper case.</value>
        public string[] ModifierAbbreviationsUppercase { get; private set; }

        /// <summary>
        /// Gets the date information BCE qualifier.
        /// </summary>
        /// <value>BCE qualifier.</value>
        public string BCE { get; }

        /// <summary>
        /// Gets the date information birth event label.
        /// </summary>
        /// <value>Birth label.</value>
        public string BirthLabel { get; private set; }

        /// <summary>
        /// Gets the date information birth event label abbreviation.
        /// </summary>
        /// <value>Birth label abbreviation.</value>
        public string BirthLabelAbbreviation { get; private set; }

        /// <summary>
        /// Gets the date information marriage event label.
        /// </summary>
        /// <value>Marriage label.</value>
        public string MarriageLabel { get; private set; }

        /// <summary>
        /// Gets the date information marriage event label abbreviation.
        /// </summary>
        /// <value>Marriage label abbreviation.</value>
        public string MarriageLabelAbbreviation { get; private set; }

        /// <summary>
        /// Gets the date information death event label.
        /// </summary>
        /// <value>Death label.</value>
        public string DeathLabel { get; private set; }

        /// <summary>
        /// Gets the date information death event label abbreviation.
        /// </summary>
        /// <value>Death label abbreviation.</value>
        public string DeathLabelAbbreviation { get; private set; }

        /// <summary>
        /// Finds existing labels and replaces with GEDCOM required labels.
        /// </summary>
        /// <param name="forSecondDate">
        /// <c>true</c> to adjust modifiers for a second (after) date; otherwise <c>false</c>.
        /// </param>
        public void AdjustModifiersForGedcom(bool forSecondDate = false)
        {
            // Only the abbreviation arrays are replaced here. Modifiers and their case variants
            // keep the values set in the constructor.
            if (!forSecondDate)
            {
                // Compared with the constructor table, slot 6 changes from "circa" to "Abt" and
                // slot 7 changes from "Say" to "Est". All other slots stay the same.
                ModifierAbbreviations =
                [
                    string.Empty,
                    string.Empty,
                    "Bef",
                    "To",
                    "Est",
                    "Abt",
                    "Abt",
                    "Est",
                    "Cal",
                    "Int",
                    "Aft",
                    string.Empty,
                    string.Empty,
                    "Bet",
                    string.Empty,
                    "From",
                ];
            }
            else
            {
                // Slot 15 changes from "-" to "to". Slots 13 and 14 stay the same.
                ModifierAbbreviations =
                [
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    "and",
                    "or",
                    "to",
                ];
            }

            // These must be rebuilt after every replacement. Without this step, the lowercase and
            // uppercase arrays would still hold the constructor's abbreviations.
            ModifierAbbreviationsLowercase = ModifierAbbreviations.Select(s => s.ToLower()).ToArray();
            ModifierAbbreviationsUppercase = ModifierAbbreviations.Select(s => s.ToUpper()).ToArray();
        }
    }
}
