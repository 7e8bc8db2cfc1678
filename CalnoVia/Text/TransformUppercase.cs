/*
 * Uppercases with string.ToUpper, which follows the current culture's casing rules.
 */
namespace CalnoVia.Text;

public sealed class TransformUppercase : ICustomStringTransform
{
    public string Transform(string s)
    {
        return s.ToUpper();
    }
}
