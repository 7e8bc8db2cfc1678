/*
 * Moves a cursor over a block of a char array, from BlockStart through BlockEnd inclusive,
 * skipping to or past chosen characters so callers can pull tokens and lines out of the text. Each
 * Move method stops at the fence one past BlockEnd and returns false once the cursor reaches it,
 * true otherwise. Character classes are 256-entry byte tables indexed by char code. Characters
 * above 0xFF are never looked up and end every table-driven scan.
 */
using System;
using System.IO;

namespace CalnoVia.Utility;

public sealed class CharBlockParser
{
    private const char kNullChar = '\0';
    private const int kLastAsciiChar = 0xFF;
    private const int kLastNewLine = 13; // cr
    private readonly byte[] charsWhiteSpace;
    private readonly byte[] charsMoveTo;
    private const byte kCharToIgnore = 0x00;
    private const byte kCharOfInterest = 0x01;

    private int blockStart;
    private int pos;
    private int blockEnd;
    private int blockFence;
    private char eolCharOne;
    private char eolCharTwo;

    public CharBlockParser()
    {
        Text = [];
        eolCharOne = '\r';
        eolCharTwo = '\n';
        charsMoveTo = new byte[kLastAsciiChar + 1];
        // charsMoveTo marks the end-of-line chars that MoveToEol and MoveTo stop at;
        // charsWhiteSpace marks only tab and space.
        charsMoveTo[(byte)eolCharOne] = kCharOfInterest;
        charsMoveTo[(byte)eolCharTwo] = kCharOfInterest;
        charsWhiteSpace = new byte[kLastAsciiChar + 1];
        charsWhiteSpace[(byte)'\x9'] = kCharOfInterest;
        charsWhiteSpace[(byte)'\x20'] = kCharOfInterest;
    }
    public char[] Text { get; set; }
    public int BlockStart { get => blockStart; set => blockStart = value; }
    public int Position { get => pos; }
    /// <summary>
    /// Keeping blockFence one past BlockEnd lets every scan use a single pos &lt; blockFence bound.
    /// </summary>
    public int BlockEnd { get => blockEnd; set { blockEnd = value; blockFence = value + 1; } }

    /// <summary>
    /// BlockEnd minus BlockStart is one less than the char count of the inclusive block: a block
    /// 0..9 gives 9. Remaining is likewise 0 on the last char.
    /// </summary>
    public int Length => BlockEnd - BlockStart;

    public int Remaining => BlockEnd - pos;

    public char EndOfLineCharOne { get => eolCharOne; set => SetEndOfLine(value, eolCharTwo); }

    public char EndOfLineCharTwo { get => eolCharTwo; set => SetEndOfLine(eolCharOne, value); }

    private void SetEndOfLine(char charOne, char charTwo)
    {
        // Old entries are cleared before the new ones are set, so a char in both pairs stays
        // marked. The (byte) casts keep only the low 8 bits of each char.
        charsMoveTo[(byte)eolCharOne] = kCharToIgnore;
        charsMoveTo[(byte)eolCharTwo] = kCharToIgnore;
        charsMoveTo[(byte)charOne] = kCharOfInterest;
        charsMoveTo[(byte)charTwo] = kCharOfInterest;
        eolCharOne = charOne;
        eolCharTwo = charTwo;
    }

    public void NewBlock(char[] text, int blockStart = 0, int blockEnd = -1)
    {
        Text = text;
        BlockStart = blockStart;
        pos = blockStart;
        // The default of -1 ends the block at the last char of text, and the cursor restarts at
        // blockStart.
        BlockEnd = blockEnd == -1 ? text.Length - 1 : blockEnd;
    }

    public bool EndOfBlock => pos > blockEnd;

    /// <summary>
    /// Reads Text[pos] directly, so it is only valid while pos is inside the array. Chars above 13
    /// never count as line ends.
    /// </summary>
    public bool EndOfLine => Text[pos] <= kLastNewLine && charsMoveTo[Text[pos]] == kCharOfInterest;

