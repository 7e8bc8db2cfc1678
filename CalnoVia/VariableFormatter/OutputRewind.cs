/*
 * Records a StringBuilder's length and last character at construction. Rewind truncates back to
 * that length and writes the recorded character back into the last position. GetNewText returns
 * whatever was appended since the snapshot, or the empty string.
 */
using System.Text;

namespace CalnoVia.VariableFormatter;

#pragma warning disable format
public sealed class OutputRewind( StringBuilder sb )
{
    private readonly int _length    = sb.Length;
    private readonly char _character = sb.Length > 0 ? sb[sb.Length - 1] : '\0';

    public void Rewind()
    {
        sb.Length = _length;
        // The last character is written back in case later output overwrote it in place; an empty
        // builder has nothing to restore.
        if ( _length > 0 ) sb[_length - 1] = _character;
    }

    public string GetNewText()
    {
        return sb.Length > _length ? sb.ToString( _length, sb.Length - _length ) : string.Empty;
    }
}
