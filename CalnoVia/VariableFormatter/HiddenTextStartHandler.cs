/*
 * Opens a hidden-text section by raising Depth, which records the current output length as that
 * level's start; HiddenTextEndHandler later truncates back to it. It writes nothing and always
 * succeeds.
 */
namespace CalnoVia.VariableFormatter
{
    public sealed class HiddenTextStartHandler : IVariableHandler
    {
        private bool _includePrefix = false;

        public HiddenTextStartHandler(FormatterContext context, string parameters)
        {
            this.Handler = this;
        }

        #region IVariableHandler implementation

        public IVariableHandler Handler { get; }

        public bool IncludePrefix
        {
            get { return this._includePrefix; }
            set { this._includePrefix = value; }
        }

        public bool Emit(FormatterContext context, string parameters)
        {
            context.Depth++;
            return true;
        }

        #endregion
    }
}
