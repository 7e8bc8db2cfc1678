/*
 * Adapts a web-link record to exhibit form by retagging NAME as TITL and URL as FILE before base
 * exhibit loading reads them.
 */
namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementRmWebTag {Tag,nq} {val,nq}")]
public class GedElementRmWebTag
    : GedElementExhibit
{
    public override void Loaded()
    {
        const string kName = "NAME";
        const string kTitle = "TITL";
        ChangeChild(kName, kTitle);
        const string kUrl = "URL";
        const string kFile = "FILE";
        ChangeChild(kUrl, kFile);
        base.Loaded();
    }

    /// <summary>
    /// Only the child returned by GetSingleChild is retagged. When that call yields null, nothing
    /// changes.
    /// </summary>
    private void ChangeChild(string tagChangeFrom, string tagChangeTo)
    {
        GedElement element = GetSingleChild(tagChangeFrom);
        if (element != null)
        {
            element.Tag = tagChangeTo;
        }
    }
}
