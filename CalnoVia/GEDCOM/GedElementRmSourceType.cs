/*
 * Turns a source-template record into a registered source formatter and is never attached to its
 * parent element. Template children are always dropped after loading, whether or not a formatter
 * was built.
 */
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementRmSourceType {Tag,nq} {val,nq}")]
public sealed class GedElementRmSourceType
    : GedElement
{
    public override bool AddToParent()
    {
        return false;
    }

    public override void Loaded()
    {
        const string kTmplId = "TID";
        const string kTmplName = "NAME";
        // With no template maker nothing can be built, so only the children are removed.
        if (Root.SourceTemplateMaker == null)
        {
            this.RemoveChildren();
        }
        else
        {
            string id = GetSingleChildValue(kTmplId, false, "");
            string name = GetSingleChildValue(kTmplName, false, "");
            try
            {
                const string kFootnote = "FOOTNOTE";
                const string kShort = "SHORT";
                string footnote = GetSingleChildValue(kFootnote, false, "");
                string shortForm = GetSingleChildValue(kShort, false, "");
                // Both FOOTNOTE and SHORT must be non-empty. Otherwise the template is logged as
                // incomplete and skipped.
                if (!string.IsNullOrEmpty(footnote) && !string.IsNullOrEmpty(shortForm))
                {
                    NameAlias aliases = GetAliases();
                    Genealogy.FormatSourceWithTemplate formatter = Root.SourceTemplateMaker.GetFormatter(aliases, footnote, shortForm, string.Empty, name);
                    // The formatter is stored in the root's formatter set under the template's
                    // TID.
                    Root.SourceTemplateMaker.AddFormatter(Root.SourceFormatters, id, formatter);
                }
                else
                {
                    log.Error($"Line {LineNumber:N0}: Incomplete source template '{name}' (#{id}) ignored");
                }
            }
            catch (Exception ex)
            {
                log.Error($"Line {LineNumber:N0}: Unable to convert source template to source type: {ex.Message}");
            }
            finally
            {
                // Runs after success, after a logged error, and after an exception alike, so
                // template children never outlive loading.
                this.RemoveChildren();
            }
        }
    }

    /// <summary>
    /// Each FIELD child with a non-empty NAME maps that name to "name:type". For example, NAME
    /// "Page" and TYPE "Text" give "Page" mapped to "Page:Text". FIELD children without a NAME are
    /// skipped.
    /// </summary>
    private NameAlias GetAliases()
    {
        const string kField = "FIELD";
        const string kName = "NAME";
        const string kType = "TYPE";

        var aliases = new NameAlias();
        for (int index = 0; index < Children.Count; ++index)
        {
            GedElement child = Children[index];
            if (child.Tag == kField)
            {
                string aliasName = child.GetSingleChildValue(kName, false, "");
                if (!string.IsNullOrEmpty(aliasName))
                {
                    string aliasValue = child.GetSingleChildValue(kType, false, "");
                    aliases.AddName(aliasName, aliasName + ":" + aliasValue);
                }
            }
        }
        return aliases;
    }

    private static readonly ILogger log = LogManager.GetLogger("GEDCOM.File");
}
