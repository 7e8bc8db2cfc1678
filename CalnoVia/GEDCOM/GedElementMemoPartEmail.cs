/*
 * Memo part whose value is passed through EmailReplace.ReplaceEmails before being stored on the
 * memo-part ancestor.
 */
using System.Diagnostics;

using CalnoVia.Html;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementMemoPartEmail {Tag,nq} {val,nq}")]
public class GedElementMemoPartEmail : GedElementMemoPart
{
    #region Methods (1) 

    // Protected Methods (1) 

    protected override string AdjustValue(string value) => EmailReplace.ReplaceEmails(value);

    #endregion Methods 
}
