/*
 * Turns citation text and named parts into an HTML anchor that points at an online repository.
 * Each instance holds a name, a domain list, an ID pattern and an href template. TryGetLink checks
 * whether the text mentions one of the domains and whether an ID field matches the pattern, then
 * fills the template with the matched pieces. GetCitationRepositories builds the instances from
 * the enabled citation-repository entries in a property file.
 */
namespace CalnoVia.Genealogy;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Xml;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;

public sealed class CitationRepository
{
    private readonly string _name;
    private readonly string _href;
    private readonly List<string> _idFields;
    private readonly Regex _domainRe;
    private readonly Regex _idRe;

    public CitationRepository(string name, string pattern, string href, string domains, string idField)
    {
        this._name = name;
        this._href = href;
        this._idFields = GetIdFields(idField);

        // Domains may be separated by ';', ',' or '|'. Each is trimmed and its dots are escaped,
        // then all are joined as regex alternatives, so entries a.b and c.d become a\.b|c\.d.
        string[] domainNames = domains.Split(';', ',', '|');
        domains = domainNames[0].Trim().Replace(".", "\\.");
        for (int i = 1; i < domainNames.Length; i++)
        {
            domains += '|';
            domains += domainNames[i].Trim().Replace(".", "\\.");
        }
        // A domain counts only when '/' or '.' comes before it and '/', a double quote or the end
        // of the text comes after it. Group 1 holds the domain that matched.
        this._domainRe = new Regex(@"(?:\/|\.)(" + domains + @")(?:\/|""|$)", RegexOptions.IgnoreCase);
        this._idRe = new Regex(pattern, RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// Splits on ';', trims each name and drops blanks, so "a; ;b" gives a and b. An empty argument
    /// throws ArgumentException.
    /// </summary>
    private static List<string> GetIdFields(string idField)
    {
        if (idField.IsNullOrEmpty())
        {
            throw new ArgumentException("idField is null or empty", nameof(idField));
        }

        return [.. idField.Split(';').Select(f => f.Trim()).Where(f => f.Length > 0)];
    }

    /// <summary>
    /// Tries the ID fields in configured order, skips any field absent from the parts, and stops at
    /// the first field for which TryField returns true.
    /// </summary>
    public bool TryGetLink(string text, INamedParts parts, out string link)
    {
        link = string.Empty;

        for (int i = 0; i < this._idFields.Count; i++)
        {
            if (parts.ContainsKey(this._idFields[i]) && this.TryField(text, parts, this._idFields[i], out link))
            {
                return true;
            }
        }

        return false;
    }

    private bool TryField(string text, INamedParts parts, string field, out string link)
    {
        // init default fail
        link = string.Empty;

        // get id match, if any
        string id = parts[field];
        if (id.IsNullOrEmpty())
        {
            return false;
        }

        // match domain
        Match domainMatch = this._domainRe.Match(text);

        // exit if no domain
        if (!domainMatch.Success)
        {
            return false;
        }

        // The ID is matched only after a domain has been found in the text.
        Match idMatch = this._idRe.Match(id);

        // exit if no match
        if (!idMatch.Success)
        {
            return true;
        }

        // build the link and formatted text
        string anchor = this._href.Replace("%domain%", WebUtility.HtmlEncode(domainMatch.Groups[1].Value));

        // substitite unnamed places
        if (idMatch.Groups.Count == 1)
        {
            // A pattern with no capture groups puts its whole match into %1%.
            anchor = anchor.Replace("%1%", WebUtility.HtmlEncode(idMatch.Groups[0].Value));
        }
        else
        {
            // otherwise substite all named places
            for (int i = 1; i < idMatch.Groups.Count; i++)
            {
                // Each capture group i fills %i%, so a pattern with two groups fills %1% and %2%.
                // Every value is HTML-encoded first.
                anchor = anchor.Replace("%" + i.ToString() + "%", WebUtility.HtmlEncode(idMatch.Groups[i].Value));
            }
        }

        link = $"<a href=\"{anchor}\">{this._name}</a>";
        return true;
    }

    public static List<CitationRepository> GetCitationRepositories(PropertiesContext propertiesContext)
    {
        var retval = new List<CitationRepository>();

        PropertyFile pf = propertiesContext.File;
        XmlElement? parents = pf.GetValueElement(propertiesContext.ParentElement, "citation-repositories");
        if (parents == null)
        {
            return retval;
        }

        // Read once here, this default field is used by every entry whose own id-field is empty or
        // the literal default.
        string defaultIDField = pf.GetValueString(
            propertiesContext.ParentElement,
            "sources.repository-id-field");

        var children = parents.GetNodeList("p[@k='citation-repository']");
        foreach (XmlElement child in children)
        {
            if (!pf.GetValueBoolean(child, "item.enabled", required: false))
            {
                continue;
            }

            string idField = pf.GetValueString(
                child,
                "citation-repository.id-field");

            if (idField.IsNullOrEmpty() || idField.Equals("default"))
            {
                idField = defaultIDField;
            }

            // An entry with no usable ID field is skipped, because the constructor would throw on
            // it.
            if (idField.IsNullOrEmpty())
            {
                continue;
            }

            string name = pf.GetValueString(child, "item.title");
            string pattern = pf.GetValueString(child, "citation-repository.pattern");
            string href = pf.GetValueString(child, "citation-repository.href");
            string domains = pf.GetValueString(child, "citation-repository.domains");

            retval.Add(new CitationRepository(name, pattern, href, domains, idField));
        }

        return retval;
    }
}
