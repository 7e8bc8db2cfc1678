/*
 * Converts the source-related TMG table rows into Source objects, each with named parts and a
 * formatter built from templates. Convert runs element conversion and source-type conversion in
 * parallel, then converts sources, which read the element maps and the source-type dictionaries
 * filled by those two steps. A source's part names start from the standard group names and are
 * replaced by element names that its foot, short and bib templates reference.
 * ConvertPersonElements and AddRepositoryLinks are later passes over the already converted
 * sources, adding person names and primary repository parts. SourceElement maps an element name to
 * its group and its base and part names, and SourceType holds templates keyed by rule set together
 * with a lazily built shared formatter.
 */
using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace CalnoVia.TMG
{
    public sealed class SourceConverter
    {
        static readonly ILogger log = LogManager.GetLogger(MethodInfo.GetCurrentMethod());
        /// <summary>
        /// Maps a standard type number and a custom type ID to a SourceType; GetSourceRule picks
        /// one of the three rule-set strategies once, in the constructor.
        /// </summary>
        private delegate SourceType GetSourceTypeMethod(int sourType, int custType);
        private readonly Project _project;
        private readonly IPrinterCodes _codes;
        private readonly RuleSet _sourceRule;
        /// <summary>
        /// Maps element names to part names; it is passed to every formatter so that template
        /// variables resolve to the keys stored in Source.Parts.
        /// </summary>
        private readonly NameAlias elementAliases;
        /// <summary>
        /// Keys come from SourceType.GetNameKey, the rule-set number, a dot and the type name,
        /// compared ignoring case; only the first type with a given key is kept.
        /// </summary>
        private readonly Dictionary<string, SourceType> _sourceTypeByName;
        /// <summary>
        /// Keys come from SourceType.GetTypeKey, the rule-set number, a dot and the type number, so
        /// equal numbers in different rule sets do not collide.
        /// </summary>
        private readonly Dictionary<string, SourceType> _sourceTypeByType;
        /// <summary>
        /// Keyed by the source row's ID, whereas Sources is keyed by the row's SourceID; ByMajNum
        /// and AddRepositoryLinks look sources up here.
        /// </summary>
        private readonly IndexById<Source> _sourceByMajNum;
        /// <summary>
        /// Lets GetPartNames get back to the raw row from a Source's ID.
        /// </summary>
        private readonly IndexById<TmgSourceRow> _sourceRowBySourceId;
        private GetSourceTypeMethod GetSourceType;

        /// <summary>
        /// Set by whichever Primary-flagged type row is converted last, and null if there is none;
        /// every lookup strategy falls back to it.
        /// </summary>
        internal SourceType PrimarySourceType { get; private set; }
        public readonly Dictionary<string, SourceElement> SourceElements;

        internal SourceConverter(Project project)
        {
            _project = project;
            _codes = project.PrinterCodes;
            SourceElements = new(StringComparer.OrdinalIgnoreCase);
            elementAliases = new NameAlias();
            _sourceTypeByName = new Dictionary<string, SourceType>(StringComparer.OrdinalIgnoreCase);
            _sourceTypeByType = new Dictionary<string, SourceType>(StringComparer.OrdinalIgnoreCase);
            // Also assigns the GetSourceType delegate, which AssignFormatter and GetTemplates
            // call, so it has to run in the constructor.
            _sourceRule = this.GetSourceRule(project.SourceRule);
            // Capacity HighestID + 1 leaves room for every ID from 0 through HighestID.
            Sources = new(_project.SourceTable.HighestID + 1);
            _sourceByMajNum = new(Sources.Capacity);
            _sourceRowBySourceId = new(Sources.Capacity);
        }

        public IndexById<Source> Sources { get; private set; }

        /// <summary>
        /// Returns null when no source row had that ID.
        /// </summary>
        public Source ByMajNum(int majNum)
        {
            return _sourceByMajNum.GetItemOrNull(majNum);
        }

        public void Convert()
        {
            // The two steps write disjoint state: elements and aliases on one side, and the type
            // dictionaries and PrimarySourceType on the other. ConvertSources runs only after both
            // have finished because it reads both.
            Parallel.Invoke(
                ConvertSourceElements,
                ConvertSourceTypes);
            this.ConvertSources();
        }
        private void ConvertSourceElements()
        {
            foreach (var row in _project.SourceElementTable)
            {
                this.ConvertSourceElement(row);
            }
        }
        private void ConvertSourceElement(TmgSourceElementsRow row)
        {
            var sourceElement = new SourceElement(row.Name, row.GroupNumber);
            // The first element with a name wins, and later rows with the same name are logged and
            // dropped; the check also keeps SourceElements.Add from throwing on a key already
            // present.
            if (!elementAliases.ContainsKey(sourceElement.Name))
            {
                SourceElements.Add(sourceElement.Name, sourceElement);
                elementAliases.AddName(sourceElement.Name, sourceElement.PartName);
            }
            else
            {
                log.Error("Duplicate source element name '{0}'", row.Name);
            }
        }

        private void ConvertSourceTypes()
        {
            foreach (var row in _project.SourceTypeTable)
            {
                this.ConvertSourceType(row);
            }
        }
        private void ConvertSourceType(TmgSourceTypesRow row)
        {
            try
            {
                var sourceType = new SourceType(row);
                // Assigned before the duplicate check, so a Primary row that is then ignored as a
                // duplicate still becomes PrimarySourceType.
                if (row.Primary)
                {
                    this.PrimarySourceType = sourceType;
                }
                if (_sourceTypeByType.ContainsKey(sourceType.TypeKey))
                {
                    log.Error("Duplicate source type '{0}' ignored; SourType {1}, record {2}", row.Name, row.SourType.ToString(), row.ID.ToString());
                    return;
                }
                _sourceTypeByType.Add(sourceType.TypeKey, sourceType);
                // TryAdd leaves the first type with a name in place; later types with the same
                // name can still be reached by their type key.
                _sourceTypeByName.TryAdd(sourceType.NameKey, sourceType);
            }
            catch (Exception)
            {
                log.Error("Error converting source type '{0}', SourType {1}, record {2}", row.Name, row.SourType.ToString(), row.ID.ToString());
                // Rethrown after logging, so the failure surfaces from Parallel.Invoke wrapped in
                // an AggregateException and stops Convert.
                throw;
            }
        }

        private void ConvertSources()
        {
            foreach (TmgSourceRow row in _project.SourceTable)
            {
                this.ConvertSource(row);
            }
        }
        private void ConvertSource(TmgSourceRow row)
        {
            // The source is registered in all three indexes before its parts are added, because
            // AddElementParts reaches GetPartNames, which reads _sourceRowBySourceId by source.ID.
            var source = new Source(row.SourceID);
            Sources.AddItem(source, source.ID);
            _sourceByMajNum.AddItem(source, row.ID);
            _sourceRowBySourceId.AddItem(row, source.ID);
            // Labels the shared printer-codes object with the source now being parsed, before the
            // Memo calls below use it.
            _codes.Source = $"source #{source.ID}";
            this.AddElementParts(row, source);
            this.AssignFormatter(row, source);
        }

        private void AssignFormatter(TmgSourceRow row, Source source)
        {
            // When no type matches, this falls back to PrimarySourceType, or throws
            // InitializationException if no primary exists.
            var sourceType = GetSourceType(row.SourceType, row.CustomTypeID);

            // A source without any template of its own shares its type's formatter, built on first
            // use and cached on the SourceType, so each type gets at most one such formatter.
            if (row.Foot.Length == 0 && row.Short.Length == 0 && row.Bib.Length == 0)
            {
                if (sourceType.Formatter == null)
                {
                    var foot = PrinterCodesParser.AdjustTmgTemplate(sourceType.Foot, allowSpacesInVariables: true);
                    var @short = PrinterCodesParser.AdjustTmgTemplate(sourceType.Short, allowSpacesInVariables: true);
                    // Rewrites the name variables so that short footnotes show surnames only.
                    if (_project.ShortFootnoteSurnamesOnly)
                    {
                        @short = UpdateNameReferences(@short);
                    }
                    var bib = PrinterCodesParser.AdjustTmgTemplate(sourceType.Bib, allowSpacesInVariables: true);
                    sourceType.Formatter = new(_project.Parser, _project.SourceDispatcher, this.elementAliases, foot, @short, bib, sourceType.Name);
                }
                source.Formatter = sourceType.Formatter;
            }
            else
            {
                // Each template falls back separately: an empty row.Short with a non-empty
                // row.Foot still takes the type's Short, which already ends in [STOP].
                var foot = PrinterCodesParser.AdjustTmgTemplate(GetTemplate(row.Foot, sourceType.Foot), allowSpacesInVariables: true);
                var @short = PrinterCodesParser.AdjustTmgTemplate(GetTemplate(row.Short, sourceType.Short), allowSpacesInVariables: true);
                if (_project.ShortFootnoteSurnamesOnly)
                {
                    @short = UpdateNameReferences(@short);
                }
                var bib = PrinterCodesParser.AdjustTmgTemplate(GetTemplate(row.Bib, sourceType.Bib), allowSpacesInVariables: true);
                source.Formatter = new FormatSourceWithTemplate(_project.Parser, _project.SourceDispatcher, this.elementAliases, foot, @short, bib, $"Src#{source.ID}");
            }
        }

        /// <summary>
        /// Only the exact bare variables change, ignoring case; "[author], p. 3" becomes
        /// "[Author:Surname], p. 3", while "[Author:Given]" is left as it is.
        /// </summary>
        private static string UpdateNameReferences(string @short)
        {
            return @short
                .ReplaceIgnoreCase("[Author]", "[Author:Surname]")
                .ReplaceIgnoreCase("[Subject]", "[Subject:Surname]")
                .ReplaceIgnoreCase("[Compiler]", "[Compiler:Surname]")
                .ReplaceIgnoreCase("[Editor]", "[Editor:Surname]")
                .ReplaceIgnoreCase("[Recipient]", "[Recipient:Surname]");
        }

        /// <summary>
        /// Picks the templates the same way as AssignFormatter but returns them without
        /// AdjustTmgTemplate or the surname rewrite; GetPartNames scans them for element names.
        /// </summary>
        private (string Foot, string Short, string Bib) GetTemplates(TmgSourceRow row)
        {
            var sourceType = GetSourceType(row.SourceType, row.CustomTypeID);

            if (row.Foot.Length == 0 && row.Short.Length == 0 && row.Bib.Length == 0)
            {
                return (sourceType.Foot, sourceType.Short, sourceType.Bib);
            }
            var foot = GetTemplate(row.Foot, sourceType.Foot);
            var @short = GetTemplate(row.Short, sourceType.Short);
            var bib = GetTemplate(row.Bib, sourceType.Bib);
            return (Foot: foot, Short: @short, Bib: bib);
        }
        private void AddElementParts(TmgSourceRow row, Source source)
        {
            var partNames = this.GetPartNames(source);
            // The title is first stored under "Title", then placed under group 1's name if a
            // template renamed it, and under group 2's name, "Short Title" by default.
            Memo.GetPart(_codes, source.Parts, "Title", row.Title, _project);
            if (!partNames[1].Equals("Title"))
            {
                source.Parts[partNames[1]] = source.Parts["Title"];
            }
            source.Parts[partNames[2]] = source.Parts["Title"];
            Memo.GetPart(_codes, source.Parts, "Abbreviation", row.Abbreviation, _project);
            // Memo text goes in through GetSplitParts under the base name "M".
            Memo.GetSplitParts(_codes, source.Parts, "M", row.Text, _project);

            // At most partNames.Length - 1 pieces are taken, one per group, so any surplus
            // separators stay in the last piece.
            var parts = row.SubFields.Split("$!&", partNames.Length - 1);
            // Piece i fills group i + 1, so "Smith$!&$!&1900" puts "Smith" in group 1 and "1900"
            // in group 3. An empty piece is skipped and leaves any part already stored, such as
            // the title copies above, untouched.
            for (int i = 0; i < parts.Length; i++)
            {
                if (!string.IsNullOrEmpty(parts[i]))
                {
                    var part = parts[i];

                    // revert < or > escapes
                    if (part.IndexOf(@"<<") != -1)
                    {
                        // Doubled brackets become HTML entities, so "a<<b" turns into "a&lt;b";
                        // the IndexOf checks only avoid needless Replace calls.
                        part = part.Replace("<<", "&lt;");
                    }
                    if (part.IndexOf(@">>") != -1)
                    {
                        part = part.Replace(">>", "&gt;");
                    }

                    // Groups 11 and 12 are Date and Second Date in GetStandardNames, and their
                    // text is reparsed and rewritten in the project's date format.
                    if (i + 1 == SourceElement.kDateElementGroup1 || i + 1 == SourceElement.kDateElementGroup2)
                    {
                        part = ConvertDateElementValue(part);
                    }
                    Memo.GetPart(_codes, source.Parts, partNames[i + 1], part, _project);
                }
            }
        }

        /// <summary>
        /// Any exception from parsing or formatting is swallowed, and the original text is returned
        /// unchanged.
        /// </summary>
        private string ConvertDateElementValue(string part)
        {
            GenDateRange dateRange = new();
            try
            {
                GenDate.genDateParser.Parse(dateRange, part);
                return dateRange.Format(_project.DateFormatterContext);
            }
            catch { };
            return part;
        }

        /// <summary>
        /// Starts from the standard names, with the array index equal to the group number. Element
        /// names found in the foot, short and bib templates then replace the name for their group,
        /// and for the same group bib wins over short, which wins over foot.
        /// </summary>
        public string[] GetPartNames(Source source)
        {
            var partNames = SourceElement.GetStandardNames();
            var row = _sourceRowBySourceId[source.ID];
            var (foot, @short, bib) = GetTemplates(row);

            this.UpdatePartNames(partNames, foot);
            this.UpdatePartNames(partNames, @short);
            this.UpdatePartNames(partNames, bib);
            return partNames;
        }

        /// <summary>
        /// Only elements whose name equals its base name rename a group. Names outside the memo
        /// tables always qualify, while numbered variants such as "Memo2", whose base is "M", never
        /// do.
        /// </summary>
        private void UpdatePartNames(string[] partNames, string template)
        {
            var elements = GetVariables(template);
            for (int i = 0; i < elements.Count; i++)
            {
                if (SourceElements.TryGetValue(elements[i], out SourceElement sourceElement))
                {
                    if (sourceElement.Name.Equals(sourceElement.BaseName))
                    {
                        partNames[sourceElement.Group] = sourceElement.BaseName;
                    }
                }
            }
        }

        /// <summary>
        /// The source's own text is cleaned: braced and excluded text removed, CRLF turned into
        /// [:CR:], one final period dropped, and [STOP] appended. "History." thus becomes
        /// "History[STOP]". Empty text falls back to the type's template, which already ends in
        /// [STOP].
        /// </summary>
        private string GetTemplate(string sourceValue, string sourceTypeValue)
        {
            string s;
            if (!string.IsNullOrEmpty(sourceValue))
            {
                s = TmgStringValue.RemoveBracedText(sourceValue);
                s = TmgStringValue.RemoveExcludedText(s, _project.ExcludeSingleExcludedText, _project.ExcludeDoubleExcludedText);
                s = s.Replace("\r\n", "[:CR:]");

                if (s.EndsWith('.'))
                {
                    s = s[..^1];
                }
                s += "[STOP]";
            }
            else
            {
                s = sourceTypeValue;
            }
            return s;
        }

        /// <summary>
        /// Must run after Convert, since it indexes Sources by SourceID, and needs PersonConverter
        /// loaded. A zero sum of the five IDs skips rows with no linked person before any part
        /// names are computed.
        /// </summary>
        internal void ConvertPersonElements()
        {
            foreach (var row in _project.SourceTable)
            {
                var source = Sources[row.SourceID];
                if (row.AuthorID + row.CompilerID + row.EditorID + row.RecipientID + row.SubjectID == 0)
                {
                    continue;
                }
                var partNames = this.GetPartNames(source);
                if (row.AuthorID != 0)
                {
                    // Slots 6 to 10 hold Author, Subject, Compiler, Editor and Recipient by
                    // default, unless a template renamed that group.
                    this.SetPersonElement(source, row.AuthorID, partNames[6]);
                }
                if (row.SubjectID != 0)
                {
                    this.SetPersonElement(source, row.SubjectID, partNames[7]);
                }
                if (row.CompilerID != 0)
                {
                    this.SetPersonElement(source, row.CompilerID, partNames[8]);
                }
                if (row.EditorID != 0)
                {
                    this.SetPersonElement(source, row.EditorID, partNames[9]);
                }
                if (row.RecipientID != 0)
                {
                    this.SetPersonElement(source, row.RecipientID, partNames[10]);
                }
            }
        }
        /// <summary>
        /// An unknown person number leaves the part unset; otherwise the person's name is formatted
        /// with no name formatter.
        /// </summary>
        private void SetPersonElement(Source source, int personNumber, string elementName)
        {
            var person = _project.PersonConverter.ByPersonNumber(personNumber);
            if (person == null) return;
            source.Parts[elementName] = person.Name.Format(nameFormatter: null);
        }

        /// <summary>
        /// The attribute tells nullable analysis that GetSourceType is set once this returns, which
        /// satisfies the constructor.
        /// </summary>
        [MemberNotNull(nameof(GetSourceType))]
        private RuleSet GetSourceRule(RuleSet sourceRule)
        {
            GetSourceType = sourceRule switch
            {
                RuleSet.Mills => GetSourceTypeMills,
                RuleSet.Lackey => GetSourceTypeLackey,
                _ => GetSourceTypeCustom,
            };
            return sourceRule;
        }

        /// <summary>
        /// A non-zero custom ID is looked up only in the Custom set, and a miss drops straight to
        /// the primary. With ID 0, the Mills type for sourType is matched by name to a Custom type.
        /// Failing that, its TransferTo Lackey type is tried by name.
        /// </summary>
        private SourceType GetSourceTypeCustom(int sourType, int custType)
        {
            if (custType != 0)
            {
                if (this.GetSourceTypeByType(RuleSet.Custom, custType, out SourceType? sourceType))
                {
                    return sourceType;
                }
            }
            else if (this.GetSourceTypeByType(RuleSet.Mills, sourType, out SourceType? millsType))
            {
                // attempt to link by name
                var transferTo = millsType.TransferTo;
                // A Custom type with the same name as the Mills type wins first.
                if (this.GetSourceTypeByName(RuleSet.Custom, millsType.Name, out SourceType? generalType))
                {
                    return generalType;
                }
                if (this.GetSourceTypeByType(RuleSet.Lackey, transferTo, out SourceType? lackeyType)
                    && this.GetSourceTypeByName(RuleSet.Custom, lackeyType.Name, out generalType))
                {
                    return generalType;
                }
                // punt; use primary
            }
            // Reached on every failed match; without a Primary type row, conversion stops here.
            if (this.PrimarySourceType == null)
            {
                throw new InitializationException(nameof(this.PrimarySourceType));
            }
            return this.PrimarySourceType;
        }

        /// <summary>
        /// Only chosen when the project rule set is Mills, so _sourceRule is Mills here; custType
        /// is ignored.
        /// </summary>
        private SourceType GetSourceTypeMills(int sourType, int custType)
        {
            if (this.GetSourceTypeByType(_sourceRule, sourType, out SourceType? sourceType))
            {
                return sourceType;
            }
            if (this.PrimarySourceType == null)
            {
                throw new InitializationException(nameof(this.PrimarySourceType));
            }
            return this.PrimarySourceType;
        }

        /// <summary>
        /// Lackey types are reached only through the Mills type's TransferTo number; custType is
        /// ignored.
        /// </summary>
        private SourceType GetSourceTypeLackey(int sourType, int custType)
        {
            if (this.GetSourceTypeByType(RuleSet.Mills, sourType, out SourceType? millsType)
                && this.GetSourceTypeByType(RuleSet.Lackey, millsType.TransferTo, out SourceType? lackeyType))
            {
                return lackeyType;
            }
            if (this.PrimarySourceType == null)
            {
                throw new InitializationException(nameof(this.PrimarySourceType));
            }
            return this.PrimarySourceType;
        }
        private bool GetSourceTypeByType(RuleSet ruleSet, int sourType, [MaybeNullWhen(false)] out SourceType sourceType)
        {
            return _sourceTypeByType.TryGetValue(SourceType.GetTypeKey(ruleSet, sourType), out sourceType);
        }
        private bool GetSourceTypeByName(RuleSet ruleSet, string name, [MaybeNullWhen(false)] out SourceType sourceType)
        {
            return _sourceTypeByName.TryGetValue(SourceType.GetNameKey(ruleSet, name), out sourceType);
        }

        /// <summary>
        /// Only primary links are used, matched to sources by row ID through _sourceByMajNum. Links
        /// whose source or repository is missing are skipped, and a later link for the same source
        /// overwrites the parts of an earlier one.
        /// </summary>
        internal void AddRepositoryLinks()
        {
            foreach (var row in _project.RepositoryLinkTable)
            {
                if (row.Primary)
                {
                    var source = _sourceByMajNum.GetItemOrNull(row.SourceID);
                    var repository = _project.RepositoryConverter.Repositories.GetItemOrNull(row.RepositoryID);
                    if (source != null && repository != null)
                    {
                        source.Repository = repository;
                        source.Parts["Repository"] = repository.Parts["Name"];
                        source.Parts["Repository Address"] = repository.Parts["Address"];
                        source.Parts["Repository Reference"] = row.Reference;
                        // The remaining repository parts are copied under their own keys, after
                        // the three fixed ones, so a repository part with one of those keys
                        // replaces it.
                        foreach (var part in repository.Parts)
                        {
                            if (part.Key != "Name" && part.Key != "Address")
                            {
                                source.Parts[part.Key] = part.Value;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects the text inside each [...] pair. "[Author], \[x] [Title:Short] []" yields
        /// "Author" and "Title:Short": the escaped bracket is skipped, a stray ] is ignored, and
        /// empty brackets add nothing. A second [ restarts the variable, so "[a[b]" yields "b".
        /// </summary>
        private static List<string> GetVariables(string template)
        {
            var values = new List<string>();
            bool inTemplate = false;
            var currPos = -1;
            for (var pos = 0; pos < template.Length; pos++)
            {
                switch (template[pos])
                {
                    case '\\':
                        // Together with the loop's own increment, this skips the escaped
                        // character; a trailing backslash simply ends the scan.
                        pos++;
                        break;
                    case '[':
                        inTemplate = true;
                        currPos = pos + 1;
                        break;
                    case ']':
                        if (inTemplate)
                        {
                            inTemplate = false;
                            if (pos > currPos)
                            {
                                values.Add(template[currPos..pos]);
                            }
                        }
                        currPos = -1;
                        break;
                }
            }
            return values;
        }
    }

    /// <summary>
    /// One source element definition: its group number, its name without brackets, the base name
    /// shared by memo variants, and the part key its value is stored under.
    /// </summary>
    public sealed class SourceElement
    {
        static readonly Dictionary<string, string> _multiPartBases = GetMultiPartBases();
        static readonly Dictionary<string, string> _multiPartAliases = GetMultiPartAliases();
        /// <summary>
        /// Group 28 is "M" in GetStandardNames; an element in that group with no memo-table entry
        /// is stored as part "M".
        /// </summary>
        const int kMemoGroupNumber = 28;
        public const int kHighestGroupNumber = 32;
        public const int kDateElementGroup1 = 11;
        public const int kDateElementGroup2 = 12;

        readonly int _group;
        readonly string _baseName;
        readonly string _name;
        readonly string _partName;

        /// <summary>
        /// "[Memo2]" becomes name "Memo2", base "M" and part "M2". "Publisher" in group 15 keeps
        /// its own name for both. "Notes" in group 28 gets part "M".
        /// </summary>
        internal SourceElement(string name, int group)
        {
            _group = group;
            if (name.IsQuoted('[', ']'))
            {
                name = name[1..^1];
            }
            _name = name.LCFL();
            _baseName = GetBaseName(Name);
            _partName = GetMultiPartAlias(name);
            if (string.IsNullOrEmpty(PartName))
            {
                if (group == kMemoGroupNumber)
                {
                    _partName = "M";
                }
                else
                {
                    _partName = Name;
                }
            }
        }

        static string GetBaseName(string name)
        {
            if (_multiPartBases.TryGetValue(name, out string? result))
            {
                return result;
            }
            return name;
        }

        public int Group => _group;
        public string BaseName => _baseName;
        public string Name => _name;

        public string PartName => _partName;

        /// <summary>
        /// Returns a fresh array on each call, so GetPartNames can overwrite its slots. Index 0 is
        /// an empty placeholder, and the last index equals kHighestGroupNumber.
        /// </summary>
        public static string[] GetStandardNames()
        {
            return [
                string.Empty,
                "Title",
                "Short Title",
                "Subtitle",
                "Short Subtitle",
                "Record Type",
                "Author",
                "Subject",
                "Compiler",
                "Editor",
                "Recipient",
                "Date",
                "Second Date",
                "Location",
                "Second Location",
                "Publisher",
                "Publisher Address",
                "Series",
                "Edition",
                "Roll",
                "Volume",
                "Document",
                "Repository",
                "Repository Address",
                "Repository Reference",
                "File Reference",
                "Number",
                "Film",
                "M","CD","CREF","CM","RM"];
        }
        private static string GetMultiPartAlias(string name)
        {
            if (_multiPartAliases.TryGetValue(name, out string? result))
            {
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// A suffix of 1 maps to the same part as no suffix, so "MEMO1" and "M" both give "M",
        /// while "REPOSITORY MEMO3" gives "RM3".
        /// </summary>
        private static Dictionary<string, string> GetMultiPartAliases()
        {
            return new(StringComparer.OrdinalIgnoreCase)
            {
                { "M", "M" }, {"M1", "M"}, {"M2", "M2"}, {"M3", "M3"}, {"M4", "M4"}, {"M5", "M5"}, {"M6", "M6"}, {"M7", "M7"}, {"M8", "M8"}, {"M9", "M9"},
                { "MEMO", "M" }, {"MEMO1", "M"}, {"MEMO2", "M2"}, {"MEMO3", "M3"}, {"MEMO4", "M4"}, {"MEMO5", "M5"}, {"MEMO6", "M6"}, {"MEMO7", "M7"}, {"MEMO8", "M8"}, {"MEMO9", "M9"},
                { "CD", "CD" }, {"CD1", "CD"}, {"CD2", "CD2"}, {"CD3", "CD3"}, {"CD4", "CD4"}, {"CD5", "CD5"}, {"CD6", "CD6"}, {"CD7", "CD7"}, {"CD8", "CD8"}, {"CD9", "CD9"},
                { "CM", "CM" }, {"CM1", "CM"}, {"CM2", "CM2"}, {"CM3", "CM3"}, {"CM4", "CM4"}, {"CM5", "CM5"}, {"CM6", "CM6"}, {"CM7", "CM7"}, {"CM8", "CM8"}, {"CM9", "CM9"},
                { "RM", "RM" }, {"RM1", "RM"}, {"RM2", "RM2"}, {"RM3", "RM3"}, {"RM4", "RM4"}, {"RM5", "RM5"}, {"RM6", "RM6"}, {"RM7", "RM7"}, {"RM8", "RM8"}, {"RM9", "RM9"},
                { "REPOSITORY MEMO", "RM" }, {"REPOSITORY MEMO1", "RM"}, {"REPOSITORY MEMO2", "RM2"}, {"REPOSITORY MEMO3", "RM3"}, {"REPOSITORY MEMO4", "RM4"}, {"REPOSITORY MEMO5", "RM5"}, {"REPOSITORY MEMO6", "RM6"}, {"REPOSITORY MEMO7", "RM7"}, {"REPOSITORY MEMO8", "RM8"}, {"REPOSITORY MEMO9", "RM9"},
            };
        }

        /// <summary>
        /// Every numbered or spelled-out variant maps to its family's base, so "MEMO7" gives "M"
        /// and "CD4" gives "CD".
        /// </summary>
        private static Dictionary<string, string> GetMultiPartBases()
        {
            return new(StringComparer.OrdinalIgnoreCase)
            {
                { "M", "M" }, {"M1", "M"}, {"M2", "M"}, {"M3", "M"}, {"M4", "M"}, {"M5", "M"}, {"M6", "M"}, {"M7", "M"}, {"M8", "M"}, {"M9", "M"},
                { "MEMO", "M" }, {"MEMO1", "M"}, {"MEMO2", "M"}, {"MEMO3", "M"}, {"MEMO4", "M"}, {"MEMO5", "M"}, {"MEMO6", "M"}, {"MEMO7", "M"}, {"MEMO8", "M"}, {"MEMO9", "M"},
                { "CD", "CD" }, {"CD1", "CD"}, {"CD2", "CD"}, {"CD3", "CD"}, {"CD4", "CD"}, {"CD5", "CD"}, {"CD6", "CD"}, {"CD7", "CD"}, {"CD8", "CD"}, {"CD9", "CD"},
                { "CM", "CM" }, {"CM1", "CM"}, {"CM2", "CM"}, {"CM3", "CM"}, {"CM4", "CM"}, {"CM5", "CM"}, {"CM6", "CM"}, {"CM7", "CM"}, {"CM8", "CM"}, {"CM9", "CM"},
                { "RM", "RM" }, {"RM1", "RM"}, {"RM2", "RM"}, {"RM3", "RM"}, {"RM4", "RM"}, {"RM5", "RM"}, {"RM6", "RM"}, {"RM7", "RM"}, {"RM8", "RM"}, {"RM9", "RM"},
                { "REPOSITORY MEMO", "RM" }, {"REPOSITORY MEMO1", "RM"}, {"REPOSITORY MEMO2", "RM"}, {"REPOSITORY MEMO3", "RM"}, {"REPOSITORY MEMO4", "RM"}, {"REPOSITORY MEMO5", "RM"}, {"REPOSITORY MEMO6", "RM"}, {"REPOSITORY MEMO7", "RM"}, {"REPOSITORY MEMO8", "RM"}, {"REPOSITORY MEMO9", "RM"},
                };
        }
    }

    /// <summary>
    /// One TMG source type, whose templates are already cleaned and end in [STOP]; it is keyed by
    /// rule set and either type number or name.
    /// </summary>
    internal sealed class SourceType
    {
        static readonly ILogger log = LogManager.GetLogger(MethodInfo.GetCurrentMethod());
        readonly RuleSet _ruleSet;
        readonly int _sourType;
        readonly int _transferTo;
        readonly string _name;
        readonly string _foot;
        readonly string _short;
        readonly string _bib;
        /// <summary>
        /// Null until AssignFormatter builds it for the first source of this type that has no
        /// templates of its own.
        /// </summary>
        private FormatSourceWithTemplate _formatter;

        /// <summary>
        /// Joins the rule set's integer value and the type number with a dot, such as "2.7" for
        /// value 2 and type 7.
        /// </summary>
        internal static string GetTypeKey(RuleSet ruleSet, int sourType)
        {
            return $"{(int)ruleSet}.{sourType}";
        }
        internal static string GetNameKey(RuleSet ruleSet, string name)
        {
            return $"{(int)ruleSet}.{name}";
        }

        internal RuleSet RuleSet => _ruleSet;
        internal int SourType => _sourType;
        internal int TransferTo => _transferTo;
        internal string Name => _name;
        internal string Foot => _foot;
        internal string Short => _short;
        internal string Bib => _bib;

        internal string TypeKey => SourceType.GetTypeKey(this.RuleSet, this.SourType);
        internal string NameKey => SourceType.GetNameKey(this.RuleSet, this.Name);

        internal FormatSourceWithTemplate Formatter { get => _formatter; set => _formatter = value; }

        /// <summary>
        /// An unrecognized rule set is logged and treated as Custom, so the type is still stored
        /// and usable.
        /// </summary>
        internal SourceType(TmgSourceTypesRow row)
        {
            _ruleSet = row.RuleSet.ToRuleSet();
            if (this.RuleSet == RuleSet.None)
            {
                log.Error("Invalid RuleSet '{0}' for SourceType '{1}'", row.RuleSet.ToString(), row.Name);
                _ruleSet = RuleSet.Custom;
            }
            _sourType = row.SourType;
            _transferTo = row.Trans_To;
            _name = row.Name;
            _foot = GetTemplate(row.FOOT, row.CUSTFOOT);
            _short = GetTemplate(row.SHORT, row.CUSTSHORT);
            _bib = GetTemplate(row.BIB, row.CUSTBIB);
            this.Formatter = null;
        }

        /// <summary>
        /// A non-empty custom value overrides the standard one, one final period becomes [STOP],
        /// and braced text is removed last. "[Author], [Title]." thus becomes "[Author],
        /// [Title][STOP]" before the braced text is removed.
        /// </summary>
        private static string GetTemplate(string standardValue, string customValue)
        {
            var s = customValue;
            if (string.IsNullOrEmpty(s))
            {
                s = standardValue;
            }
            if (s.EndsWith('.'))
            {
                s = s[..^1];
            }
            s += "[STOP]";
            return TmgStringValue.RemoveBracedText(s);
        }
    }
}
