/*
 * Templates are parsed by Parser.ParseFormat and rendered by Formatter.Format against a dispatcher
 * whose "default" parts group holds the test values. The Format helper uses a PartsOnlyDispatcher
 * for plain variables, or a RegisteringDispatcher that StandardHandlers.Register fills with
 * handler types keyed by code. In that dispatcher, codes with a registered handler get a new
 * handler instance, and any other variable falls through to the parts lookup.
 */
using CalnoVia.VariableFormatter;
using Xunit;

namespace CalnoVia.Tests.Lib001;

public class TemplateFormattingTests
{
    /// <summary>Parts dispatcher that also takes registered handlers, as the 005 dispatchers do.</summary>
    private sealed class RegisteringDispatcher : IVariableDispatcher
    {
        /// <summary>
        /// Codes are matched ignoring case, so [stop] finds a handler registered as STOP.
        /// </summary>
        private readonly Dictionary<string, Type> _handlers = new(StringComparer.OrdinalIgnoreCase);
        private readonly PartsOnlyDispatcher _parts = new();

        public IVariableHandler Handler => this;
        public bool IncludePrefix { get; set; }
        public bool Emit(FormatterContext context, string parameters) => false;
        public ITextHandler TextHandler => null!;
        public object AppContext => null!;
        public void SetAppContext(object obj) { }
        public INamedParts GetParts(string group) => _parts.GetParts(group)!;
        public void SetParts(string group, INamedParts parts) => _parts.SetParts(group, parts);
        /// <summary>
        /// Switches are not supported here, so the standard-handler templates use no &lt;?...&gt;
        /// switch.
        /// </summary>
        public ISwitchHandler GetSwitchHandler(FormatterContext context, EmitSwitchStart emitter) => throw new NotSupportedException();
        public void RegisterHandler(string code, Type handlerType) => _handlers[code] = handlerType;

        public IVariableHandler GetItemHandler(FormatterContext context, string parameters)
        {
            // For "IF:Given;John;yes;no" the code is IF; the rest is passed to the handler as its
            // parameters.
            var cp = new CodeAndParameters(parameters);
            if (!_handlers.TryGetValue(cp.Code, out var type))
                return _parts.GetItemHandler(context, parameters)!;
            // CurrentCode is set before the handler is built, and each registered type needs a
            // constructor taking the context and the parameters for Activator.CreateInstance.
            context.CurrentCode = cp.Code;
            return ((IVariableHandler)Activator.CreateInstance(type, context, cp.Parameters)).Handler;
        }
    }

    private static string Format(string template, bool standardHandlers, params (string Name, string Value)[] values)
    {
        var parts = new NamedParts();
        foreach (var (name, value) in values)
            parts[name] = value;
        var items = new Parser().ParseFormat(template);
        IVariableDispatcher dispatcher = standardHandlers ? new RegisteringDispatcher() : new PartsOnlyDispatcher();
        if (standardHandlers)
            StandardHandlers.Register(dispatcher);
        dispatcher.SetParts("default", parts);
        // The output is appended to the given StringBuilder, which starts empty here.
        return new Formatter().Format(dispatcher, items, new StringBuilder()).ToString();
    }

    [Fact]
    public void VariablesAlternativesPrefixesAndEscapes()
    {
        Assert.Equal("Smith, John", Format("[Surname]<, [Given]>", false, ("Surname", "Smith"), ("Given", "John")));
        // With Given empty, the whole optional section ", [Given]" is dropped.
        Assert.Equal("Smith", Format("[Surname]<, [Given]>", false, ("Surname", "Smith")));
        Assert.Equal("none", Format("<[Given]|none>", false));
        // The prefix and suffix are written only around a value that is present; with no Page the
        // result is empty.
        Assert.Equal("(p. 12)", Format("[Page:PREFIX:(p. :SUFFIX:)]", false, ("Page", "12")));
        Assert.Equal(string.Empty, Format("[Page:PREFIX:(p. :SUFFIX:)]", false));
        Assert.Equal(@"a[b]\c", Format(@"a\[b\]\\c", false));
    }

    [Fact]
    public void LineBreakAfterTextKeepsTheText()
    {
        // The line break is written as the NL part, here |, and the text before it is kept.
        Assert.Equal("abc|def", Format("abc\r\ndef", false, ("NL", "|")));
    }

    [Fact]
    public void StandardHandlersAndEndOfSentence()
    {
        // [STOP] replaces the trailing comma with a period, so "Smith," becomes "Smith.".
        Assert.Equal("Smith.", Format("[Surname],[STOP]", true, ("Surname", "Smith")));
        // No period is added after a value that already ends with "!".
        Assert.Equal("Done!", Format("[Surname][STOP]", true, ("Surname", "Done!")));
        Assert.Equal("yes", Format("<[IF:Given;John;yes;no]>", true, ("Given", "John")));
        Assert.Equal("x<b>y</b> <em>z</em>H<sub>2</sub>", Format("x[BOLD]y[/BOLD] [EM]z[/EM]H[SUB]2[/SUB]", true));
        Assert.Equal("a:b", Format("[LIT:a:b]", true));
        // Formatting after earlier text: the fence still stands at the start of this call's output.
        var dispatcher = new RegisteringDispatcher();
        StandardHandlers.Register(dispatcher);
        Assert.Equal("Earlier. first", new Formatter().Format(dispatcher, new Parser().ParseFormat("<[FENCE]first>"), new StringBuilder("Earlier. ")).ToString());
    }
}
