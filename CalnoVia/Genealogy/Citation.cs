/*
 * Holds one citation's own named parts together with its source, repository, exhibits and sequence
 * number, and renders them as text. The constructors take the repository from the source and then
 * look for a web link, stored as HrefPart. Format and ToString use the caller's formatter if one
 * is given, otherwise the source's formatter, otherwise a shared standard one. FormatCustom ranks
 * the source's custom formatter above the caller's, and Show writes a multi-line listing of every
 * part.
 */
using System;
using System.Text;
using System.Collections.Generic;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy
{
    public sealed class Citation: IHasNamedParts, IHasExhibits
    {
        /// <summary>
        /// Shared by every Citation as the last-resort formatter when neither the caller nor a
        /// source supplies one.
        /// </summary>
        internal static readonly IPartsFormat StandardFormatter = new FormatSourceStandard();
        
        private readonly NamedParts _parts;

        public Citation() : this(null) { }

        public Citation(Source source)
        {
            _parts = new NamedParts();
            Source = source;
            
            if (source != null)
            {
                Repository = source.Repository;
                // The link search runs only when a source exists, because the citation's own parts
                // are still empty here and only the source's parts can yield a link.
                FindHrefPart();
            }

            Exhibits = new Exhibits();
            Sequence = -1; // not assigned
        }

        public Citation(Source source, INamedParts parts)
        {
            _parts = new NamedParts();
            _parts.CopyFrom(parts);
            Source = source;
            
            if (source != null)
            {
                Repository = source.Repository;
            }
            
            // The search runs here whether or not there is a source, after Parts and Source are
            // both set, because it reads both.
            FindHrefPart();
            
            Exhibits = new Exhibits();
            Sequence = -1; // not assigned
        }

        public INamedParts Parts => _parts;

        public Source Source { get; private set; }

        public Repository Repository { get; set; }

        public string HrefPart { get; private set; }

        public Exhibits Exhibits { get; set; }

        public short Sequence { get; set; }

        /// <summary>
        /// Once HrefPart holds a value, it is never replaced on later calls. The search order is
        /// the "AncestryURL" part, then any citation part holding an http or https link, then the
        /// source's parts.
        /// </summary>
        public void FindHrefPart()
        {
            if(!HrefPart.IsNullOrEmpty())
                return;

            if(!Parts["AncestryURL"].IsNullOrEmpty())
            {
                HrefPart = Parts["AncestryURL"];
                return;
            }

            if(FindHrefPart(Parts))
                return;

            if(Source != null)
            {
                FindHrefPart(Source.Parts);
            }
        }

        private bool FindHrefPart(INamedParts parts)
        {
            foreach(KeyValuePair<string, string> kvp in parts)
            {
                var n = kvp.Value.IndexOf("http", 0, StringComparison.OrdinalIgnoreCase);
                if(n != -1)
                {
                    var p = kvp.Value.AsSpan(n);
                    if(p.StartsWith("http://".AsSpan(), StringComparison.OrdinalIgnoreCase) ||
                       p.StartsWith("https://".AsSpan(), StringComparison.OrdinalIgnoreCase))
                    {
                        HrefPart = kvp.Value;
                        return true;
                    }
                }
            }

            return false;
        }

        public string Format(IPartsFormat? citationFormatter = null,
            PartsFormatType partsFormatType =
                PartsFormatType.CitationOnly | PartsFormatType.OmitNotes)
        {
            // The builder comes from a pool and goes back in the finally block, so the string is
            // taken with ToString before it is returned.
            var sb = StringBuilderPool.Get();
            try
            {
                return FormatInt(sb, citationFormatter, partsFormatType).ToString();
            }
            finally
            {
                StringBuilderPool.Return(sb);
            }
        }

        public StringBuilder Format(StringBuilder sb, IPartsFormat? citationFormatter = null,
            PartsFormatType partsFormatType =
                PartsFormatType.CitationOnly | PartsFormatType.OmitNotes)
        {
            return FormatInt(sb, citationFormatter, partsFormatType);
        }

        private StringBuilder FormatInt(StringBuilder sb, IPartsFormat? citationFormatter,
            PartsFormatType partsFormatType)
        {
            // Every formatter receives this same wrapper around the citation, whichever one is
            // chosen below.
            var citationParts = new CitationParts(this);
            
            if(citationFormatter != null)
            {
                return citationFormatter.Format(sb, citationParts, partsFormatType);
            }
            
            // With no explicit formatter, the source's own formatter takes priority over the
            // shared standard one.
            if (Source != null)
            {
                return Source.Formatter.Format(sb, citationParts, partsFormatType);
            }
            
            return StandardFormatter.Format(sb, citationParts, partsFormatType);
        }

        public StringBuilder FormatCustom(StringBuilder sb, IPartsFormat? sourceFormatter,
            PartsFormatType partsFormatType)
        {
            var citationParts = new CitationParts(this);
            
            // Unlike FormatInt, a source's custom formatter outranks the formatter passed in by
            // the caller.
            if (Source != null && Source.HasCustomFormatter)
            {
                if (Source.Formatter is FormatSourceWithTemplate template)
                {
                    // The "Repository" parts are set on every call, and set to null when this
                    // citation has none, so a template formatter shared between citations does not
                    // keep the repository from an earlier call.
                    if (Repository?.Parts != null)
                    {
                        template.Dispatcher.SetParts("Repository", Repository.Parts);
                    }
                    else
                    {
                        template.Dispatcher.SetParts("Repository", null);
                    }
                }
                
                return Source.Formatter.Format(sb, citationParts, partsFormatType);
            }
            
            if (sourceFormatter != null)
            {
                return sourceFormatter.Format(sb, citationParts, partsFormatType);
            }
            
            return StandardFormatter.Format(sb, citationParts, partsFormatType);
        }

        public override string ToString()
        {
            return Format();
        }
        
        public string GetContextString()
        {
            var sb = StringBuilderPool.Get();
            try
            {
                sb.Append("Citation");
                if (Source != null)
                {
                    sb.Append(" to ").Append(Source.GetContextString());
                }
                return sb.ToString();
            }
            finally
            {
                StringBuilderPool.Return(sb);
            }
        }

        public void Show(StringBuilder sb,
            IPartsFormat? citationFormatter = null)
        {
            // This is used only to change the case of part keys in the listing below.
            var lc = new LowerCaseFollowingLetter("", false) { IgnoreMixedCase = true };
            
            sb.Append(' ');
            // The formatted citation goes on the first line after a leading space. The exhibits,
            // link and parts follow, each indented by two spaces.
            Format(sb, citationFormatter).AppendLine();
            Exhibits.Show(sb, "Citation", "  ");
            if(!HrefPart.IsNullOrEmpty())
            {
                sb.AppendLine($"  HRefPart = {HrefPart}");
            }

            foreach(KeyValuePair<string, string> kvp in _parts)
            {
                sb.Append($"  {lc.ChangeCase(kvp.Key)} = {kvp.Value}").AppendLine();
            }

            if(Source != null)
            {
                sb.Append($"  Source = {Source.ID}").AppendLine();
                foreach(KeyValuePair<string, string> kvp in Source.Parts)
                {
                    sb.Append($"  {lc.ChangeCase(kvp.Key)} = {kvp.Value}").AppendLine();
                }
            }

            // Only one repository is printed: the citation's own if it has one, otherwise the
            // source's.
            if(Repository != null)
            {
                Repository.Show(sb);
            }
            else if(Source != null && Source.Repository != null)
            {
                Source.Repository.Show(sb);
            }
        }
    }
}
