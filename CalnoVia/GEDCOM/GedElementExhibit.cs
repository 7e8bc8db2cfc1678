/*
 * Turns multimedia elements into shared Exhibit objects. Loaded either drops a record that has a
 * RestrictedTag child, or takes the primary flag and DATE from its children and registers each
 * level-0 record that has an XRef in Root.ExhibitIndex. ResolveRecordPointer then runs
 * LoadExhibit. A level>0 pointer first makes its target record load its own Exhibit, and then gets
 * a shallow copy overlaid with its own FILE, TITL, caption and NOTE values. The Exhibit is cached
 * in _exhibit, so repeated calls return the same object. WriteListingEntry prints the resolved
 * result for debugging.
 */
using System;
using System.Text;

using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;
using IO = System.IO;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementExhibit {Tag,nq} {val,nq}")]
public class GedElementExhibit : GedElementRecord
{
    public const string kTagCaption = "@CAPTION";
    private const string kTagNoteId = "@NOTEID";
    private const string kTagFile = "FILE";
    private const string kTagNote = "NOTE";
    private const string kTagForm = "FORM";
    private const string kTagDate = "DATE";
    private const string kTagTitl = "TITL";
    private static readonly ILogger log = LogManager.GetLogger("GEDCOM.File");
    protected Exhibit _exhibit;
    public Exhibit Exhibit => _exhibit;
    public GenDateRange Date = GenDate.genDefaultDate;
    /// <summary>
    /// Target record found by ResolveRecordPointer through Root.ExhibitIndex; stays null for
    /// level-0 records and for values that are not pointers.
    /// </summary>
    private GedElement _xrefRecord = null;
    /// <summary>
    /// Set when the element had no children at load time. LoadExhibit then returns the parent's
    /// copy without applying any local values.
    /// </summary>
    private bool _noChildren;

    public override void Loaded()
    {
        // A restricted element is detached without its children and skips registration and loading
        // entirely.
        if (this.GetSingleChild(RestrictedTag) != null)
        {
            Parent.RemoveChild(this, removeChildren: false);
        }
        else
        {
            base.Loaded();
            if (Children != null && Children.Count > 0)
            {
                // regular exhibit or _MREL
                IsPrimary = GetPrimary(this, ExplicitBoolean.False, "_PRIMARY");
                // DATE is read only when children exist. Otherwise Date keeps its field default.
                SetDate();
            }
            else
            {
                IsPrimary = ExplicitBoolean.False;
                // if IsPointer, this will be a root level exhibit ref for other record, e.g,. 0 @M@ OBJE @O42@
                _noChildren = true;
            }

            if (Level == 0 && XRef.Length > 0)
            {
                if (!Root.AssignmentsNeeded[MediaElement])
                {
                    // The parsed ID must fall within 0..500000. Anything else raises the
                    // MediaElement assignment flag. Once that flag is set, later records skip this
                    // parse and keep whatever ID they already had.
                    ID = ParseIdFromXRef(XRef, "MmOo");
                    if (ID < 0 || ID > 500000)
                    {
                        Root.AssignmentsNeeded[MediaElement] = true;
                    }
                }

                Root.ExhibitIndex.AddRecord(this);
            }
        }
    }

    private void SetDate()
    {
        GedElement ele = this.GetSingleChild(kTagDate);
        if (ele is GedElementDate gd)
        {
            Date = gd.GetDate();
            // The DATE child is removed once consumed, so only the Date field carries it
            // afterwards.
            RemoveChild(ele, removeChildren: true);
        }
        else
        {
            Date = GenDate.genDefaultDate;
        }
    }

    public override GedElement XRefRecord
    {
        get => _xrefRecord;
        set => _xrefRecord = value;
    }

    public override void ResolveRecordPointer()
    {
        Exhibit? parentExhibit = null;

        if (Level > 0 && ValueIsPointer())
        {
            XRefRecord = Root.ExhibitIndex.GetRecord(this);
            if (XRefRecord != null)
            {
                // The target record loads with no parent, so its Exhibit is built from its own
                // children. It is cached there, and each pointer to it copies the same object.
                parentExhibit = ((GedElementExhibit)XRefRecord).LoadExhibit(null);
            }
        }

        // An element with neither a resolved target nor children loads nothing. Its Exhibit stays
        // null, and the listing then shows only the target record.
        if (parentExhibit != null || (Children is { Count: > 0 }))
        {
            LoadExhibit(parentExhibit);
        }
    }