    public char Peek()
    {
        if (pos < blockFence)
        {
            return Text[pos];
        }
        return kNullChar; 
    }
    
    /// <summary>
    /// Only the upper bound is checked, so an index before BlockStart still reads from Text.
    /// </summary>
    public char CharAt(int index)
    {
        if (index < blockFence)
        {
            return Text[index];
        }
        return kNullChar;
    }

    /// <summary>
    /// As a side effect, moves the cursor to the next end-of-line char or the fence, then returns
    /// the text from start up to it.
    /// </summary>
    public string Substring(int start)
    {
        MoveToEol();
        return new string(Text, start, pos - start);
    }

    public string Substring(int start, int length)
    {
        return new string(Text, start, length);
    }
    
    public bool MoveAhead(int ahead)
    {
        pos = Math.Min(pos + ahead, blockFence);
        return pos != blockFence;
    }

    public bool MoveAhead()
    {
        if (pos < blockFence)
        {
            pos++;
        }
        return pos != blockFence;
    }
    
    public bool MoveTo(char c)
    {
        // c must be 0xFF or lower, since it indexes the table. It is marked only for this scan and
        // then restored, so the cursor stops at c or at an end-of-line char, whichever comes
        // first.
        byte previous = charsMoveTo[c];
        charsMoveTo[c] = kCharOfInterest;
        while (pos < blockFence && (Text[pos] <= kLastAsciiChar && charsMoveTo[Text[pos]] == kCharToIgnore))
        {
            pos++;
        }
        charsMoveTo[c] = previous;
        return pos != blockFence;
    }

    public bool MoveTo(byte[] charsOfInterest)
    {
        while (pos < blockFence && (Text[pos] <= kLastAsciiChar && charsOfInterest[Text[pos]] == kCharToIgnore)) 
        {
            pos++;
        }
        return pos != blockFence;
    }
    
    public bool MoveToEol()
    {
        while (pos < blockFence && (Text[pos] <= kLastAsciiChar && charsMoveTo[Text[pos]] == kCharToIgnore))
        {
            pos++;
        }
        return pos != blockFence;
    }

    /// <summary>
    /// Skips to the first end-of-line char, then past every consecutive one, so "\r\n\r\n" and
    /// blank lines are all passed in one call.
    /// </summary>
    public bool MoveToNextLine()
    {
        try
        {
            // Move to eol
            while (pos < blockFence && Text[pos] != eolCharOne && Text[pos] != eolCharTwo)
            {
                pos++;
            }
            // Move past eol
            while (pos < blockFence && (Text[pos] == eolCharOne || Text[pos] == eolCharTwo))
            {
                pos++;
            }
        }
        catch (Exception e)
        {
            throw new IOException($"{nameof(MoveToNextLine)}", e);
        }

        return pos != blockFence;
    }
    
    /// <summary>
    /// The opposite of MoveTo(byte[]): it stops at the first char the table does not mark.
    /// </summary>
    public bool MovePast(byte[] charsOfInterest)
    {
        while (pos < blockFence && (Text[pos] <= kLastAsciiChar && charsOfInterest[Text[pos]] != kCharToIgnore))
        {
            pos++;
        }
        return pos != blockFence;
    }

    public bool MovePast(char c)
    {
        while (pos < blockFence && Text[pos] == c)
        {
            pos++;
        }
        return pos != blockFence;
    }

    public bool MovePastSpace()
    {
        while (pos < blockFence && Text[pos] == ' ')
        {
            pos++;
        }
        return pos != blockFence;
    }

    public bool MovePastWhitespace()
    {
        while (pos < blockFence && (Text[pos] <= kLastAsciiChar && charsWhiteSpace[Text[pos]] == kCharOfInterest))
        {
            pos++;
        }
        return pos != blockFence;
    }

    public bool MoveToSpace()
    {
        return MoveTo(' ');
    }

    public bool MoveToWhitespace()
    {
        while (pos < blockFence && (Text[pos] <= kLastAsciiChar && charsWhiteSpace[Text[pos]] == kCharToIgnore))
        {
            pos++;
        }
        return pos != blockFence;
    }
}
