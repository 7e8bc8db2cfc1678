/*
 * Stores its parameters under "gs-geo-place" in the dispatcher's "default" parts during
 * construction and writes nothing when emitted.
 */
using System.Diagnostics;
using CalnoVia.VariableFormatter;
using VF = CalnoVia.VariableFormatter;

namespace CalnoVia.TMG
{
    internal sealed class CodeGeoPlaceHandler : VF.IVariableHandler
    {
        public CodeGeoPlaceHandler(FormatterContext context, string parameters)
        {
            this.Handler = this;

            // If there are no "default" parts, the value is not stored.
            if (context.VariableDispatcher.GetParts("default") is { } parts)
            {
                parts["gs-geo-place"] = parameters;
            }
        }

        public bool IncludePrefix { [DebuggerStepThrough] get; set; }

        public VF.IVariableHandler Handler { get; }

        /// <summary>
        /// Emits no text.
        /// </summary>
        public bool Emit(FormatterContext context, string parameters)
        {
            return true;
        }
    }
}
