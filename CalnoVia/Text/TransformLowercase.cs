/*
 * Lowercases with string.ToLower, which follows the current culture's casing rules.
 */
namespace CalnoVia.Text;

public sealed class TransformLowercase : ICustomStringTransform
{
    public string Transform(string s)
    {
        return s.ToLower();
    }
}
