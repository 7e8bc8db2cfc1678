/*
 * Formats a lifespan from optional birth and death events, either as a new string or into a given
 * StringBuilder.
 */
using System.Text;

namespace CalnoVia.Genealogy;

public interface ILifespanFormatter
{
    string Format(TagEvent? birth, TagEvent? death);

    StringBuilder Format(StringBuilder sb, TagEvent? birth, TagEvent? death);
}
