/*
 * Redirects rendering by moving the shared queue to the index its IJumpHandler supplies; it writes
 * nothing and always succeeds.
 */
using System.Diagnostics;

namespace CalnoVia.VariableFormatter
{
    [DebuggerDisplay("EmitJump")]
    public sealed class EmitJump : Emitter
    {
        private readonly IJumpHandler _jumpHandler;

        /// <summary>
        /// Typed as a variable reference, so conditional code treats it as a variable that never
        /// fails.
        /// </summary>
        public EmitJump(IJumpHandler handler) : base(TokenType.VariableReference)
        {
            _jumpHandler = handler;
        }

        public override bool Emit(FormatterContext context)
        {
            context.Queue.Jump(_jumpHandler.GetJumpIndex(context));
            return true;
        }
    }
}
