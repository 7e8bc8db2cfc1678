/*
 * Takes the part name and value from child elements named by the rule's "name-element" and
 * "value-element" attributes, falling back to the tag and to an empty string, and then the base
 * part load stores them.
 */
using System.Diagnostics;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementNameValue {Tag,nq} {val,nq}")]
public class GedElementNameValue : GedElementPart
{
    #region Methods (1) 

    // Public Methods (1) 

    public override void Loaded()
    {
        _name = GetSingleChildValue(Rule.Attributes["name-element"], true, tag);
        val = GetSingleChildValue(Rule.Attributes["value-element"], true, string.Empty);
        base.Loaded();
    }

    #endregion Methods 
}
