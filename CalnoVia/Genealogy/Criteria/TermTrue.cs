/*
 * Criteria term that always matches: both Evaluate overloads return true for any person or tag,
 * and Explain writes a single True line at the given depth.
 */
using System.Text;
using System.Diagnostics;

namespace CalnoVia.Genealogy.Criteria;

[DebuggerDisplay("True")]
public sealed class TermTrue : CriteriaTerm
{
    public override bool Evaluate(Person person)
    {
        return true;
    }

    public override bool Evaluate(Person person, Tag tag)
    {
        return true;
    }

    public override void Explain(StringBuilder sb, int depth)
    {
        AppendPrefix(sb, depth).AppendLine("True");
    }
}
