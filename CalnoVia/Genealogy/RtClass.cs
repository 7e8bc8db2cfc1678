/*
 * Holds one CSS class rule: a class name, a property and a value.
 */
using System.Text;

namespace CalnoVia.Genealogy;

public sealed class RtClass(string parameter, string name, string value)
{
    public string Name { get; } = name;

    public string Parameter { get; } = parameter;

    public string Value { get; } = value;

    /// <summary>
    /// For example Name "rt-tc-ff0000", Parameter "color" and Value "#ff0000" write ".rt-tc-ff0000
    /// {color:#ff0000}" followed by a line break.
    /// </summary>
    public void PutStyle(StringBuilder sb)
    {
        sb.Append('.').Append(Name).Append(" {");
        sb.Append(Parameter).Append(':').Append(Value);
        sb.AppendLine("}");
    }
}
