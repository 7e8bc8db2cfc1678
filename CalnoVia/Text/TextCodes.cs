/*
 * Splits text with bracketed codes into named parts: each top-level bracketed code becomes a part,
 * and everything outside brackets is gathered and stored under textPartName. A TextParser walks
 * the text once. outputPart points at either the text builder or the code builder, and a bracket
 * depth counter decides which. Both builders come from StringBuilderPool and go back in the
 * finally block. Example: "Hi [Size:12] there" stores the code split at ':' under Size, and "Hi
 * there" under Note.
 */
namespace CalnoVia.Text;

using System.Collections.Generic;
using System.Text;
using CalnoVia.Utility;

public static class TextCodes
{
    const char kCodeOpen = '[';
    const char kCodeClose = ']';
    const char kValueSeparator = ':';
    const char kEscapeCharacter = '\\';

    /// <summary>
    /// Overload with no list of valid names, so every code becomes a part.
    /// </summary>
    public static void GetNamedParts(INamedParts parts, string text, string textPartName = "Note")
    {
        GetNamedParts(parts, null, text, textPartName);
    }

    public static void GetNamedParts(INamedParts parts, List<string>? validParts, string text, string textPartName = "Note")
    {
        // Each builder is sized to the whole input, the most either can hold.
        var textPart = StringBuilderPool.Get(text.Length);
        var partNamePart = StringBuilderPool.Get(text.Length);

        try
        {
            TextParser tp = new(text);
            StringBuilder outputPart = textPart;

            // Bracket depth: 0 means outside any code, and only the step from 0 to 1 and back
            // switches outputPart.
            int nesting = 0;

            while (!tp.EndOfText)
            {
                char c = tp.Peek();
                switch (c)
                {
                    // The backslash and the character after it are both copied, so an escaped '['
                    // or ']' never opens or closes a code. The backslash stays in the text, and
                    // SplitOnceAt is later given it as its escape character.
                    case kEscapeCharacter:
                        outputPart.Append(c);
                        tp.MoveAhead();
                        if (!tp.EndOfText)
                            outputPart.Append(tp.Peek());
                        break;
                    case kCodeOpen:
                        // "[[" is a literal: both brackets are copied and the second is consumed
                        // here, so it does not open a code.
                        if (tp.Peek(1) != kCodeOpen)
                        {
                            // No '[' that opens a code is copied; a nested '[' only deepens the
                            // count.
                            if (nesting == 0)
                                outputPart = partNamePart;

                            ++nesting;
                        }
                        else    // literal
                        {
                            outputPart.Append(c);

                            tp.MoveAhead(); // skip character
                            if (!tp.EndOfText)
                                outputPart.Append(tp.Peek());
                        }
                        break;
                    case kCodeClose:
                        --nesting;
                        if (nesting == 0)    // end of custom style
                        {
                            // Closing the outermost code sends output back to the text builder and
                            // splits the collected code into name and value.
                            outputPart = textPart;

                            SplitOnceResult kvp = partNamePart.SplitOnceAt(kValueSeparator, kEscapeCharacter);
                            if (validParts != null)
                            {
                                // A name found in validParts is stored under the list's own
                                // spelling. An unknown name goes back into the text with its
                                // brackets.
                                int i = validParts.IndexOfIgnoreCase(kvp.Before);
                                if (i != -1)
                                    AddPart(parts, validParts[i], kvp.After);
                                else
                                    textPart.Append(kCodeOpen).Append(partNamePart).Append(kCodeClose);
                            }
                            else
                            {
                                AddPart(parts, kvp.Before, kvp.After);
                            }

                            // Clears the code builder so the next code starts empty.
                            partNamePart.Length = 0;
                        }
                        else if (nesting < 0)   // ']' character as plain text
                        {
                            outputPart.Append(c);
                            nesting = 0;
                        }
                        break;
                    default:
                        outputPart.Append(c);
                        break;
                }

                tp.MoveAhead();
            }

            // The text part is stored only if it is non-empty. A code still open at the end is
            // dropped with whatever it collected.
            if (textPart.Length > 0)
                parts[textPartName] = textPart.ToString();
        }
        finally
        {
            StringBuilderPool.Return(textPart);
            StringBuilderPool.Return(partNamePart);
        }
    }

    private static void AddPart(INamedParts parts, string name, string value)
    {
        // A code with an empty value is stored as "Y".
        parts[name] = !string.IsNullOrEmpty(value) ? value : "Y";
    }
}
