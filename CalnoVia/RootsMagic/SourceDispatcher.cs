/*
 * Resolves formatter variable codes and switch operators for source templates. Codes are looked up
 * in a table of handler types filled by RegisterHandlers or RegisterHandler, and a match is built
 * fresh for each request from the context and its parameters. Unmatched codes go to a part-element
 * handler once SetParts has been called; otherwise this object handles them, and its Emit writes
 * the raw parameters back in square brackets. Named part groups are kept in a second table that
 * falls back to a "default" group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CalnoVia.Genealogy;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;

namespace CalnoVia.RootsMagic
{
    public sealed class SourceDispatcher : IVariableDispatcher, IVariableHandler
    {
        public IDateFormatterContext DateFormatterContext { get; }

        public IVariableHandler Handler
        {
            get
            {
                return this;
            }
        }

        public bool IncludePrefix { get; set; }

        public bool UsePartHandler { get; set; }

        public ITextHandler TextHandler { get; set; }

        public SourceDispatcher(IDateFormatterContext dateFormatterContext)
        {
            // Both tables ignore case, so "Seth" and "SETH" resolve to the same entry.
            _handlers = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            _partsGroups = new Dictionary<string, INamedParts>(StringComparer.OrdinalIgnoreCase);

            this.DateFormatterContext = dateFormatterContext;
        }

        public IVariableHandler GetItemHandler(FormatterContext context, string parameters)
        {
            CodeAndParameters codeAndParams = new CodeAndParameters(parameters);

            Type handlerType;
            // The lookup key is the Code split off by CodeAndParameters. Its remaining Parameters,
            // not the full string, are passed to the handler's constructor.
            if (_handlers.TryGetValue(codeAndParams.Code, out handlerType))
            {
                // Provide access to the current code command in the context
                context.CurrentCode = codeAndParams.Code;

                // New up the type
                IVariableHandler instance = Activator.CreateInstance(handlerType, context, codeAndParams.Parameters) as IVariableHandler;

                // Activator needs a constructor that accepts the context and the parameters
                // string. A type that does not implement IVariableHandler yields null from the
                // cast, and that is reported as an ArgumentException.
                if (instance == null) throw new ArgumentException("No handler for 'parameters'");
                return instance.Handler;
            }

            // Handle Part behavior
            if (UsePartHandler)
            {
                // The element handler receives the whole parameter string, and CurrentCode is left
                // unchanged on this path.
                SourceElementHandler elementHandler = new SourceElementHandler(context, parameters);
                return elementHandler.Handler;
            }

            // Returning this causes all of the parameters to be handled by us
            return this;
        }

        public void SetAppContext(object obj)
        {
            AppContext = obj;
        }

        public object AppContext { get; private set; }

        public int HandlerCount
        {
            get
            {
                return _handlers.Count;
            }
        }


        public void RegisterHandlers()
        {
            StandardHandlers.Register(this);

            // Custom codes
            RegisterHandler("PRIVATE", typeof(TrueFalseHandler));
            RegisterHandler("SETH", typeof(SourceExtraTextHandler));
        }

        public void RegisterHandler(string code, Type handlerType)
        {
            // Removing first lets a later registration replace an earlier one, so the custom codes
            // added after StandardHandlers.Register win over any entry with the same code.
            _handlers.Remove(code);
            _handlers.Add(code, handlerType);
        }

        public bool Emit(FormatterContext context, string parameters)
        {
            StringBuilder sb = context.StringBuilder;

            // This is the output for codes with no handler: for the parameters NAME the builder
            // receives "[NAME]", and true is returned.
            sb.Append('[');
            sb.Append(parameters);
            sb.Append(']');

            return true;
        }

        public INamedParts GetParts(string group)
        {
            INamedParts parts;
            if (_partsGroups.TryGetValue(group, out parts))
            {
                return parts;
            }

            // Default case?
            if (_partsGroups.TryGetValue("default", out parts))
            {
                return parts;
            }

            // Returns null when neither the named group nor a "default" group is stored.
            return null;
        }

        public void SetParts(string group, INamedParts parts)
        {
            // Passing null parts removes the group, yet UsePartHandler still becomes true, so from
            // then on unmatched codes go to SourceElementHandler.
            _partsGroups.Remove(group);
            if (parts != null)
            {
                _partsGroups.Add(group, parts);
            }

            UsePartHandler = true;
        }

        public ISwitchHandler GetSwitchHandler(FormatterContext context, EmitSwitchStart emitter)
        {
            ISwitchHandler handlerType;
            // Both switch handlers read only emitter.Alternatives and ignore the dispatcher and
            // context passed here.
            switch (emitter.SwitchOperator)
            {
                case "RM!": // Private switch
                    handlerType = new RootsMagicSwitchPrivate(this, context, emitter);
                    break;
                case "RM?": // Value switch
                    handlerType = new RootsMagicSwitchValue(this, context, emitter);
                    break;
                case "RTV": // Text Value switch
                    handlerType = new RootsMagicSwitchValue(this, context, emitter);
                    break;
                // Only RM!, RM? and RTV are accepted; any other operator throws
                // NotImplementedException.
                default:
                    throw new NotImplementedException("Switch operator '" + emitter.SwitchOperator + "'");
            }

            return handlerType;
        }

        private readonly Dictionary<string, Type> _handlers;
        private readonly Dictionary<string, INamedParts> _partsGroups;
    }
}
