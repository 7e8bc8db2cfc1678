/*
 * Contract holding a template string and an exclusion switch, building emitter lists from a
 * parser, and resetting.
 */
using CalnoVia.Genealogy.Criteria;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;
using System.Collections.Generic;

namespace CalnoVia.Genealogy;





public interface IRoleTemplate
{
	bool Excluded { get; set; }
	string Template { get; set; }

	List<IEmitter> GetItems(IParser parser);

	void Reset();
}
