/*
 * Base class for queued items: it stores a TokenType and derives the Is... flags from it with
 * bitwise AND, so one type can carry several flags. It also provides the two queue-skipping
 * helpers that conditional and switch emitters use to pass over unrendered parts of the template.
 */
namespace CalnoVia.VariableFormatter
{
    public abstract class Emitter : IEmitter
    {
        public abstract bool Emit(FormatterContext context);

        public Emitter(TokenType tokenType)
        {
            this.TokenType = tokenType;
        }

        public bool IncludePrefix { get; set; }
        public bool IsAlternate { get { return (this.TokenType & TokenType.ConditionalAltMarker) != 0; } }
        public bool IsConditional { get { return (this.TokenType & TokenType.ConditionalStart) != 0; } }
        public bool IsEnd { get { return (this.TokenType & TokenType.End) != 0; } }
        public bool IsEndOfBlock { get { return (this.TokenType & TokenType.BlockEnd) != 0; } }
        public bool IsEndOfExpression { get { return (this.TokenType & TokenType.ExpressionEnd) != 0; } }
        public bool IsVariable { get { return (this.TokenType & TokenType.VariableReference) != 0; } }
        public TokenType TokenType { get; protected set; }

        // Usually change depth at EmitOutput start/finish, but expression prefixing can bypass
        // the depth-changing emitter.
        public virtual int ChangeDepth(int depth) { return depth; }

        /// <summary>
        /// Starting with the given item, pops until the matching end of block. count starts at 1,
        /// each conditional start adds one and each end of block removes one; for example a
        /// conditional, its end, then an end of block go 1, 2, 1, 0. Depth is lowered here because
        /// the popped end item is never emitted.
        /// </summary>
        protected IEmitter PopToEndOfBlock(FormatterContext context, IEmitter item)
        {
            var count = 1;
            while (true)
            {
                if (item.IsEndOfBlock)
                {
                    if (--count == 0) break;
                }
                else if (item.IsConditional)
                {
                    count++;
                }
                item = context.Queue.Pop();
            }
            if (item.IsEndOfBlock) context.Depth--;
            return item;
        }

        /// <summary>
        /// Like PopToEndOfBlock, but an expression end also finishes it when count is 1, that is,
        /// outside any nested conditional. An end of block lowers count at every level. Depth drops
        /// only when it stopped on an end of block.
        /// </summary>
        protected IEmitter PopToEndOfExpression(FormatterContext context, IEmitter item)
        {
            var count = 1;
            while (true)
            {
                if ((count == 1 && item.IsEndOfExpression) || item.IsEndOfBlock)
                {
                    if (--count == 0) break;
                }
                else if (item.IsConditional)
                {
                    count++;
                }
                item = context.Queue.Pop();
            }
            if (item.IsEndOfBlock) context.Depth--;
            return item;
        }
    }
}
