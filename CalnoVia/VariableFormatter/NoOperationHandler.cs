/*
 * Writes nothing, but Emit always returns true, so the variable counts as handled.
 */
namespace CalnoVia.VariableFormatter;

public class NoOperationHandler : IVariableHandler
{
    public NoOperationHandler( FormatterContext context, string parameters )
    {
        Handler = this;
    }

    public IVariableHandler Handler { get; }
    public bool IncludePrefix { get; set; } = false;

    public bool Emit( FormatterContext context, string parameters )
    {
        return true;
    }
}
