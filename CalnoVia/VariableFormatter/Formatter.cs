/*
 * Renders a parsed item list into a StringBuilder. Every overload ends in the five-argument Format
 * and defaults to the formatter's punctuation handler, English unless another is set, and to
 * removing escapes. That method wraps the items in a queue and a fresh FormatterContext, runs a
 * top-level EmitOuterBlock over them, and then removes signal characters from the point where this
 * call's output begins.
 */
using CalnoVia.Text;
using System.Collections.Generic;
using System.Text;

namespace CalnoVia.VariableFormatter
{
    /// <summary>
    /// Formatter is a wrapper for code that sequences over enumerators when rendering.
    /// </summary>
    public sealed class Formatter
    {
        private IPunctuationHandler _punctuationHandler;
        private int _depth;
        private bool _removeLowBinary;

        public Formatter() : this(new PunctuationHandlerEnglish()) { }
        public Formatter(IPunctuationHandler punctuationHandler)
        {
            this.PunctuationHandler = punctuationHandler;
            this.RemoveLowBinary = true;
        }

        #region Properties

        public IPunctuationHandler PunctuationHandler { get => _punctuationHandler; set => _punctuationHandler = value; }
        public int Depth { get => _depth; set => _depth = value; }
        public bool RemoveLowBinary { get => _removeLowBinary; set => _removeLowBinary = value; }

        #endregion

        public StringBuilder Format(IVariableDispatcher variableDispatcher, List<IEmitter> items, StringBuilder sb)
        {
            return this.Format(variableDispatcher, items, sb, this.PunctuationHandler, true);
        }

        public StringBuilder Format(IVariableDispatcher variableDispatcher, List<IEmitter> items, StringBuilder sb, bool removeEscapes)
        {
            return this.Format(variableDispatcher, items, sb, this.PunctuationHandler, removeEscapes);
        }

        public StringBuilder Format(IVariableDispatcher variableDispatcher, List<IEmitter> items, StringBuilder sb, IPunctuationHandler punctuationHandler)
        {
            return this.Format(variableDispatcher, items, sb, punctuationHandler, true);
        }

        public StringBuilder Format(IVariableDispatcher variableDispatcher, List<IEmitter> items, StringBuilder sb, IPunctuationHandler punctuationHandler, bool removeEscapes)
        {
            // len is passed to the cleanup so it starts where this call's output begins.
            var len = sb.Length;
            // The given punctuation handler replaces the context's English default. Depth seeds
            // the context's level; SetDepth records the builder length for that level and throws
            // once the value reaches 16.
            var context = new FormatterContext(new ItemsQueue(items), variableDispatcher, sb)
            {
                PunctuationHandler = punctuationHandler,
                Depth = this.Depth,
            };
            // The item list must hold an IsEnd item, since the outer block emits until one runs;
            // its success value is not used.
            new EmitOuterBlock().Emit(context);
            EndOfSentence.RemoveSignalCharacters(sb, len, this.RemoveLowBinary, removeEscapes);
            return sb;
        }
    }
}
