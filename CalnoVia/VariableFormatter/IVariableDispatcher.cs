/*
 * Declares the central variable handler, which registers handler types by code, hands out item and
 * switch handlers for a context, stores named part collections by group, and carries an
 * application context object.
 */
using CalnoVia.Utility;
using System;

namespace CalnoVia.VariableFormatter
{
    public interface IVariableDispatcher : IVariableHandler
    {
        IVariableHandler GetItemHandler(FormatterContext context, string parameters);
        ITextHandler TextHandler { get; }
        INamedParts GetParts(string group);
        ISwitchHandler GetSwitchHandler(FormatterContext context, EmitSwitchStart emitter);
        void RegisterHandler(string code, Type handlerType);
        void SetAppContext(object obj);
        void SetParts(string group, INamedParts parts);
        object AppContext { get; }
    }
}
