namespace CalnoVia.VariableFormatter;

/// <summary>
/// A handler's text "CODE:rest" split at the first ':' into Code and Parameters; without a ':'
/// the whole text is the code and Parameters is empty.
/// </summary>
public sealed class CodeAndParameters
{
    public CodeAndParameters(string text)
    {
        Reset(text);
    }

    public string Code { get; private set; }

    public string Parameters { get; private set; }

    [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(Code), nameof(Parameters))]
    public void Reset(string text)
    {
        (Code, Parameters) = text.SplitAt(':');
    }
}
