/*
 * Declares turning a template string into an ordered list of emitters, with a replaceable switch
 * parser.
 */
using System.Collections.Generic;

namespace CalnoVia.VariableFormatter
{
    public interface IParser
    {
        List<IEmitter> ParseFormat(string template);
        ISwitchParser SwitchVariableParser {get; set;}
    }

}
