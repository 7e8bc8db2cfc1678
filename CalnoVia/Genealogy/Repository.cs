/*
 * Holds a repository's id, its named parts and a place, and writes the parts as indented lines
 * into a text dump.
 */
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public sealed class Repository : IHasNamedParts
{
    public Repository(int id)
    {
        ID = id;
        Parts = new NamedParts();
    }

    public int ID { get; private set; }

    public INamedParts Parts { get; }

    public Place Place { get; set; }

    public void Show(StringBuilder sb)
    {
        // No line break follows this label, so the first part is written on the same line.
        sb.Append("    Repository: ");

        foreach (var pair in Parts)
        {
            sb.Append($"  {pair.Key.LCFL()} = {pair.Value}").AppendLine();
        }
    }
}
