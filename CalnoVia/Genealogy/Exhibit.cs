using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using CalnoVia.Html;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

/// <summary>
/// ##### Exhibit Control Entries
///
/// Exhibits may contain control keywords that, when found embedded in _text_,
/// are stripped from _text_ and cause behavior changes such as file embedding,
/// file linking, or file ignoring when building the file.
/// _file_, _page_, and _text_ refer to the corresponding fields in the associated
/// genealogy file citation/exhibit line.  These keywords were added to provide more
/// control for witness, source and media file processing.
///
/// *[HID:][:HID]*<br>
/// This keyword is stripped from _text_.  Up to eleven occurrences are removed.
///
/// *[:SS-IGNORE:]*<br>
/// When found somewhere in _text_, sets the *ExhibitPage* property to
/// EXHIBIT_IGNORE, meaning the file source citation or media exhibit **should be ignored** when building database pages.
/// If no keyword is found, then *ExhibitPage* is left unchanged.
///
///
/// *[:SS-LINK:]*<br>
/// This keyword is used for the same purpose as *[:SS-IGNORE:]* above. Sets the *ExhibitPage* property to EXHIBIT_LINK,
/// meaning the generator **MUST link** to the document, and the
/// generator **MUST link** to the File **External** to the database.
///
/// *[:SS-EMBED:]*<br>
/// This keyword is used for the same purpose as *[:SS-IGNORE:]*
/// above. Sets the *ExhibitPage* property to EXHIBIT_EMBED,
/// meaning the generator **MUST embed** the document, and the generator
/// **MUST embed** the File **Internal** to the database if possible.
///
/// *[:SS-EMBED-LEFT:]*, *[:SS-EMBED-CENTER:]*, *[:SS-EMBED-RIGHT:]*<br>
/// These keywords work like *[:SS-EMBED:]* with the given alignment.
/// </summary>
public class Exhibit : IComparable<Exhibit>
{
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!);

    /// <summary>
    /// Base date associated with this exhibit.
    /// </summary>
    protected GenDateRange _date;

    /// <summary>
    /// Flag that a Load is needed before using exhibit values.
    /// </summary>
    protected bool _loadNeeded = true;

    private NamedParts? _attributes;

    /// <summary>
    /// Starts as empty, but the setter accepts null, so FilePath can return null for an external
    /// exhibit.
    /// </summary>
    private string? _filePath = string.Empty;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Exhibit" /> class.
    /// </summary>
    public Exhibit() : this(ExhibitType.Unknown)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Exhibit" /> class.
    /// </summary>
    public Exhibit(ExhibitType exhibitType)
    {
        ExhibitType = exhibitType;
        ExhibitPage = ExhibitPage.Default;
        Author = String.Empty;
        Note = String.Empty;
        RawNote = String.Empty;
        Reference = String.Empty;
        ShortTitle = String.Empty;
        Title = String.Empty;
        IsPrimary = ExplicitBoolean.False;
        _date = new GenDateRange();
        _filePath = String.Empty;
        RawFilePath = String.Empty;
        // A new exhibit must run Load before its values are used; the FilePath setter sets this
        // flag again.
        _loadNeeded = true;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the author.
    /// </summary>
    public string? Author
    {
        [DebuggerStepThrough] get;

        set;
    }

    /// <summary>
    /// Gets the type of the exhibit.
    /// </summary>
    public ExhibitType ExhibitType
    {
        [DebuggerStepThrough] get;

        protected set;
    }

    /// <summary>
    /// Gets or sets whether this exhibit data file should be embedded or linked in web pages.<br />
    /// </summary>
    /// <seealso cref="ApplyPageKeyword" />
    public ExhibitPage ExhibitPage
    {
        [DebuggerStepThrough] get;

        set;
    }

    /// <summary>
    /// Gets the date.
    /// </summary>
    public virtual GenDateRange Date
    {
        [DebuggerStepThrough] get
        {
            return _date;
        }
        set => _date = value;
    }

    /// <summary>
    /// Gets the name of the file.
    /// </summary>
    public string? FileName
    {
        get {
            var path = FilePath;
            return path.IsNullOrEmpty() ? string.Empty : Path.GetFileName(path);
        }
    }

    /// <summary>
    /// Gets the file path relative to a base folder that is application-dependent.
    /// </summary>
    /// <value>The file path.</value>
    public string? FilePath
    {
        // Returns empty for an exhibit stored inside the database, even when a path was set, so
        // FileName and SameAs see an empty path for internal exhibits.
        [DebuggerStepThrough] get {
            if (IsExternal) {
                return _filePath;
            }

            return string.Empty;
        }
        set {
            // A new path makes any loaded values stale, so the next use has to Load again.
            _loadNeeded = true;
            _filePath = value;

            // Only the first non-empty path is kept as RawFilePath; later assignments change
            // FilePath alone.
            if (String.IsNullOrEmpty(RawFilePath)) {
                RawFilePath = _filePath;
            }
        }
    }

    /// <summary>
    /// The internal unique identifier for this exhibit.
    /// </summary>
    public int ID
    {
        [DebuggerStepThrough] get;

        set;
    }

    /// <summary>
    /// Gets whether the exhibit data is embedded in the database (false)<br />
    /// or is stored outside of the database (true).
    /// </summary>
    public bool IsExternal
    {
        [DebuggerStepThrough] get;

        set;
    }

    /// <summary>
    /// Gets if this exhibit is 'primary' for the particular exhibit type.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is primary; otherwise, <c>false</c>.
    /// </value>
    public ExplicitBoolean IsPrimary
    {
        [DebuggerStepThrough] get;

        set;
    }

    /// <summary>
    /// Gets the note(s) associated with the exhibit.
    /// </summary>
    public string? Note
    {
        [DebuggerStepThrough] get;

        set;
    }

    /// <summary>
    /// Gets the raw note associated with the exhibit.
    /// </summary>
    public string? RawNote
    {
        [DebuggerStepThrough] get;

        set;
    }

    /// <summary>
    /// Gets the raw file path.
    /// </summary>
    /// <value>The raw file path.</value>
    public string? RawFilePath
    {
        [DebuggerStepThrough] get;

        protected set;
    }

    /// <summary>
    /// Gets the title or other reference.
    /// </summary>
    public string? Reference
    {
        [DebuggerStepThrough] get;

        set;
    }

    /// <summary>
    /// Gets the primary holders of this exhibit.
    /// </summary>
    public List<IHasExhibits>? Referers
    {
        [DebuggerStepThrough] get;

        private set;
    }

    /// <summary>
    /// Gets the order of this exhibit.
    /// </summary>
    public int Sequence
    {
        [DebuggerStepThrough] get;

        set;
    }

    /// <summary>
    /// Gets the short title.
    /// </summary>
    public string? ShortTitle
    {
        [DebuggerStepThrough] get;

        set;
    }

    /// <summary>
    /// Gets the title.
    /// </summary>
    public string? Title
    {
        [DebuggerStepThrough] get;

        set;
    }

    /// <summary>
    /// Gets or sets the URL.
    /// </summary>
    /// <value>
    /// The URL.
    /// </value>
    public string? Url
    {
        [DebuggerStepThrough] get;

        set;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Adds a genealogy data owner to the list.
    /// </summary>
    public void AddReference(IHasExhibits referer)
    {
        // The referer list is made only when the first referer is added, so exhibits with no
        // holders keep it null.
        if (Referers == null) {
            Referers = [];
        }

        // Holds each referer once, compared with the referer's own equality, so adding the same
        // holder twice is harmless.
        if (!Referers.Contains(referer)) {
            Referers.Add(referer);
        }
    }

    /// <summary>
    /// Applies the page keyword.
    /// </summary>
    /// <returns>Returns true if 'keyword' value was found.</returns>
    public bool ApplyPageKeyword(string keyword)
    {
        // Hyphens are removed and case is ignored, so "Exhibit-Embed-Left" matches
        // "exhibitembedleft"; an unknown keyword leaves ExhibitPage unchanged and returns false.
        keyword = keyword.Replace("-", string.Empty).ToLower().Trim();

        var found = true;

        switch (keyword) {
            case "exhibitembed":
                ExhibitPage = ExhibitPage.Embed;
                break;

            case "exhibitembedleft":
                ExhibitPage = ExhibitPage.EmbedLeft;
                break;

            case "exhibitembedcenter":
                ExhibitPage = ExhibitPage.EmbedCenter;
                break;

            case "exhibitembedright":
                ExhibitPage = ExhibitPage.EmbedRight;
                break;

            case "exhibitlink":
                ExhibitPage = ExhibitPage.Link;
                break;

            case "exhibitignore":
                ExhibitPage = ExhibitPage.Ignore;
                break;

            default:
                found = false;
                break;
        }

        return found;
    }

    /// <summary>
    /// Comparers the types.
    /// </summary>
    /// <returns>System.Int32.</returns>
    public virtual int CompareTo(Exhibit? other)
    {
        // A null other sorts before this exhibit.
        if (other == null) {
            return 1;
        }

        var comp = ExhibitType.CompareTo(other.ExhibitType);
        if (comp != 0) {
            return comp;
        }

        // the types are the same: sort based on date, then on created sequence
        comp = Date.CompareTo(other.Date);
        if (comp != 0) {
            return comp;
        }

        return Sequence.CompareTo(other.Sequence);
    }

    /// <summary>
    /// Gets the type of the adjusted web.
    /// </summary>
    /// <returns>ExhibitType.</returns>
    public static ExhibitType GetAdjustedWebType(Exhibit exhibit)
    {
        // Only JPEG, PNG and GIF images keep the Image type for the web; other images, and images
        // with a bad path, are handled as documents.
        if (exhibit.ExhibitType == ExhibitType.Image) {
            try {
                // An internal exhibit has an empty FilePath, so it has no extension and is treated
                // as a document.
                var extension = Path.GetExtension(exhibit.FilePath)?.ToLower();
                if (extension is ".jpg" or ".jpeg" or ".png" or ".gif") {
                    return exhibit.ExhibitType;
                }
            } catch (ArgumentException) {
                log.Error("Invalid filepath '{0}' for exhibit file: {1}", exhibit.FilePath, exhibit.ToString());
            }

            return ExhibitType.Document;
        }

        return exhibit.ExhibitType;
    }

    /// <summary>
    /// Returns the attribute at 'name' or string.Empty if none found.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    /// <seealso cref="SetAttribute" />
    public string GetAttribute(string name)
    {
        return _attributes == null ? string.Empty : _attributes[name];
    }

    /// <summary>
    /// Sets the attribute's value.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <seealso cref="GetAttribute" />
    public void SetAttribute(string name, string value)
    {
        if (_attributes == null) {
            _attributes = new NamedParts();
        }

        _attributes[name] = value;
    }

    /// <summary>
    /// Parses the file description.
    /// </summary>
    /// <returns>string.</returns>
    public string? GetExhibitPageSS(string? description)
    {
        // Checks for '[' first so most descriptions return without a full keyword search. A null
        // description throws here.
        if (!description!.Contains('[')) {
            return description;
        }

        if (description.IndexOfIgnoreCase("[:SS-") == -1 && description.IndexOfIgnoreCase("[HID:]") == -1) {
            return description;
        }

        // Only the first keyword in this order is applied and removed; any other page keyword
        // stays in the text. IGNORE takes priority over LINK, and LINK over the EMBED forms.
        if (TryParseSsKeyword("[:SS-IGNORE:]", ref description!)) {
            ExhibitPage = ExhibitPage.Ignore;
        } else if (TryParseSsKeyword("[:SS-LINK:]", ref description!)) {
            ExhibitPage = ExhibitPage.Link;
        } else if (TryParseSsKeyword("[:SS-EMBED:]", ref description!)) {
            ExhibitPage = ExhibitPage.Embed;
        } else if (TryParseSsKeyword("[:SS-EMBED-LEFT:]", ref description!)) {
            ExhibitPage = ExhibitPage.EmbedLeft;
        } else if (TryParseSsKeyword("[:SS-EMBED-CENTER:]", ref description!)) {
            ExhibitPage = ExhibitPage.EmbedCenter;
        } else if (TryParseSsKeyword("[:SS-EMBED-RIGHT:]", ref description!)) {
            ExhibitPage = ExhibitPage.EmbedRight;
        }

        // strip off up to 11 [HID:][:HID] controls if found
        var loopCount = 10;
        while (TryParseSsKeyword("[HID:][:HID]", ref description!) && loopCount-- > 0) {
        }

        return description;
    }

    private static bool TryParseSsKeyword(string keyword, ref string description)
    {
        // Matched without regard to case, so "[:ss-link:]" also works.
        var index = description.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
        if (index == -1) {
            return false;
        }

        var removeLength = keyword.Length;

        // remove a CR if present
        if (index + removeLength < description.Length && description[index + removeLength] == '\r') {
            ++removeLength;
        }

        // remove a LF if present
        if (index + removeLength < description.Length && description[index + removeLength] == '\n') {
            ++removeLength;
        }

        description = description.Remove(index, removeLength);
        return true;
    }

    /// <summary>
    /// Loads this instance.
    /// </summary>
    protected virtual void Load()
    {
        _loadNeeded = false;
    }

    /// <summary>
    /// This objects are the same
    /// </summary>
    public virtual bool SameAs(Exhibit other)
    {
        if (ExhibitType != other.ExhibitType) {
            return false;
        }

        // Paths are compared only when this exhibit is external, and the comparison is
        // case-sensitive. Null Title or Author throws.
        if (IsExternal && !FilePath!.Equals(other.FilePath)) {
            return false;
        }

        if (!Title!.Equals(other.Title)) {
            return false;
        }

        if (!Author!.Equals(other.Author)) {
            return false;
        }

        if (_date.CompareTo(other._date) != 0) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Shallows the copy.
    /// </summary>
    public Exhibit ShallowCopy()
    {
        // The copy shares the attribute parts and the Referers list with the original.
        return (Exhibit)MemberwiseClone();
    }

    public void Show(StringBuilder sb)
    {
        sb.AppendLine(ToString());
    }

    public override string ToString()
    {
        // The builder goes back to the pool in the finally block, so the string must be made
        // before returning.
        var sb = StringBuilderPool.Get();
        try {
            sb.Append("ID=").Append(ID);

            sb.Append(" Type=");
            // A leading '*' in front of the type marks an exhibit that is explicitly primary.
            if (IsPrimary.IsTrue()) {
                sb.Append('*');
            }

            sb.Append(ExhibitType.ToString());

            sb.Append(", Page=").Append(ExhibitPage.ToString());

            sb.Append(", Date=").Append(_date.Format());
            sb.Append(FilePath.Wrap(", Path=\"", "\""));

            sb.Append(Url.Wrap(", Url=\"", "\""));
            sb.Append(", Title=").Append(Title);
            sb.Append(Note.Wrap(", Note=\"", "\""));

            if (_attributes != null) {
                foreach (var k in _attributes.Keys) {
                    sb.Append(", ")
                      .Append(k)
                      .Append("=\"")
                      .Append(_attributes[k])
                      .Append('"');
                }
            }

            return sb.ToString();
        } finally {
            StringBuilderPool.Return(sb);
        }
    }
    #endregion
}
