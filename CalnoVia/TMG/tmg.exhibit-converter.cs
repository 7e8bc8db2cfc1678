/*
 * Turns each row of the TMG exhibit table into an exhibit and attaches it to the person, event,
 * source, citation or place the row refers to. For each row, the referrer code picks the kind of
 * owner, and the owner is looked up in the converter that already built it. The exhibit kind
 * depends on which file-name or text column is filled. Caption, description and inline text go
 * through printer-code replacement, with Source set to describe the exhibit. Rows whose owner is
 * ignored, unknown or not found, or whose kind cannot be determined, are logged and skipped.
 */
namespace CalnoVia.TMG;

internal sealed class ExhibitConverter
{
    private static readonly CalnoVia.Utility.ILogger log = CalnoVia.Utility.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());
    /// <summary>
    /// Holds the codes of the Citation, Event, Person, Place, Repository and Source members. Any
    /// other code comes back as Unknown.
    /// </summary>
    private const string referrerCharacters = "SG_PRM";

    private readonly Project _project;
    private readonly IPrinterCodes _printerCodes;
    private readonly bool _removeNewLinesInHtml;
    /// <summary>
    /// Joins the description and the inline text in Note. It is an HTML line break when new lines
    /// are stripped from HTML, and the platform new line otherwise.
    /// </summary>
    private readonly string _descriptionTextSeparator;

    internal ExhibitConverter(Project project)
    {
        _project = project;
        _printerCodes = project.PrinterCodes;
        _removeNewLinesInHtml = project.RemoveNewLinesInHtml;
        _descriptionTextSeparator = _removeNewLinesInHtml
            ? "<br/>" : System.Environment.NewLine;
    }

    internal void Convert()
    {
        foreach (TmgExhibitRow row in _project.ExhibitTable)
            ConvertExhibit(row);
    }

    private void ConvertExhibit(TmgExhibitRow row)
    {
        var exhibitId = row.ID;
        var exhibitType = row.XNAME;
        var referrer = GetReferrer(row.ReferrerCode);
        if (referrer == ExhibitReferrer.General)
        {
            log.Info("Ignoring general exhibit type '{0}' (#{1})", exhibitType, exhibitId.ToString());
            return;
        }
        if (referrer == ExhibitReferrer.Unknown)
        {
            log.Warn("Unrecognized exhibit type for exhibit '{0}' (#{1})", exhibitType, exhibitId.ToString());
            return;
        }
        // Repository has no lookup case, so rows with that referrer get a null owner and are
        // logged and skipped here.
        var parent = GetParent(referrer, row.ReferrerID);
        if (parent == null)
        {
            log.Error("Exhibit for missing {0} record #{1} from record #{2}", referrer.ToString(), row.ReferrerID.ToString(), row.ID.ToString());
            return;
        }
        var information = new ExhibitInformation(row);
        // Rows whose kind was left at the enum's default by ExhibitInformation are logged and
        // skipped.
        if (information.ExhibitType == default)
        {
            log.Warn("Unrecognized exhibit type for exhibit '{0}' (#{1})", exhibitType, exhibitId.ToString());
            return;
        }
        CalnoVia.Genealogy.Exhibit exhibit;
        // An image also gets an image map when its description contains a <map>…</map> block.
        if (information.ExhibitType == CalnoVia.Genealogy.ExhibitType.Image)
        {
            exhibit = new CalnoVia.Genealogy.ImageExhibit();
            GetImageMap(row, (CalnoVia.Genealogy.ImageExhibit)exhibit);
        }
        else
        {
            exhibit = new CalnoVia.Genealogy.Exhibit(information.ExhibitType);
        }
        exhibit.IsPrimary = CalnoVia.Utility.ExplicitBooleanExtensions.ExplicitFromBoolean(row.Primary);
        exhibit.Sequence = row.Sequence;
        exhibit.ID = exhibitId;
        exhibit.IsExternal = information.External;
        // External exhibits keep their file path, and Source names the file. Internal ones are
        // described by XNAME instead.
        if (information.External)
        {
            exhibit.FilePath = information.FilePath;
            _printerCodes.Source = $"exhibit #{exhibit.ID} {exhibit.FileName} for {GetContext(parent)}";
        }
        else
        {
            _printerCodes.Source = $"exhibit #{exhibit.ID} {exhibitType} for {GetContext(parent)}";
        }
        var exhibitCaption = row.Caption;
        // With no caption, an image passes XNAME to SetDefaultCaption and leaves exhibitCaption
        // empty, so GetText returns an empty string for Title. Other kinds use XNAME as the
        // caption.
        if (string.IsNullOrEmpty(exhibitCaption))
        {
            if (information.ExhibitType == CalnoVia.Genealogy.ExhibitType.Image)
                ((CalnoVia.Genealogy.ImageExhibit)exhibit).SetDefaultCaption(exhibitType);
            else
                exhibitCaption = exhibitType;
        }
        exhibit.Title = Memo.GetText(_printerCodes, exhibitCaption, _project);
        var description = row.Description;
        // RawNote keeps the unprocessed description and inline text, joined by a new line, before
        // any of the steps below.
        exhibit.RawNote = description + System.Environment.NewLine + information.Text;
        if (!string.IsNullOrEmpty(description))
        {
            // The description passes through GetExhibitPageSS, has [SS-LINK-TEXT:]…[:SS-LINK-TEXT]
            // spans removed, has HTML new lines removed if configured, and then has printer codes
            // replaced.
            description = exhibit.GetExhibitPageSS(description);
            description = RemoveLinkText(description);
            description = ConvertHtmlText(description);
            description = Memo.GetText(_printerCodes, description, _project);
        }
        var documentText = ConvertHtmlText(information.Text);
        if (!string.IsNullOrEmpty(documentText))
            documentText = Memo.GetText(_printerCodes, documentText, _project);
        // When both parts are present they are joined by the separator, for example
        // "Deed<br/>Text" when HTML new lines are removed. When both are empty, Note is not
        // assigned.
        if (description.Length > 0 && documentText.Length > 0)
            exhibit.Note = description + _descriptionTextSeparator + documentText;
        else if (description.Length > 0)
            exhibit.Note = description;
        else if (documentText.Length > 0)
            exhibit.Note = documentText;
        exhibit.Reference = row.REFERENCE;
        exhibit.ShortTitle = row.XNAME;
        AddExhibitToParent(exhibit, parent);
    }

    /// <summary>
    /// Applies RemoveNewLinesFromHtml only when the project asks for it; otherwise the text is
    /// returned unchanged.
    /// </summary>
    private string ConvertHtmlText(string text)
    {
        if (_removeNewLinesInHtml)
            return Memo.RemoveNewLinesFromHtml(text);
        return text;
    }

    /// <summary>
    /// Uses the context string of whichever owner type the parent is. An owner of any other type
    /// gives "unknown".
    /// </summary>
    private static string GetContext(CalnoVia.Genealogy.IHasExhibits parent)
    {
        return parent switch
        {
            CalnoVia.Genealogy.Person person => person.GetContextString(),
            CalnoVia.Genealogy.TagEvent event_ => event_.GetContextString(),
            CalnoVia.Genealogy.Source source => source.GetContextString(),
            CalnoVia.Genealogy.Citation citation => citation.GetContextString(),
            CalnoVia.Genealogy.Place place => place.GetContextString(),
            _ => "unknown",
        };
    }

    /// <summary>
    /// Item2 of RemoveSubstring is taken as the extracted &lt;map&gt; markup. When it is empty, no
    /// map is set, and the row's description is left as it was.
    /// </summary>
    private static void GetImageMap(TmgExhibitRow row, CalnoVia.Genealogy.ImageExhibit exhibit)
    {
        var map = CalnoVia.Text.StringExtensions.RemoveSubstring(row.Description, "<map", "</map>").Item2;
        if (map.Length > 0)
            exhibit.Map = new CalnoVia.Html.HtmlImageMap(map);
    }

    /// <summary>
    /// Resolves the owner in the converter for the given referrer kind. A RecordNotFoundException
    /// from a lookup is caught and gives a null result, as does a referrer with no case here.
    /// </summary>
    private CalnoVia.Genealogy.IHasExhibits GetParent(ExhibitReferrer referrer, int referrerId)
    {
        CalnoVia.Genealogy.IHasExhibits parent = null;
        try
        {
            switch (referrer)
            {
            case ExhibitReferrer.Event:
                parent = _project.EventConverter[referrerId];
                break;
            case ExhibitReferrer.Source:
                parent = _project.SourceConverter.ByMajNum(referrerId);
                break;
            case ExhibitReferrer.Citation:
                parent = _project.CitationConverter[referrerId];
                break;
            case ExhibitReferrer.Place:
                parent = _project.PlaceConverter[referrerId];
                break;
            case ExhibitReferrer.Person:
                parent = _project.PersonConverter.ByPersonNumber(referrerId);
                break;
            }
        }
        catch (CalnoVia.Utility.RecordNotFoundException)
        {
        }
        return parent;
    }

    private static void AddExhibitToParent(CalnoVia.Genealogy.Exhibit exhibit, CalnoVia.Genealogy.IHasExhibits parent)
    {
        parent.Exhibits.Add(exhibit, parent);
    }

    /// <summary>
    /// Item1 of RemoveSubstring is the description with the marked link span taken out.
    /// </summary>
    private static string RemoveLinkText(string description)
    {
        return CalnoVia.Text.StringExtensions.RemoveSubstring(description, "[SS-LINK-TEXT:]", "[:SS-LINK-TEXT]").Item1;
    }

    /// <summary>
    /// Upper-cases the code so "g" and "G" both give Event, then casts the character straight to
    /// the enum, whose values are the codes themselves. For example, "m" becomes Source.
    /// </summary>
    private static ExhibitReferrer GetReferrer(char referrerCode)
    {
        referrerCode = char.ToUpper(referrerCode);
        if (referrerCharacters.IndexOf(referrerCode) != -1)
            return (ExhibitReferrer)referrerCode;
        return ExhibitReferrer.Unknown;
    }

    /// <summary>
    /// Checks the file columns in a fixed order: IFILENAME, TFILENAME, AFILENAME, VFILENAME. The
    /// first non-empty one wins. The first two take their kind from the file extension, with
    /// Document passed as the fallback; the last two are Audio and Video. With no file name the
    /// exhibit is internal: Text if the text column has content, otherwise Unknown with an empty
    /// FilePath and Text.
    /// </summary>
    private struct ExhibitInformation
    {
        public CalnoVia.Genealogy.ExhibitType ExhibitType;
        public string FilePath;
        public string Text;
        public bool External;

        public ExhibitInformation(TmgExhibitRow row)
        {
            ExhibitType = CalnoVia.Genealogy.ExhibitType.Unknown;
            External = false;
            Text = string.Empty;

            FilePath = row.IFILENAME;
            if (!string.IsNullOrEmpty(FilePath))
            {
                ExhibitType = CalnoVia.Genealogy.ExhibitTypeMap.GetExhibitType(System.IO.Path.GetExtension(FilePath), CalnoVia.Genealogy.ExhibitType.Document);
                External = true;
                return;
            }

            FilePath = row.TFILENAME;
            if (!string.IsNullOrEmpty(FilePath))
            {
                ExhibitType = CalnoVia.Genealogy.ExhibitTypeMap.GetExhibitType(System.IO.Path.GetExtension(FilePath), CalnoVia.Genealogy.ExhibitType.Document);
                External = true;
                return;
            }

            FilePath = row.AFILENAME;
            if (!string.IsNullOrEmpty(FilePath))
            {
                ExhibitType = CalnoVia.Genealogy.ExhibitType.Audio;
                External = true;
                return;
            }

            FilePath = row.VFILENAME;
            if (!string.IsNullOrEmpty(FilePath))
            {
                ExhibitType = CalnoVia.Genealogy.ExhibitType.Video;
                External = true;
                return;
            }

            FilePath = string.Empty;
            if (!string.IsNullOrEmpty(row.Text))
            {
                ExhibitType = CalnoVia.Genealogy.ExhibitType.Text;
                Text = row.Text;
            }
        }
    }

    /// <summary>
    /// Each value is its referrer character, which lets GetReferrer cast a code directly.
    /// </summary>
    private enum ExhibitReferrer
    {
        Citation = 'S',
        Event = 'G',
        General = '@',
        Person = '_',
        Place = 'P',
        Repository = 'R',
        Source = 'M',
        Unknown = 'U',
    }
}
