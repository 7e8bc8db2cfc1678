using System.Text.RegularExpressions;

// net48 has no regex source generator: this file gives the [GeneratedRegex] partial methods of
// ScalableImageMap their bodies, each a Regex built once from the same pattern.

namespace System.Text.RegularExpressions
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    internal sealed class GeneratedRegexAttribute : Attribute
    {
        public GeneratedRegexAttribute(string pattern)
        {
            Pattern = pattern;
        }

        public string Pattern { get; }
    }
}

namespace CalnoVia.Html
{
    public partial class ScalableImageMap
    {
        private static readonly Regex _hidReInstance = new("(</map>)?\\[:?HID:?\\](<map)?");
        private static readonly Regex _hrefReInstance = new(" href=\"([^\"]+)\"");

        private static partial Regex _generatedHidRe() => _hidReInstance;

        private static partial Regex _generatedHrefRe() => _hrefReInstance;
    }
}
