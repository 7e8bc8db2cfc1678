/*
 * Represents one opening or closing inline tag and writes it into a StringBuilder as HTML. The
 * style names ff, fs, c and bc become span elements. On an opening tag with a non-empty parameter,
 * the value becomes a CSS property/value pair registered in an RtClasses collection. The class
 * name that collection returns is written as the span's class attribute. Closing tags never carry
 * attributes, and other names are written unchanged as the element name.
 */
using System;
using System.Diagnostics;
using System.Text;

using CalnoVia.Text;

namespace CalnoVia.Genealogy.FamilyHistorian.FTF
{
    [DebuggerDisplay("{GetDebuggerDisplay()}")]
    internal readonly struct HtmlTag
    {
        public HtmlTag(HtmlTagType tagType, string name, string parameters)
        {
            TagType = tagType; Name = name; Parameters = parameters;
        }
        public string Name { get; }
        public string Parameters { get; }
        public HtmlTagType TagType { get; }

        internal void PutTag(RtClasses rtClasses, StringBuilder sb)
        {
            sb.Append('<');
            if (TagType == HtmlTagType.End) sb.Append('/');
            sb.Append(GetHtmlTag(Name));
            // Only opening tags with a parameter get a class; closing tags are plain, e.g.
            // "</span>".
            if (TagType == HtmlTagType.Open && !Parameters.IsNullOrEmpty())
            {
                string className = GetClassName(rtClasses);
                sb.Append(" class=\"").Append(className).Append('"');
            }
            sb.Append('>');
        }

        private string GetClassName(RtClasses rtClasses)
        {
            string cssParameter = string.Empty;
            string cssValue = string.Empty;

            switch (Name)
            {
                // The first matching case sets both the CSS property and its value; an unknown
                // name leaves the property empty and yields no class name.
                case "ff": cssParameter = "font-family"; cssValue = Parameters; break;
                case "fs": cssParameter = "font-size"; cssValue = GetFontSize(Parameters); break;
                // Colour parameters are hex digits without the hash, e.g. "FF0000" becomes
                // "#FF0000".
                case "c": cssParameter = "color"; cssValue = $"#{Parameters}"; break;
                case "bc": cssParameter = "background-color"; cssValue = $"#{Parameters}"; break;
            }
            if (cssParameter.Length == 0) return string.Empty;
            bool exists = rtClasses.Contains(cssParameter + cssValue);
            // The key is property plus value, e.g. "color#FF0000", so identical property/value
            // pairs use the same key.
            var rtClass = rtClasses.Add(cssParameter + cssValue, cssParameter, GetCssParameter(cssParameter, cssValue));
            return rtClass.Name;
        }
        private static string GetCssParameter(string parameter, string value)
        {
            if (parameter.Equals("font-family"))
            {
                // Occurrences of ",0" are removed first. Then only the first quoted generic family
                // found, in the order listed, is replaced by a web font list.
                value = value.Replace(",0", "");
                if (value.IndexOf("\"roman") != -1) return value.Replace("\"roman\"", "\"Georgia\",serif");
                if (value.IndexOf("\"swiss") != -1) return value.Replace("\"swiss\"", "\"Arial\",\"Helvetica\",serif");
                if (value.IndexOf("\"modern") != -1) return value.Replace("\"modern\"", "\"Courier New\",monospace");
                if (value.IndexOf("\"script") != -1) return value.Replace("\"script\"", "\"Brush Script MT\",cursive");
                if (value.IndexOf("\"tech") != -1) return value.Replace("\"tech\"", "\"Symbol\"");
            }
            return value;
        }

        internal string GetDebuggerDisplay()
        {
            // The pooled builder is returned in finally, so it goes back to the pool even though
            // the try block returns.
            var sb = StringBuilderPool.Get();
            try
            {
                if (TagType == HtmlTagType.End) sb.Append('/');
                sb.Append(Name);
                if (!Parameters.IsNullOrEmpty()) { sb.Append(", "); sb.Append(Parameters); }
                return sb.ToString();
            }
            finally { StringBuilderPool.Return(sb); }
        }

        private const int kBaseFontSize = 10;
        private const string kBaseFontUnit = "pt";
        /// <summary>
        /// Font sizes are offsets from 10pt: "2" gives "12pt", "-2" gives "8pt", and an unparsable
        /// value gives "10pt".
        /// </summary>
        private static string GetFontSize(string value)
        {
            if (!int.TryParse(value, out var relativeSize)) relativeSize = 0;
            return $"{kBaseFontSize + relativeSize}{kBaseFontUnit}";
        }

        private static string GetHtmlTag(string name)
        {
            switch (name)
            {
                case "bc": case "c": case "ff": case "fs": return "span";
                default: return name;
            }
        }
    }
}
