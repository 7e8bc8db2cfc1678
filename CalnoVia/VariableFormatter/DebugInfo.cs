/*
 * Writes indented trace lines to the console only while the static Enabled flag is set; every call
 * is a no-op otherwise, so trace calls can stay in the rendering code. Each depth level indents by
 * four spaces cut from a 120-space string.
 */
using System;

namespace CalnoVia.VariableFormatter
{
    public sealed class DebugInfo
    {
        private const int kMaxIndent = 120;
        private static readonly string _indentSpacer = "".PadLeft(kMaxIndent);
        private static bool _enabled = false;

        public static bool Enabled { get => _enabled; set => _enabled = value; }

        public static void ShowItem(int depth, IEmitter item, string extra = "")
        {
            if (!_enabled) return;

            ShowText(depth, item.ToString() + extra);
        }

        public static void ShowText(int depth, string result)
        {
            if (!_enabled) return;

            WriteSpacer(depth);
            Console.WriteLine(result);
        }

        private static void WriteSpacer(int depth)
        {
            if (depth <= 0) return;
            // A depth above 30 needs more than 120 spaces, and Substring then throws
            // ArgumentOutOfRangeException.
            Console.Write(_indentSpacer.Substring(0, depth * 4));
        }

    }
}
