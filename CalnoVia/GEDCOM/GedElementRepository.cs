/*
 * Repository record. Top-level repositories with an XRef get an ID parsed from it and are added to
 * the repository index. Parts from an ADDR child are copied over and joined into an Address part,
 * and then every child is removed. At deeper levels, pointer references are resolved through the
 * repository index, and the listing adds the parts.
 */
using System.Diagnostics;
using System.Text;

using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementRepository {Tag,nq} {val,nq}")]
public class GedElementRepository : GedElementRecord, IHasNamedParts
{
    #region Fields (1) 

    readonly private NamedParts _parts = new();

    #endregion Fields 

    #region Methods (4) 

    // Public Methods (3) 

    public override void Loaded()
    {
        base.Loaded();

        if ((Level == 0) && (XRef.Length > 0))
        {
            if (!Root.AssignmentsNeeded[RepositoryElement])
            {
                ID = ParseIdFromXRef(XRef, "Rr");
                // IDs from 0 to 50000 are accepted. Anything outside that range sets the root
                // flag, so later repositories skip parsing.
                if ((ID < 0) || (ID > 50000))
                {
                    Root.AssignmentsNeeded[RepositoryElement] = true;
                }
            }
            Root.RepositoryIndex.AddRecord(this);
        }
        GetAddress();
        // Children are removed only after GetAddress, so the ADDR child has already been read.
        RemoveChildren();
    }

    private void GetAddress()
    {
        GedElementAddress ? geda = GetSingleChild("ADDR") as GedElementAddress;
        if (geda is not null)
        {
            _parts.CopyFrom(geda.Parts);
            Emit addr = new();
            // The joined Address holds Address1, Address2, City, State, Postal and Country in that
            // order, with ", " passed as the separator for each field after the first.
            addr.Append(geda.Parts["Address1"]);
            addr.Append(", ", geda.Parts["Address2"]);
            addr.Append(", ", geda.Parts["City"]);
            addr.Append(", ", geda.Parts["State"]);
            addr.Append(", ", geda.Parts["Postal"]);
            addr.Append(", ", geda.Parts["Country"]);
            _parts["Address"] = addr.ToString();
        }
    }

    public override void ResolveRecordPointer()
    {
        if ((Level > 0) && this.ValueIsPointer())
        {
            XRefRecord = Root.RepositoryIndex.GetRecord(this);
        }
    }

    /// <summary>
    /// Write a list with one entry for each line in the element
    /// </summary>
    /// <param name="sb"></param>
    protected override void WriteListingEntry(StringBuilder sb, int depth)
    {
        base.WriteListingEntry(sb, depth);
        _ = sb.Append(' ', depth * 2).Append($"  Parts.Count={_parts.Count} ");
        _ = _parts.Show(sb);
        _ = sb.AppendLine();
    }

    #endregion Methods 

    #region Properties (1) 

    public INamedParts Parts => _parts;

    #endregion Properties 
}
