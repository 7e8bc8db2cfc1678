/*
 * Result of splitting a string once: the text before and after, and the index, each settable only
 * inside the struct.
 */
namespace CalnoVia.Text;

public struct SplitOnceResult(int index, string before, string after)
{
    public string Before { readonly get; private set; } = before;
    public string After { readonly get; private set; } = after;
    public int Index { readonly get; private set; } = index;
}
