/*
 * Declares tracking of which named parts have been used; MarkPartUsed marks a part as used unless
 * told otherwise.
 */
namespace CalnoVia.VariableFormatter
{
    public interface IUsedParts
    {
        bool PartUsed(string partName);
        void MarkPartUsed(string partName, bool used = true);
   }
}
