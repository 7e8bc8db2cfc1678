/*
 * Applies LowerCaseFollowingLetter's ChangeCase, building a fresh instance on each call with the
 * current IgnoreMixedCase value copied in.
 */
namespace CalnoVia.Text;

public sealed class TransformLcfl : ICustomStringTransform
{
    public TransformLcfl()
    {
        IgnoreMixedCase = false;
    }

    public bool IgnoreMixedCase { get; set; }

    public string Transform(string s)
    {
        return new LowerCaseFollowingLetter("", false)
        {
            IgnoreMixedCase = IgnoreMixedCase
        }.ChangeCase(s);
    }
}
