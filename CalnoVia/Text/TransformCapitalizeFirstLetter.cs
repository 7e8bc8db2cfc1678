/*
 * Adapts the CapitalizeFirstLetter string extension to ICustomStringTransform.
 */
namespace CalnoVia.Text;

public sealed class TransformCapitalizeFirstLetter : ICustomStringTransform
{
    public string Transform(string s)
    {
        return s.CapitalizeFirstLetter();
    }
}
