/*
 * Acts as the root of a parsed GEDCOM tree. It is its own Root and its own default property
 * collection, and it holds one record index per record kind plus the lookup tables used to
 * classify tags. Once parsing finishes, Loaded calls ResolveRecordPointers, then gives numeric IDs
 * to top-level records flagged in AssignmentsNeeded, then logs a table of how often each ignored
 * element was met. Tag types are kept in three case-insensitive maps: by name (system), by name as
 * read from the GEDCOM, and by tag path. A separate tag-to-group map supplies the group for a bare
 * tag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.GEDCOM;
using CalnoVia.Imaging;
using CalnoVia.Genealogy;

namespace CalnoVia.GEDCOM
{
public sealed class GedDocument : GedElement, IPropertyCollection
{
    private static readonly ILogger log = LogManager.GetLogger( "GEDCOM.File" );

    /// <summary>
    /// Initial capacity of the root's Children list, so a file with up to this many top-level
    /// records fills the list without it having to grow.
    /// </summary>
    private const int kRootElementChildCapacity = 32000;

    /// <summary>
    /// Maps a bare tag (the last dot-separated segment of a path) to its group; AddGroupByTag keeps
    /// the first group seen for a tag, compared case-insensitively.
    /// </summary>
    private readonly Dictionary<string, TagGroup> _groupByTag;
    /// <summary>
    /// Maps a full tag path to its tag type; paths ending in EVEN or FACT are never stored here
    /// (see AddTagTypeByPath).
    /// </summary>
    private readonly Dictionary<string, GenTagType> _tagTypeByPath;

    private readonly GedElementFactory                    _elementFactory;
    private Encoding                                      _fileEncoding;
    private readonly KeywordLines                         _sourceKeywords;
    private string                                        _sourceApplication;
    private string                                        _sourceApplicationVersion;
    private int                                           _sourceApplicationMajorVersion;
    /// <summary>
    /// Flags keyed by record tag; AssignIds reads the person, media, repository and source entries
    /// to decide which records get fresh IDs.
    /// </summary>
    private readonly BooleanDictionary                    _assignmentsNeeded;
    private readonly GedRecordIndex<GedElementExhibit>    _exhibitIndex;
    private readonly GedRecordIndex<GedElementFamily>     _familyIndex;
    private readonly GedRecordIndex<GedElementNote>       _noteIndex;
    private readonly GedRecordIndex<GedElement>           _otherIndex;
    private readonly GedRecordIndex<GedElementPerson>     _personIndex;
    private readonly GedRecordIndex<GedElementPlace>      _placeIndex;
    private readonly GedRecordIndex<GedElementRepository> _repositoryIndex;
    private readonly GedRecordIndex<GedElementSource>     _sourceIndex;
    private readonly Counters                             _ignoredElements;
    /// <summary>
    /// Set by AssignIds to the final media counter value, or 0 when media records were not flagged
    /// for ID assignment.
    /// </summary>
    private int                                           _mediaElementCount;
    private INoteTextConverter?                           _noteTextConverter;
    private IPropertyCollection                           _propertyCollection;
    private Dictionary<string, IPartsFormat>              _sourceFormatters;
    private ISourceTemplateMaker?                         _sourceTemplateMaker;
    private Dictionary<string, GenTagType>                _tagTypesFromSystem;
    private Dictionary<string, GenTagType>                _tagTypesFromGedcom;
    private TagTypeFromTag                                _tagTypeFromTag;
    private GedLineEditor?                                _editor;
    private string                                        _titleForNextName = string.Empty;

    #region Constructor

    public GedDocument(Encoding fileEncoding) : base()
    {
        FileEncoding         = fileEncoding;
        // The document is the root of its own tree, and it serves as its own property collection
        // until PropertyCollection is replaced; its own property methods report no properties.
        Root                 = this;
        PropertyCollection   = this;
        _sourceKeywords      = new KeywordLines();
        SourceApplication    = string.Empty;
        SourceApplicationVersion = string.Empty;
        TrimStartChars       = [' ', '\t'];
        _assignmentsNeeded   = new BooleanDictionary();
        _exhibitIndex        = new GedRecordIndex<GedElementExhibit>();
        _familyIndex         = new GedRecordIndex<GedElementFamily>();
        _noteIndex           = new GedRecordIndex<GedElementNote>();
        _otherIndex          = new GedRecordIndex<GedElement>();
        _personIndex         = new GedRecordIndex<GedElementPerson>();
        _placeIndex          = new GedRecordIndex<GedElementPlace>();
        _repositoryIndex     = new GedRecordIndex<GedElementRepository>();
        _sourceIndex         = new GedRecordIndex<GedElementSource>();
        Children             = new List<GedElement>( kRootElementChildCapacity );
        _elementFactory      = new GedElementFactory();
        // This and the following tag tables compare keys case-insensitively, so "birt" and "BIRT"
        // share one entry.
        SourceFormatters     = new Dictionary<string, IPartsFormat>( StringComparer.OrdinalIgnoreCase );
        TagTypesFromSystem   = new Dictionary<string, GenTagType>( 128, StringComparer.OrdinalIgnoreCase );
        TagTypesFromGedcom   = new Dictionary<string, GenTagType>( 128, StringComparer.OrdinalIgnoreCase );
        _groupByTag          = new Dictionary<string, TagGroup>( 128, StringComparer.OrdinalIgnoreCase );
        TagTypeFromTag       = new TagTypeFromTag();
        _tagTypeByPath       = new Dictionary<string, GenTagType>( 128, StringComparer.OrdinalIgnoreCase );
        _ignoredElements     = new Counters( StringComparer.OrdinalIgnoreCase );
    }
    #endregion


    #region Properties

    public GedElementFactory ElementFactory
    {
        [DebuggerStepThrough]
        get { return _elementFactory; }
    }

    public Encoding FileEncoding
    {
        [DebuggerStepThrough]
        get { return _fileEncoding; }
        set { _fileEncoding = value; }
    }

    public KeywordLines SourceKeywords
    {
        [DebuggerStepThrough]
        get { return _sourceKeywords; }
    }

    public string SourceApplication
    {
        [DebuggerStepThrough]
        get { return _sourceApplication; }
        set { _sourceApplication = value; }
    }

    public string SourceApplicationVersion
    {
        [DebuggerStepThrough]
        get { return _sourceApplicationVersion; }
        set { _sourceApplicationVersion = value; }
    }

    public int SourceApplicationMajorVersion
    {
        [DebuggerStepThrough]
        get { return _sourceApplicationMajorVersion; }
        set { _sourceApplicationMajorVersion = value; }
    }

    public BooleanDictionary AssignmentsNeeded
    {
        [DebuggerStepThrough]
        get { return _assignmentsNeeded; }
    }

    public GedRecordIndex<GedElementExhibit> ExhibitIndex
    {
        [DebuggerStepThrough]
        get { return _exhibitIndex; }
    }

    public GedRecordIndex<GedElementFamily> FamilyIndex
    {
        [DebuggerStepThrough]
        get { return _familyIndex; }
    }

    public GedRecordIndex<GedElementNote> NoteIndex
    {
        [DebuggerStepThrough]
        get { return _noteIndex; }
    }

    public GedRecordIndex<GedElement> OtherIndex
    {
        [DebuggerStepThrough]
        get { return _otherIndex; }
    }

    public GedRecordIndex<GedElementPerson> PersonIndex
    {
        [DebuggerStepThrough]
        get { return _personIndex; }
    }

    public GedRecordIndex<GedElementPlace> PlaceIndex
    {
        [DebuggerStepThrough]
        get { return _placeIndex; }
    }

    public GedRecordIndex<GedElementRepository> RepositoryIndex
    {
        [DebuggerStepThrough]
        get { return _repositoryIndex; }
    }

    public GedRecordIndex<GedElementSource> SourceIndex
    {
        [DebuggerStepThrough]
        get { return _sourceIndex; }
    }

    public Counters IgnoredElements
    {
        [DebuggerStepThrough]
        get { return _ignoredElements; }
    }

    public int MediaElementCount
    {
        [DebuggerStepThrough]
        get { return _mediaElementCount; }
        set { _mediaElementCount = value; }
    }

    public INoteTextConverter? NoteTextConverter
    {
        [DebuggerStepThrough]
        get { return _noteTextConverter; }
        set { _noteTextConverter = value; }
    }

    public IPropertyCollection PropertyCollection
    {
        [DebuggerStepThrough]
        get { return _propertyCollection; }
        set { _propertyCollection = value; }
    }

    public Dictionary<string, IPartsFormat> SourceFormatters
    {
        [DebuggerStepThrough]
        get { return _sourceFormatters; }
        private set { _sourceFormatters = value; }
    }

    public ISourceTemplateMaker? SourceTemplateMaker
    {
        [DebuggerStepThrough]
        get { return _sourceTemplateMaker; }
        set { _sourceTemplateMaker = value; }
    }

    public Dictionary<string, GenTagType> TagTypesFromSystem
    {
        [DebuggerStepThrough]
        get { return _tagTypesFromSystem; }
        private set { _tagTypesFromSystem = value; }
    }

    public Dictionary<string, GenTagType> TagTypesFromGedcom
    {
        [DebuggerStepThrough]
        get { return _tagTypesFromGedcom; }
        private set { _tagTypesFromGedcom = value; }
    }

    public TagTypeFromTag TagTypeFromTag
    {
        [DebuggerStepThrough]
        get { return _tagTypeFromTag; }
        private set { _tagTypeFromTag = value; }
    }

    public string TitleForNextName
    {
        [DebuggerStepThrough]
        get { return _titleForNextName; }
        set { _titleForNextName = value; }
    }

    public char[] TrimStartChars { get; private set; }

    public GedLineEditor? Editor
    {
        [DebuggerStepThrough]
        get { return _editor; }
        set { _editor = value; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Runs after parsing, in this order: pointers are resolved, then IDs are assigned, then
    /// ignored-element counts are logged.
    /// </summary>
    public override void Loaded()
    {
        ResolveRecordPointers();
        AssignIds();
        LogIgnoredElementList();
    }

    private void LogIgnoredElementList()
    {
        // A width of zero is taken as nothing to report; otherwise the width is raised to at least
        // 5 so the "Count" heading fits its column.
        int       wordLength = IgnoredElements.TotalWidth();

        if (wordLength == 0)
            return;

        wordLength = Math.Max( 5, wordLength );

        var       countTotal = 0;   
        var       items      = IgnoredElements.ToList();

        log.Info( "{0}  Ignored", "Count".PadLeft( wordLength ) );
        // Rows are printed in ascending key order, each with its count right-aligned and formatted
        // with thousands separators.
        items.Sort( Counters.KeyCompareAscending );

        foreach (KeyValuePair<string, int> pair in items)
        {
            log.Info( "{1}  {0}", pair.Key, pair.Value.ToString( "N0" ).PadLeft( wordLength ) );
            countTotal += pair.Value;
        }

        // The summary rule and total appear only when the counts add to more than zero; for
        // example, counts 3 and 1200 print a total of "1,203" under a line of wordLength dashes.
        if (countTotal > 0)
        {
            log.Info( '-'.Repeat( wordLength ) );
            log.Info( "{0}  {1}{2}", countTotal.ToString( "N0" ).PadLeft( wordLength ), "Total Ignored", Environment.NewLine );
        }
    }

    /// <summary>
    /// Builds a counter for each record tag flagged in AssignmentsNeeded, then walks the top-level
    /// children in order. Each child whose tag has a counter gets as its ID the value Counters.Inc
    /// returns for that tag.
    /// </summary>
    public void AssignIds()
    {
        // With no Children list, nothing is assigned and MediaElementCount keeps its previous
        // value.
        if (Children == null)
            return;

        var counters = new Counters();

        // RenumberPeople runs only when people are flagged. If it succeeds, people keep the
        // numbers taken from their keys and no person counter is added. If it fails, every person
        // record is numbered by the counter loop below.
        if (AssignmentsNeeded[PersonElement] && (RenumberPeople() == false))
        {
            //-- reset the count so we can get all the records that are needing an id assigned
            counters.Set( PersonElement, 0 );
        }

        if (AssignmentsNeeded[MediaElement])
        {
            counters.Set( MediaElement, 0 );
        }

        if (AssignmentsNeeded[RepositoryElement])
        {
            counters.Set( RepositoryElement, 0 );
        }

        if (AssignmentsNeeded[SourceElement])
        {
            counters.Set( SourceElement, 0 );
        }

        if (counters.Count > 0)
        {
            // Despite its name, sb is a plain string listing the tags that will be numbered.
            var sb = "Assigning IDs to:";
            foreach (KeyValuePair<string, int> count in counters)
                sb += " " + count.Key;
            log.Info( sb );
            for (int k = 0; k < Children.Count; k++)
            {
                GedElement child = Children[k];

                if (counters.Contains( child.Tag ))
                {
                    child.ID = counters.Inc( child.Tag );
                }
            }
        }

        if (counters.Contains( MediaElement ))
        {
            MediaElementCount = counters.Val( MediaElement );
        }
        else
        {
            MediaElementCount = 0;
        }
    }

    /// <summary>
    /// Derives person IDs from index keys. All keys must share a non-empty common prefix, and the
    /// rest of each key must parse as an int no greater than 9999999. For example, with keys "I7"
    /// and "I12" and prefix "I", the IDs become 7 and 12. A single key that fails stops the method
    /// with false, and AssignIds then renumbers all people.
    /// </summary>
    private bool RenumberPeople()
    {
        string commonPrefix = PersonIndex.GetCommonPrefix();

        if (commonPrefix.Length < 1)
            return false;

        foreach (KeyValuePair<string, GedElementPerson> person in PersonIndex)
        {
            if (int.TryParse( person.Key.AsSpan().Slice( commonPrefix.Length ), out int personId ))
            {
                if (personId > 9999999)
                    return false;

                person.Value.ID = personId;
            }
            else
                return false; //-- we can't do it so cancel everything
        }

        return true;
    }

    /// <summary>
    /// Finds a system tag type by name that fits the requested group. When the name exists under
    /// another group, the name is retried with "#1", "#2", and so on. For example, if "MARR" and
    /// "MARR#1" exist under other groups, "MARR#2" is created with the requested group and stamped
    /// with the element's line number. A request for group Other accepts the first existing match
    /// whatever its group.
    /// </summary>
    public GenTagType GetTagType(GedElement element, string tagType, string tagGroupName)
    {
        TagGroup      tagGroup = GenTagType.GetTagGroup( tagGroupName );
        string        key      = tagType;
        GenTagType?   result;
        int           tryCount = 0;

        while (TagTypesFromSystem.TryGetValue( key, out result ))
        {
            if (result.Group == tagGroup)
                return result;

            if (tagGroup == TagGroup.Other)
                return result;
            key = tagType + "#" + (++tryCount).ToString();
        }
 
        // The new entry is added with an empty path, so it is never recorded in the path map.
        result = AddTagType( key, tagGroup, string.Empty );
        result.LineNumber = element.LineNumber;
 
        return result;
    }

    /// <summary>
    /// The path must end in a dot-separated tag: "INDI.BIRT" gives ".BIRT" from Path.GetExtension,
    /// then "BIRT". A path with no dot gives an empty extension, and Substring(1) throws on it.
    /// </summary>
    public void AddGroupByTag(string path, TagGroup tagGroup)
    {
        string tag = Path.GetExtension( path ).Substring( 1 );
        _groupByTag.TryAdd( tag, tagGroup );
    }

    /// <summary>
    /// Tags never registered through AddGroupByTag fall back to TagGroup.Other.
    /// </summary>
    public TagGroup GetGroupByTag(string tag)
    {
        if (_groupByTag.TryGetValue( tag, out TagGroup group ))
            return group;
        return TagGroup.Other;
    }

    /// <summary>
    /// An existing name is returned unchanged, and the requested group and path are ignored. Only a
    /// new name is registered, with its path mapped unless the path is empty or ends in EVEN.
    /// </summary>
    public GenTagType AddTagType(string tagTypeName, TagGroup tagGroup, string path)
    {
        GenTagType result;

        if (TagTypesFromSystem.TryGetValue( tagTypeName, out result ) == false)
        {
            result = new GenTagType( tagTypeName, tagGroup );
            TagTypesFromSystem.Add( tagTypeName, result );
            if (string.IsNullOrEmpty( path ) == false
            && path.EndsWithIgnoreCase( "EVEN" ) == false)
            {
                AddTagTypeByPath( path, result );
            }
        }

        return result;
    }

    private void AddTagTypeByPath(string path, GenTagType genTagType)
    {
        // EVEN and FACT paths are generic containers whose type depends on their content, so they
        // are never mapped to one tag type.
        if (path.EndsWithIgnoreCase( "EVEN" )
        ||  path.EndsWithIgnoreCase( "FACT" ))
            return;
        _tagTypeByPath.TryAdd( path, genTagType );
    }

    /// <summary>
    /// Returns null for a path with no mapping.
    /// </summary>
    public GenTagType GetTagTypeByPath(string path)
    {
        if (_tagTypeByPath.TryGetValue( path, out GenTagType tagType ))
            return tagType;
        return null;
    }

    /// <summary>
    /// Replaces any existing mapping; for a path ending in EVEN or FACT the call only removes it.
    /// </summary>
    public void SetTagTypeByPath(string path, GenTagType genTagType)
    {
        _tagTypeByPath.Remove( path );
        AddTagTypeByPath( path, genTagType );
    }

    /// <summary>
    /// The first tag type read for a name is kept, except that a family tag always replaces an
    /// existing entry.
    /// </summary>
    public void AddTagTypeFromGedcom(GenTagType tagType, bool isFamilyTag)
    {
        bool already = TagTypesFromGedcom.ContainsKey( tagType.Name );

        if (already && isFamilyTag)
        {
            TagTypesFromGedcom.Remove( tagType.Name ); //-- get the tag from the GEDCOM as the definitive one
            TagTypesFromGedcom.Add( tagType.Name, tagType );
        }
        else if (already)
            return;
        else
            TagTypesFromGedcom.Add( tagType.Name, tagType );
    }

    /// <summary>
    /// Lists only tag types that have been counted at least once, sorted by count from highest to
    /// lowest, then by name. For example, BIRT 5, DEAT 5 and BURI 2 come out as BIRT, DEAT, BURI.
    /// </summary>
    public List<GenTagType> GetTagTypeList()
    {
        var list = new List<GenTagType>( TagTypesFromSystem.Count );

        foreach (KeyValuePair<string,GenTagType> str in TagTypesFromSystem)
        {
            if (str.Value.Count > 0)
                list.Add( str.Value );
        }
        list.Sort( GenTagTypeComparer );

        return list;
    }

    private int GenTagTypeComparer(GenTagType a, GenTagType b)
    {
        //-- sort by highest count to lowest and then alpha
        int c = b.Count.CompareTo( a.Count );

        if (c == 0)
            c = a.Name.CompareTo( b.Name );
        return c;
    }

    /// <summary>
    /// As an IPropertyCollection the document holds no properties: every key yields an empty string
    /// and HasProperty is always false.
    /// </summary>
    public string GetPropertyValue(string key)
    {
        return string.Empty;
    }

    public bool HasProperty(string key)
    {
        return false;
    }
    #endregion

}
}
