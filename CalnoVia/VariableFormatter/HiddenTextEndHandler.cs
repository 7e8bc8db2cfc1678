/*
 * Ends a hidden-text section by cutting the output back to the current depth's start position and
 * lowering Depth, which removes text written since that level began.
 */
namespace CalnoVia.VariableFormatter
{
    public sealed class HiddenTextEndHandler : IVariableHandler
    {
        private bool _includePrefix = false;

        public HiddenTextEndHandler(FormatterContext context, string parameters)
        {
            this.Handler = this;
        }

        #region Emitter implementation

        public IVariableHandler Handler { get; }

        public bool IncludePrefix
        {
            get { return this._includePrefix; }
            set { this._includePrefix = value; }
        }

        public bool Emit(FormatterContext context, string parameters)
        {
            // Depth 1 or below is treated as unbalanced; when formatting starts at depth 0, the
            // top-level block itself runs at depth 1.
            if (context.Depth > 1)
            {
                context.StringBuilder.Length = context.StartPositionByDepth(context.Depth);
                context.Depth--;
            }
            else
            {
                throw new FormatterException("Unbalanced hidden text codes");
            }
            return true;
        }

        #endregion
    }
}
