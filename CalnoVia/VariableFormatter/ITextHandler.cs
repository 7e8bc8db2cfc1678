/*
 * Declares formatting of template text through a variable dispatcher, either into a new string or
 * into a StringBuilder, with a settable nesting Depth and initialization from an application
 * object.
 */
using System.Text;

namespace CalnoVia.VariableFormatter
{
    public interface ITextHandler
    {
        int Depth { get; set; }
        void Initialize(object applicationObject);
        void Format(StringBuilder sb, IVariableDispatcher dispatcher, string text);
        string Format(IVariableDispatcher dispatcher, string text);
        void Format(IVariableDispatcher dispatcher, StringBuilder sink, StringBuilder text);
    }
}
