/*
 * Gathers the lowercase HTML attribute and element names, plus one ready-made break tag, as
 * compile-time constants so callers don't repeat string literals. Because they are const, their
 * values are copied into each calling assembly at compile time, so changing one here takes effect
 * there only after a rebuild.
 */
namespace CalnoVia.Html;

/// <summary>
/// HTML tags and attributes.
/// </summary>
public static class HtmlConstants
{
    // Attributes.

    public const string kAttributeAlt = "alt";
    public const string kAttributeClass = "class";
    public const string kAttributeHRef = "href";
    public const string kAttributeId = "id";
    public const string kAttributeSrc = "src";
    /// <summary>
    /// Same text as kElementStyle below; choose by role, since one names an attribute and the other
    /// an element.
    /// </summary>
    public const string kAttributeStyle = "style";
    public const string kAttributeTitle = "title";

    // Elements.

    public const string kElementAnchor = "a";
    public const string kElementAudio = "audio";
    public const string kElementBreak = "br";
    /// <summary>
    /// The dictionary names map to the description-list elements: definition is dd, list is dl and
    /// term is dt.
    /// </summary>
    public const string kElementDictionaryDefinition = "dd";
    public const string kElementDiv = "div";
    public const string kElementDictionaryList = "dl";
    public const string kElementDictionaryTerm = "dt";
    public const string kElementH1 = "h1";
    public const string kElementH2 = "h2";
    public const string kElementH3 = "h3";
    public const string kElementH4 = "h4";
    public const string kElementH5 = "h5";
    public const string kElementH6 = "h6";
    public const string kElementImage = "img";
    public const string kElementListItem = "li";
    /// <summary>
    /// This is the link element, not the hyperlink anchor; hyperlinks use kElementAnchor.
    /// </summary>
    public const string kElementLink = "link";
    public const string kElementOrderedList = "ol";
    public const string kElementNavigation = "nav";
    public const string kElementParagraph = "p";
    public const string kElementScript = "script";
    public const string kElementSource = "source";
    public const string kElementSpan = "span";
    public const string kElementStyle = "style";
    public const string kElementSuperscript = "sup";
    public const string kElementTable = "table";
    public const string kElementTableBody = "tbody";
    public const string kElementTableCell = "td";
    /// <summary>
    /// Head and heading differ: kElementTableHead is the thead section, while kElementTableHeading
    /// is the th cell.
    /// </summary>
    public const string kElementTableHead = "thead";
    public const string kElementTableHeading = "th";
    public const string kElementTableRow = "tr";
    public const string kElementUnorderedList = "ul";
    public const string kElementVideo = "video";

    // Tags.

    public const string kTagBreak = "<br/>";
}