    /// <summary>
    /// Only one instance of each exhibit object should be created. This method is called when 
    /// 1) the child of this element was a pointer (e.g., 1 OBJE @M123@), in which case XRefRecord <> null; or 
    /// 2) this record was not a pointer, and IS the definition for a particular exhibit (0 @M123 OBJE)
    /// </summary>
    /// <returns></returns>
    protected virtual Exhibit? LoadExhibit(Exhibit? parentExhibit)
    {
        if (_exhibit != null)
        {
            return _exhibit; // on multiple same exhibit refs, only one copy should be loaded, the rest are shallow copies
        }
        if (parentExhibit != null)
        {
            // A pointer copies the target's Exhibit instead of creating a new one, so
            // GetNewExhibit below is skipped.
            _exhibit = parentExhibit.ShallowCopy();
            if (_noChildren)
            {
                return _exhibit; // this is primary object, it just had a MREL, so it's just a ref using parent's exhibit
            }
        }

        string path = GetFilePath();
        if (_exhibit == null)
        {
            _exhibit = GetNewExhibit(path);
        }

        _exhibit.ID = ID;
        if (_exhibit.ID == -1)
        {
            _exhibit.ID = 100000000 + LineNumber;
        }

        _exhibit.IsPrimary = IsPrimary;

        _exhibit.Date = Date;

        if (path.Length > 0)
        {
            if (!path.IsHttpUrl())
            {
                // Non-http paths count as external files. Http paths go to Url and leave
                // IsExternal unchanged.
                _exhibit.FilePath = path;
                _exhibit.IsExternal = true;
            }
            else
            {
                _exhibit.Url = path;
            }
        }

        string title = GetText(kTagTitl);
        if (title.Length > 0)
        {
            _exhibit.Title = title;
        }

        // The caption is applied after TITL, so a non-empty @CAPTION replaces the title.
        string caption = GetText(kTagCaption);
        if (caption.Length > 0)
        {
            _exhibit.Title = caption;
        }

        string note = GetText(kTagNote);
        if (note.Length > 0)
        {
            _exhibit.Note = note;
        }

        int noteId = GetNoteID();
        // The note-ID lookup only runs for pointers, because it searches the target record's
        // @CAPTION children. If no caption matches, the current title is kept.
        if (noteId != -1 && XRefRecord != null)
        {
            _exhibit.Title = GetCaptionFromParent(noteId, _exhibit.Title);
        }

        if (Level > 0)
        {
            // Runs only after all child values have been read into the Exhibit.
            RemoveChildren(); // presumably OBJE pointers, and that's all we care about
        }

        return _exhibit;
    }

    private Exhibit GetNewExhibit(string filePath)
    {
        // Any http path becomes a Document regardless of FORM or extension.
        if (filePath.IsHttpUrl())
        {
            return new Exhibit(ExhibitType.Document);
        }
        else
        {
            var type = GetExhibitType(filePath);
            switch (type)
            {
                case ExhibitType.Image:
                    return new ImageExhibit();
                case ExhibitType.Unknown:
                case ExhibitType.Text:
                case ExhibitType.Document:
                case ExhibitType.Audio:
                case ExhibitType.Video:
                    return new Exhibit(type);
                default:
                    // Reached only for ExhibitType values not listed above.
                    throw new ArgumentException("Unexpected ExhibitType " + type.ToString());
            }
        }
    }

    private ExhibitType GetExhibitType(string path)
    {
        ExhibitType type = ExhibitType.Document;
        // FORM is taken from this element first, then from under FILE. An Unknown format is
        // ignored, leaving the Document default.
        var e = GetSingleChild(kTagForm) as GedElementExhibitFormat;
        if (e == null)
        {
            var f = GetSingleChild(kTagFile);
            if (f != null)
            {
                e = f.GetSingleChild(kTagForm) as GedElementExhibitFormat;
            }
        }

        if (e != null && e.ExhibitType != ExhibitType.Unknown)
        {
            type = e.ExhibitType;
        }

        // A recognised file extension overrides the FORM-derived type.
        return GetExhibitTypeFromExtension(path, type);
    }

