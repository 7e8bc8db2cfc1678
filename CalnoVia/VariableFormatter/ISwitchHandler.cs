/*
 * Declares choosing an alternative number for a switch from the formatter context.
 */
namespace CalnoVia.VariableFormatter
{
    public interface ISwitchHandler
    {
        int ChooseAlternative(FormatterContext context);
    }
}
