/*
 * Declares one step of a parsed template, with flags describing its role, Emit writing into the
 * formatter context, and ChangeDepth taking a nesting depth and returning an int.
 */
namespace CalnoVia.VariableFormatter
{
    public interface IEmitter
    {
        bool IncludePrefix { get; set; }
        bool IsEnd { get; }
        bool IsEndOfBlock { get; }
        bool IsEndOfExpression { get; }
        bool IsAlternate { get; }
        bool IsVariable { get; }
        bool IsConditional { get; }
        bool Emit(FormatterContext context);
        int ChangeDepth(int depth);
    }
}
