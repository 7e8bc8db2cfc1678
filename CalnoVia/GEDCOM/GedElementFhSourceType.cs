/*
 * Turns a source template record into a source formatter registered on the document under the
 * record's xref; the record itself is never added to its parent. With no template maker on the
 * root, the children are just dropped. Otherwise both FOOT and SHRT templates must be non-empty,
 * and each FDEF child with a CODE adds an alias from that code to code:TYPE. Incomplete templates
 * and conversion failures are logged with the line number, and the children are removed in every
 * case.
 */
using System;
using System.Diagnostics;
using CalnoVia.Genealogy;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
	[DebuggerDisplay("GedElementFhSourceType {Tag,nq} {val,nq}")]
	public sealed class GedElementFhSourceType : GedElementRecord
	{
		static private readonly ILogger log = LogManager.GetLogger("GEDCOM.File");

		public override bool AddToParent()
		{
			return false;
		}

		public override void Loaded()
		{
			/*
			 *  If we don't have any templates, skip the overhead of parsing
			 *  this code.
			 */
			if (Root.SourceTemplateMaker == null)
			{
				RemoveChildren();
				return;
			}
			string alias = XRef;
			string name = GetSingleChildValue("NAME", false);
			try
			{
				string footNoteTemplate = GetSingleChildValue("FOOT", false);
				string shortNoteTemplate = GetSingleChildValue("SHRT", false);
				if (false == string.IsNullOrEmpty(footNoteTemplate) && false == string.IsNullOrEmpty(shortNoteTemplate))
				{
					NameAlias aliases = GetAliases();
					FormatSourceWithTemplate templatizer = Root.SourceTemplateMaker.GetFormatter(aliases, footNoteTemplate, shortNoteTemplate, string.Empty, name);
					Root.SourceTemplateMaker.AddFormatter(Root.SourceFormatters, alias, templatizer);
				}
				else
				{
					log.Error("Line {0:N0}: Incomplete source template '{1}' (#{2}) ignored", LineNumber, name, alias);
				}
			}
			catch (System.Exception e)
			{
				log.Error("Line {0:N0}: Unable to convert source template to source type: {1}", LineNumber, e.Message);
			}
			finally
			{
				RemoveChildren();
			}
		}

		private NameAlias GetAliases()
		{
			NameAlias aliases = new NameAlias();
			if (Children != null)
			{
				for (int inx = 0; inx < Children.Count; inx++)
				{
					GedElement element = Children[inx];
					if (element.Tag == "FDEF")
					{
						string name = element.GetSingleChildValue("CODE", false);
						if (false == string.IsNullOrEmpty(name))
						{
							string property = element.GetSingleChildValue("TYPE", false);
							// e.g. CODE Author with TYPE Text maps the alias Author to
							// Author:Text.
							aliases.AddName(name, name + ':' + property);
						}
					}
				}
			}
			return aliases;
		}
	}
}
