namespace CalnoVia.VariableFormatter
{
    /// <summary>
    /// Values act as two bits: 1 drops the right character, 2 drops the left, 3 drops both.
    /// </summary>
    public enum SeamAction { KeepBoth = 0, KeepLeft = 1, KeepRight = 2, KeepNeither = 3 }; // Note: Order is important! Also, DO NOT CHANGE THE ORDER!
    public interface IPunctuationHandler
    {
        /// <summary>
        /// Decides what stays where two texts meet at a punctuation seam.
        /// </summary>
        SeamAction GetAction(char left, char right);
        bool IsPunctuation(char right);
    }
}
