/*
 * A criteria term that rejects every person and every person-tag pair, and explains itself as the
 * single line False.
 */
using System.Diagnostics;
using System.Text;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("TermFalse")]
    public sealed class TermFalse : CriteriaTerm
    {
        public override bool Evaluate(Person person) => false;
        public override bool Evaluate(Person person, Tag tag) => false;

        public override void Explain(StringBuilder sb, int depth)
        {
            AppendPrefix(sb, depth).AppendLine("False");
        }
    }
}
