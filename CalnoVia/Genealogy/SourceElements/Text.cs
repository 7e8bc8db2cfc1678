/*
 * A source element that rejects every parameter; AddParameter always returns false.
 */
namespace CalnoVia.Genealogy.SourceElements
{
    using CalnoVia.Text;

    class Text : ITransformedSourceElement
    {
        public bool AddParameter(StringTransforms transforms, string parameter) => false;
    }
}
