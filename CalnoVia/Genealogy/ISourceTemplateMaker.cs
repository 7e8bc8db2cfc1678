/*
 * Contract to get a FormatSourceWithTemplate from footnote, short and biblio templates, element
 * aliases and a name, and to store one by key.
 */
using CalnoVia.Utility;
using System.Collections.Generic;

namespace CalnoVia.Genealogy;





public interface ISourceTemplateMaker
{
	void AddFormatter(Dictionary<string, IPartsFormat> formatters, string key, FormatSourceWithTemplate sourceTemplate);

	FormatSourceWithTemplate GetFormatter(NameAlias elementAliases, string footnoteTemplate, string shortTemplate, string biblioTemplate, string name);
}
