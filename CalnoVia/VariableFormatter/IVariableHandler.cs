/*
 * Declares a handler that emits a variable from the formatter context and its parameter text.
 */
namespace CalnoVia.VariableFormatter
{
    public interface IVariableHandler
    {
        IVariableHandler Handler { get; }
        bool IncludePrefix { get; set; }
        bool Emit(FormatterContext context, string parameters);
   }
}
