/*
 * Writes its parameter text unchanged each time Emit runs, and returns true only when that text is
 * non-empty. IncludePrefix always reads false and ignores writes.
 */
namespace CalnoVia.VariableFormatter;

public sealed class LiteralHandler : IVariableHandler
{
    private readonly string literal;

    public LiteralHandler( FormatterContext context, string parameters )
    {
        Handler = this;
        literal = parameters;
    }

    public IVariableHandler Handler { get; }
    public bool IncludePrefix { get => false; set { } }

    public bool Emit( FormatterContext context, string parameters )
    {
        context.StringBuilder.Append( literal );
        return !string.IsNullOrEmpty( literal );
    }
}