    private static ExhibitType GetExhibitTypeFromExtension(string path, ExhibitType defaultValue)
    {
        if (!string.IsNullOrEmpty(path))
        {
            string ext = IO.Path.GetExtension(path);
            // The extension includes its dot, so this requires at least one character after it.
            if (ext.Length > 1)
            {
                ExhibitType type = ExhibitTypeMap.GetExhibitType(ext, ExhibitType.Unknown);
                if (type != ExhibitType.Unknown)
                {
                    return type;
                }
            }
        }
        return defaultValue;
    }

    protected string GetFilePath()
    {
        // FILE value, or empty. A path ending in ".URL" (any case) is read as an INI-style
        // shortcut file.
        string path = GetSingleChildValue(kTagFile, false, "");
        if (path.EndsWithIgnoreCase(".URL"))
        {
            path = GetPathFromShortCut(path);
        }

        if (!string.IsNullOrEmpty(path))
        {
            try
            {
                // Used only as a validity test. A path that makes GetExtension throw
                // ArgumentException is logged and dropped, so the exhibit gets neither FilePath
                // nor Url.
                IO.Path.GetExtension(path);
            }
            catch (ArgumentException)
            {
                log.Error("Invalid file path ignored: " + path);
                path = string.Empty;
            }
        }

        return path;
    }

    private static string GetPathFromShortCut(string path)
    {
        IniFile f = new IniFile(';');
        f.Load(path);
        // Falls back to the shortcut path itself when the InternetShortcut.URL key is absent.
        return f.GetString("InternetShortcut.URL", path);
    }

    protected string GetText(string tagName)
    {
        // Looks at this element's own child first, then the same tag under FILE. Returns empty if
        // neither has a value.
        string titl = GetSingleChildValue(tagName, false, "");
        if (titl.Length == 0)
        {
            var f = GetSingleChild(kTagFile);
            if (f != null)
            {
                titl = f.GetSingleChildValue(tagName, false, "");
            }
        }

        return titl;
    }

    private int GetNoteID()
    {
        // A missing or non-numeric @NOTEID yields -1, which disables the caption lookup.
        if (int.TryParse(GetSingleChildValue(kTagNoteId, true, "-1"), out var i))
        {
            return i;
        }
        return -1;
    }

    private string GetCaptionFromParent(int noteId, string defaultCaption)
    {
        GedElement childCaption = XRefRecord.GetSingleChild(child => child.Tag.EqualsIgnoreCase(kTagCaption) &&
            child.ID == noteId);
        if (childCaption == null)
        {
            return defaultCaption;
        }

        return childCaption.Value;
    }

    protected override void WriteListingEntry(StringBuilder sb, int depth)
    {
        if (depth == 1)
        {
            sb.AppendLine();
        }

        string lead = StringExtensions.Repeat(' ', depth * 2);
        // Indents two spaces per depth level and marks a primary exhibit with '*' after the tag.
        sb.Append($"{lead}{(XRef.Length > 0 ? XRef + " " : string.Empty)}{tag}{(IsPrimary.IsTrue() ? "*" : string.Empty)} {val}").AppendLine();
        if (Exhibit == null)
        {
            XRefRecord?.WriteListing(sb, depth + 1);
            return;
        }

        sb.Append($"{lead}  ExhibitType={Exhibit.ExhibitType.ToString()}").AppendLine();
        sb.Append($"{lead}  External={Exhibit.IsExternal.ToString()}").AppendLine();
        if (Exhibit.IsExternal)
        {
            sb.Append($"{lead}  Path={Exhibit.FilePath}").AppendLine();
        }

        if (!string.IsNullOrEmpty(Exhibit.Title))
        {
            sb.Append($"{lead}  Title={Exhibit.Title}").AppendLine();
        }

        if (!string.IsNullOrEmpty(Exhibit.Note))
        {
            sb.Append($"{lead}  Note={Exhibit.Note}").AppendLine();
        }

        if (Exhibit is ImageExhibit imgExhibit)
        {
            if (!string.IsNullOrEmpty(imgExhibit.Caption(ImageCaptionPreference.CaptionOnly)))
            {
                sb.Append($"{lead}  Caption={imgExhibit.Caption(ImageCaptionPreference.CaptionOnly)}").AppendLine();
            }

            sb.Append($"{lead}  Width={imgExhibit.Width()}, Height={imgExhibit.Height()}").AppendLine();
        }

        // Nests the target record's listing one level deeper.
        XRefRecord?.WriteListing(sb, depth + 1);
    }
}
