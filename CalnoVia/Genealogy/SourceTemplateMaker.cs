/*
 * Builds FormatSourceWithTemplate formatters that all share one parser and one variable
 * dispatcher. It also registers them by name in a dictionary the caller supplies. GetFormatter
 * builds a formatter from the aliases, the footnote, short and bibliography templates, and a
 * label. AddFormatter stores the formatter under its key.
 */
using System;
using System.Collections.Generic;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;

namespace CalnoVia.Genealogy
{
	public sealed class SourceTemplateMaker : ISourceTemplateMaker
	{
		private readonly IParser _parser;
		private readonly IVariableDispatcher _variableDispatcher;
		
		public SourceTemplateMaker(IParser parser, IVariableDispatcher variableDispatcher)
		{
			_parser = parser;
			_variableDispatcher = variableDispatcher;
		}

		public void AddFormatter(Dictionary<string, IPartsFormat> formatters, string key,
		                         FormatSourceWithTemplate sourceTemplate)
		{
			// Dictionary.Add throws ArgumentException when the key already exists; it is rethrown
			// with the template name in the message, so a repeated name in the source data can be
			// found.
			try
			{
				formatters.Add(key, sourceTemplate);
			}
			catch(ArgumentException)
			{
				throw new ArgumentException("Duplicate source template name '" + key + "'");
			}
		}

		public FormatSourceWithTemplate GetFormatter(NameAlias elementAliases, string footnoteTemplate,
		                                             string shortTemplate, string biblioTemplate, string name)
		{
			return new FormatSourceWithTemplate(_parser, _variableDispatcher, elementAliases, footnoteTemplate,
			                                    shortTemplate, biblioTemplate, name);
		}
	}
}
