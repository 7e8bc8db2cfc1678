/*
 * Carries the current source context and the note and text options for source formatting, with a
 * second constructor that takes both options as strings.
 */
namespace CalnoVia.Genealogy;

public class SourceFormatterContext(SourceContext context, SourceTextOptions noteOptions, SourceTextOptions textOptions) : ISourceFormatterContext
{
    public SourceFormatterContext(SourceContext context, string noteOptions, string textOptions) : this(context, FromString(noteOptions), FromString(textOptions))
    {
    }

    public SourceContext SourceContext => context;

    public SourceTextOptions SourceNoteOptions => noteOptions;

    public SourceTextOptions SourceTextOptions => textOptions;

    /// <summary>
    /// Only these exact lower-case strings are recognised; anything else, including null or a
    /// different case, gives Ignore.
    /// </summary>
    public static SourceTextOptions FromString(string text) =>
        text switch
        {
            "append-to-both" => SourceTextOptions.AppendToBoth,
            "append-to-citations" => SourceTextOptions.AppendToCitations,
            "append-to-sources" => SourceTextOptions.AppendToSources,
            _ => SourceTextOptions.Ignore
        };
}
