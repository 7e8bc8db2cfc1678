/*
 * Contract for a converter that takes a GedElement and exposes an RtClasses value.
 */
using CalnoVia.Genealogy;

namespace CalnoVia.GEDCOM;

public interface INoteTextConverter
{
    RtClasses RtClasses { get; }

    void Convert(GedElement element);
}
