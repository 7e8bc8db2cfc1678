/*
 * Checks a media-type value against a fixed set of 13 names, ignoring case. Any other value only
 * produces a warning and is kept as is.
 */
using System;
using System.Collections.Generic;

using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementExhibitMedia {Tag,nq} {val,nq}")]
public class GedElementExhibitMedia : GedElement
{
    private readonly static HashSet<string> _mediaTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        "AUDIO", "BOOK", "CARD", "ELECTRONIC", "FICHE", "FILM", "MAGAZINE", "MANUSCRIPT", "MAP",
        "NEWSPAPER", "PHOTO", "TOMBSTONE", "VIDEO"
    };
    private static readonly ILogger log = LogManager.GetLogger("GEDCOM.File");

    public override void Loaded()
    {
        base.Loaded();
        if (!_mediaTypes.Contains(val))
        {
            log.Warn($"Line {LineNumber:N0}: invalid media type '{val}'");
        }
    }
}
