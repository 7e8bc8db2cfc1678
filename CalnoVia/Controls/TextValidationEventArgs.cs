/*
 * Carries a proposed new text value to validation handlers, which can set the inherited Cancel
 * flag to reject it.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace FlatCake.Controls
{
    public class TextValidationEventArgs : CancelEventArgs
    {
        private readonly string _newValue; // new value

        public TextValidationEventArgs(string newValue)
        {
            _newValue = newValue;
        }

        public string NewValue
        {
            [DebuggerStepThrough]
            get => _newValue;
        }
    }
}
