/*
 * Holds per-call formatting state: the item queue, dispatcher, output builder, punctuation
 * handler, transform stack, and a depth. For each depth level it keeps a recorded output start
 * position and a current code. Emitters raise and lower Depth as they enter and leave blocks, and
 * code that drops a level's output reads that level's start position back.
 */
using CalnoVia.Text;
using System;
using System.Diagnostics;
using System.Text;

namespace CalnoVia.VariableFormatter
{
    // "Context" class for state changes during a Format Call

    [DebuggerDisplay("FormatterContext, Depth={Depth}")]
    public sealed class FormatterContext
    {
        /// <summary>
        /// Depth may go up to 15; the arrays start at 8 entries and are enlarged only when a deeper
        /// level is first reached.
        /// </summary>
        private const int kMaximumDepth = 16;
        private const int kAllocationUnit = 8;

        private object _appContext = null;
        private string[] _currentCodes;
        private int _depth;
        private bool _inComparison = false;
        private IPunctuationHandler _punctuationHandler;
        private ItemsQueue _queue;
        private StringBuilder _sb;
        private readonly StringTransformStack _transforms;
        private int[] _startPositions;
        private IVariableDispatcher _variableDispatcher;

        public FormatterContext(ItemsQueue queue, IVariableDispatcher variableDispatcher, StringBuilder sb)
        {
            this.Queue = queue;
            this.VariableDispatcher = variableDispatcher;
            this.AppContext = variableDispatcher.AppContext;
            this.StringBuilder = sb;
            this.PunctuationHandler = new PunctuationHandlerEnglish();
            _startPositions = new int[kAllocationUnit];
            // Level 0 starts after whatever the builder already holds.
            _startPositions[0] = sb.Length;
            _currentCodes = new string[kAllocationUnit];
            this.Depth = 0;
            _transforms = new StringTransformStack();
        }

        #region Properties

        public object AppContext { get => _appContext; private set => _appContext = value; }
        public string CurrentCode
        {
            get
            {
                // Codes are stored per depth; an unset slot reads as the empty string.
                return _currentCodes[this.Depth] ?? string.Empty;
            }

            set { _currentCodes[this.Depth] = value; }
        }
        public int Depth
        {
            get { return _depth; }
            set { this.SetDepth(value); }
        }

        [DebuggerStepThrough]
        private void SetDepth(int value)
        {
            // Only raising Depth records a start position: the target level gets the builder's
            // current length, and levels jumped over are not set. Lowering just changes the value
            // and leaves stored positions in place.
            if (value > _depth)
            {
                // going deeper...
                if (value >= kMaximumDepth) throw new FormatterException("Maximum nesting/recursion depth exceeded");
                if (value >= _startPositions.Length)
                {
                    // Example: moving to depth 8 with 8 slots resizes both arrays to 16, which
                    // covers every depth below the limit.
                    Array.Resize(ref _startPositions, value + kAllocationUnit);
                    Array.Resize(ref _currentCodes, value + kAllocationUnit);
                }
                _startPositions[value] = this.StringBuilder.Length;
            }
            _depth = value;
        }
        public bool InComparison { get => _inComparison; set { _inComparison = value; } }
        public IPunctuationHandler PunctuationHandler { get => _punctuationHandler; set => _punctuationHandler = value; }
        public ItemsQueue Queue { get => _queue; private set => _queue = value; }
        public int StartPosition { get { return _startPositions[this.Depth]; } }
        public int StartPositionByDepth(int depth)
        {
            // Only levels from 0 to the current depth are valid.
            if ((depth < 0) || (depth > this.Depth)) throw new ArgumentOutOfRangeException("depth");
            return _startPositions[depth];
        }
        public StringBuilder StringBuilder { get => _sb; private set => _sb = value; }
        public StringTransformStack Transforms { get => _transforms; }
        public IVariableDispatcher VariableDispatcher { get => _variableDispatcher; private set => _variableDispatcher = value; }

        #endregion
    }
}
