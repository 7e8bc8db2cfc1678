/*
 * Declares computing a jump target index from the current formatter context.
 */
namespace CalnoVia.VariableFormatter
{
    public interface IJumpHandler
    {
        int GetJumpIndex(FormatterContext context);
    }
}
