using System.Text;

namespace CalnoVia.VariableFormatter
{
    // The \0 serves as a "fence" that stops the punctuation mark limiter from "reaching" back
    // below it.

    public sealed class FenceCharacterHandler : IVariableHandler
    {
        private const char kFenceCharacter = '\0';

        private bool _includePrefix = false;

        public FenceCharacterHandler(FormatterContext context, string parameters)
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

        /// <summary>
        /// Places a fence only at the very start of this call's output; anywhere else it reports
        /// failure, so it acts as a condition in a block.
        /// </summary>
        public bool Emit(FormatterContext context, string parameters)
        {
            if (context.StringBuilder.Length == context.StartPositionByDepth(0))
            {
                context.StringBuilder.Append(kFenceCharacter);
                return true;
            }
            return false;
        }

        #endregion
    }
}
