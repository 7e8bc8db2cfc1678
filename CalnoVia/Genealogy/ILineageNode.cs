/*
 * Base of ancestor and descendant nodes: a generation, a settable index within it, and an optional
 * person.
 */
namespace CalnoVia.Genealogy;

public interface ILineageNode
{
    int Generation { get; }

    int GenerationIndex { get; set; }

    Person? Person { get; }
}
