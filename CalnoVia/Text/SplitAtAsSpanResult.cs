/*
 * Holds the two spans and the index of a split; as a ref struct it can carry ReadOnlySpan fields,
 * but it cannot be boxed or stored in a field of a class.
 */
namespace CalnoVia.Text;

public readonly ref struct SplitAtAsSpanResult(ReadOnlySpan<char> s1, ReadOnlySpan<char> s2, int index)
{
    private readonly ReadOnlySpan<char> _left = s1;
    private readonly ReadOnlySpan<char> _right = s2;
    public readonly int Index = index;

    public ReadOnlySpan<char> Left => _left;

    public ReadOnlySpan<char> Right => _right;

    /// <summary>
    /// Lets callers write var (left, right, index) = result.
    /// </summary>
    public void Deconstruct(out ReadOnlySpan<char> left, out ReadOnlySpan<char> right, out int index)
    {
        left = Left;
        right = Right;
        index = Index;
    }
}
