/*
 * After the base load, stores the rule's "name" attribute as PartName, which is empty until Loaded
 * runs.
 */
using System.Diagnostics;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementPlaceAddOn {Tag,nq} {val,nq}")]
public sealed class GedElementPlaceAddOn : GedElement
{
    #region Methods (1) 

    // Public Methods (1) 

    public override void Loaded()
    {
        base.Loaded();
        PartName = Rule.Attributes["name"];
    }

    #endregion Methods 

    #region Properties (1) 

    public string PartName { get; private set; } = string.Empty;

    #endregion Properties 
}
