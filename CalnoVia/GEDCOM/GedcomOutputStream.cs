/*
 * Writes GEDCOM text to a stream, one line at a time. Each line is a level, an optional @id@, a
 * tag and an optional value, ended by CR LF. The public Write* methods put lines together from
 * these parts. WriteValue cleans up a value and turns embedded newlines into CONT lines, and
 * WriteEntryWithConc splits text longer than MaxValueLength into CONC lines. Every character then
 * passes through WriteWorker, which encodes it with the current Encoding into the reused
 * outputBytes buffer. Set the properties before writing, because GedcomVersion's first character
 * decides the version 5 and version 7 behaviour on each call.
 */
using System;
using System.IO;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
    public sealed class GedcomOutputStream
    {
    	/// <summary>
    	/// Starting size of outputBytes; WriteWorker(string) replaces the buffer when the encoding
    	/// may need more room for 512 chars.
    	/// </summary>
    	private const int kOutputBufferSize = 1024;
    	private const int kOutputCharsChunk = 512;
    	/// <summary>
    	/// Not readonly because WriteWorker(string) can replace it with a larger array.
    	/// </summary>
    	private byte[] outputBytes;
    	/// <summary>
    	/// One-char scratch array, so WriteWorker(char) can call the array overload of
    	/// Encoding.GetBytes.
    	/// </summary>
    	private readonly char[] outputChar;
    	/// <summary>
    	/// The line ending is written as these raw bytes and is not passed through Encoding.
    	/// </summary>
    	private readonly byte[] outputNewline;
    	/// <summary>
    	/// WriteValue uses these to find values that span several lines.
    	/// </summary>
    	private readonly char[] _newLineChars;
    	private readonly Stream outputStream;

    	/// <summary>
    	/// Nothing is written here; the defaults are UTF-8, version "5.5.1", 240-char values and
    	/// doubled @ signs.
    	/// </summary>
    	public GedcomOutputStream(Stream stream)
        {
    		outputStream = stream;
    		outputBytes = new byte[kOutputBufferSize];
    		outputChar = new char[1];
    		outputNewline = new[] { (byte)'\r', (byte)'\n' };
    		_newLineChars = new[] { '\r', '\n' };
            Encoding = Encoding.UTF8;
            GedcomVersion = "5.5.1";
            MaxValueLength = 240;
            UseDoubleAtSigns = true;
            return;
        }

    	/// <summary>
    	/// Only WritePreamble reads this flag.
    	/// </summary>
    	public bool ByteOrderMark { get; set; }

    	public Encoding Encoding { get; set; }

    	/// <summary>
    	/// Only the first character is tested, so it must be non-empty or indexing [0] throws.
    	/// </summary>
    	public string GedcomVersion { get; set; }

    	/// <summary>
    	/// Longest value text written on one line before WriteEntryWithConc continues it on CONC
    	/// lines.
    	/// </summary>
    	public int MaxValueLength { get; set; }

    	public bool UseDoubleAtSigns { get; set; }

    	/// <summary>
    	/// Writes the three fixed bytes straight to the stream, whatever Encoding is set to.
    	/// </summary>
    	public void WriteByteOrderMark()
    	{
    		byte[] byteOrderMark = [0xEF, 0xBB, 0xBF];
    		outputStream.Write(byteOrderMark, 0, byteOrderMark.Length);
            return;
    	}

    	public void WritePreamble()
    	{
    		// The mark is written only at the very start of the stream, so the stream must support
    		// Position.
    		if (outputStream.Position == 0L && ByteOrderMark) WriteByteOrderMark();
    		WriteLine("0 HEAD");
    		WriteLine("1 GEDC");
    		WriteLine("2 VERS " + GedcomVersion);
    		// FORM and CHAR are added only for version 5; the CHAR line is fixed text and does not
    		// come from the Encoding property.
    		if (GedcomVersion[0] == '5')
    		{
    			WriteLine("2 FORM LINEAGE-LINKED");
    			WriteLine("1 CHAR UTF-8");
    		}
            return;
    	}

    	/// <summary>
    	/// NAME and VERS are written only under a non-empty SOUR; LANG is written even when Source
    	/// is empty.
    	/// </summary>
    	public void WriteSourceInformation(GedcomSourceInformation sourceInfo)
    	{
    		if (!sourceInfo.Source.IsNullOrEmpty())
    		{
    			WriteTag(1, "SOUR", sourceInfo.Source);
    			if (!sourceInfo.SourceName.IsNullOrEmpty()) 
                    WriteTag(2, "NAME", sourceInfo.SourceName);
    			if (!sourceInfo.SourceVersion.IsNullOrEmpty()) 
                    WriteTag(2, "VERS", sourceInfo.SourceVersion);
    		}
    		if (!sourceInfo.FileLanguage.IsNullOrEmpty()) WriteTag(1, "LANG", sourceInfo.FileLanguage);
            return;
    	}

    	/// <summary>
    	/// Writes the HEAD's pointer and then opens the level-0 SUBM record itself, so later
    	/// level-1 lines belong to SUBM; call this last in the header.
    	/// </summary>
    	public void WriteSubmitterInformation(GedcomSourceInformation sourceInfo)
    	{
    		if (!sourceInfo.SubmittorName.IsNullOrEmpty())
    		{
    			WriteLine("1 SUBM @SUBM@");
    			WriteLine("0 @SUBM@ SUBM");
    			WriteTag(1, "NAME", sourceInfo.SubmittorName);
    			if (!sourceInfo.SubmittorEmail.IsNullOrEmpty()) WriteTag(1, "EMAIL", sourceInfo.SubmittorEmail);
    			if (!sourceInfo.SubmittorAddress.IsNullOrEmpty()) WriteTag(1, "ADDR", sourceInfo.SubmittorAddress);
    			if (!sourceInfo.SubmittorLanguage.IsNullOrEmpty()) WriteTag(1, "LANG", sourceInfo.SubmittorLanguage);
    		}
            return;
    	}

    	public void WriteTag(int level, string tag)
    	{
    		WriteLevel(level);
    		WriteWorker(tag, true);
            return;
    	}

    	/// <summary>
    	/// A null or empty value gives a bare tag line; otherwise the value goes through WriteValue
    	/// for escaping and splitting.
    	/// </summary>
    	public void WriteTag(int level, string tag, string? value)
    	{
    		WriteLevel(level);
    		if (!value.IsNullOrEmpty())
    		{
    			WriteWorker(tag, false);
    			WriteWorker(' ', false);
    			WriteValue(level, value);
    			return;
    		}
    		WriteWorker(tag, true);
            return;
    	}

    	public void WriteTag(GedLine gedLine)
    	{
    		WriteLevel(gedLine.Level);
    		if (!gedLine.XRef.IsNullOrEmpty())
    		{
    			WriteChar('@');
    			WriteWorker(gedLine.XRef, false);
    			WriteWorker("@ ", false);
    		}
    		if (gedLine.Value.IsNullOrEmpty())
    		{
    			WriteWorker(gedLine.Name, true);
    			return;
    		}
    		WriteWorker(gedLine.Name, false);
    		WriteChar(' ');
    		if (gedLine.Value.IsQuoted('@'))
    		{
    			WriteWorker(gedLine.Value, true);
    			return;
    		}
    		WriteValue(gedLine.Level, gedLine.Value);
            return;
    	}

    	public void WriteRecordTag(int level, string idValue, string tag, string? value)
    	{
    		WriteLevel(level);
    		if (!idValue.IsNullOrEmpty())
    		{
    			WriteChar('@');
    			WriteWorker(idValue, false);
    			WriteWorker("@ ", false);
    		}
    		if (value.IsNullOrEmpty())
    		{
    			WriteWorker(tag, true);
    			return;
    		}
    		WriteWorker(tag, false);
    		WriteChar(' ');
    		WriteValue(level, value);
            return;
    	}

    	public void WriteRecordTag(int level, char code, string idNumber, string tag)
    	{
    		WriteRecordTag(level, code, idNumber, tag, string.Empty);
            return;
    	}

    	public void WriteRecordTag(int level, char code, string idNumber, string tag, string? value)
    	{
    		WriteLevel(level);
    		WriteChar('@');
    		WriteChar(code);
    		WriteWorker(idNumber, false);
    		WriteWorker("@ ", false);
    		if (value.IsNullOrEmpty())
    		{
    			WriteWorker(tag, true);
    			return;
    		}
    		WriteWorker(tag, false);
    		WriteChar(' ');
    		WriteValue(level, value);
            return;
    	}

    	public void WriteReferenceTag(int level, string tag, char code, string idNumber)
    	{
    		WriteLevel(level);
    		WriteWorker(tag, false);
    		WriteWorker(" @", false);
    		WriteWorker(code, false);
    		WriteWorker(idNumber, false);
    		WriteWorker('@', true);
            return;
    	}

    	private void WriteChar(char c)
    	{
    		WriteWorker(c, false);
            return;
    	}

    	/// <summary>
    	/// The level in decimal, so level 10 comes out as "10".
    	/// </summary>
    	private void WriteLevel(int level)
    	{
    		// Invariant culture keeps the digits plain ASCII whatever the current culture is.
    		WriteWorker(level.ToString(System.Globalization.CultureInfo.InvariantCulture), false);
    		WriteChar(' ');
            return;
    	}

        private void WriteValue(int level, string value)
        {
        	// For version 5, every literal @ is doubled so readers don't take it for a pointer:
        	// "a@b" becomes "a@@b".
        	if (GedcomVersion[0] == '5' && UseDoubleAtSigns && value.IndexOf('@') != -1)
        		value = value.Replace("@", "@@");
        	if (value.IndexOf('\t') != -1)
        		value = value.Replace("\t", "    ");
        	if (value.Contains("&amp;"))
        		value = value.Replace("&amp;", "&");
        	// The [NL] marker becomes a real newline here, so the check below sends the value to
        	// the CONT path.
        	if (value.Contains("[NL]"))
        		value = value.Replace("[NL]", Environment.NewLine);
        	// Fast path: one line that fits is trimmed and written on the tag line itself.
        	if (value.IndexOfAny(_newLineChars) == -1 && value.Length <= MaxValueLength)
            {
                WriteEntryWithConc(level, value.Trim());
                return;
            }
            // Multi-line or over-long values: the first line stays on the tag line and each later
            // line becomes a level+1 CONT line. Level 1 "a\nb" gives "1 NOTE a" then "2 CONT b".
            // An empty line gives a bare "CONT".
            int index = 0;
            foreach (ReadOnlySpan<char> line in value.ReadLines())
            {
            	if (index == 0)
            	{
            		WriteEntryWithConc(level, line.ToString().Trim());
            	}
            	else
            	{
            		WriteLevel(level + 1);
            		if (line.Length == 0)
            		{
            			WriteWorker("CONT", true);
            		}
            		else
            		{
            			WriteWorker("CONT ", false);
            			// The original level is passed, so any CONC lines for this CONT line are
            			// also at level+1, as its siblings.
            			WriteEntryWithConc(level, line.ToString().Trim());
            		}
            	}
            	index++;
            }
            return;
        }

        private void WriteValueWithoutSpecialCharacters(string value)
        {
        	int startIndex = 0;
        	for (int index = 0; index < value.Length; index++)
        	{
                int c = value[index];
        		if (c < 32 && c != '\r' && c != '\n')
        		{
        			if (index - startIndex > 0)
        			{
        				var substring = value.Substring(startIndex, index - startIndex);
        				WriteWorker(substring, false);
        			}
        			WriteWorker(' ', false);
        			startIndex = index + 1;
        		}
        	}
        	// No control char was found, so the whole value goes out in one write.
        	if (startIndex == 0)
        	{
        		WriteWorker(value, true);
        		return;
        	}
        	if (startIndex < value.Length)
        	{
        		var substring = value.Substring(startIndex);
        		WriteWorker(substring, true);
        		return;
        	}
        	// The last character was a control char, so only the line ending is left to write.
        	WriteWorker("", true);
            return;
        }

        private void WriteEntryWithConc(int level, string text)
        {
        	// Empty text still ends the current line, so the tag line is closed.
        	if (text.IsNullOrEmpty())
        	{
        		WriteWorker(string.Empty, true);
        		return;
        	}
            // For version 7 or later only a leading @ is doubled; version 5 already doubled every
            // @ in WriteValue.
            if (GedcomVersion[0] >= '7' && text[0] == '@')
                WriteChar('@');
        	if (text.Length <= MaxValueLength)
        	{
        		WriteValueWithoutSpecialCharacters(text);
        		return;
        	}
        	// Chunkify gives the chunk lengths. The first chunk stays on the current line and each
        	// later one starts a level+1 CONC line, with index advancing through the text one
        	// chunk at a time.
        	int levelConc = level + 1;
        	var chunkSizes = Extensions.Chunkify(text, MaxValueLength);
        	int index = 0;
        	for (int i = 0; i < chunkSizes.Count; i++)
        	{
        		if (i > 0)
        		{
	        		WriteLevel(levelConc);
	        		WriteWorker("CONC ", false);
        		}
        		var substring = text.Substring(index, chunkSizes[i]);
        		WriteValueWithoutSpecialCharacters(substring);
        		index += chunkSizes[i];
        	}
            return;
        }

    	private void WriteLine(string? text)
    	{
    		WriteWorker(text, true);
            return;
    	}

    	private void WriteWorker(char c, bool newLine)
    	{
    		outputChar[0] = c;
    		// Encodes the single char into the start of outputBytes.
    		int bytesToWrite = Encoding.GetBytes(outputChar, 0, 1, outputBytes, 0);
    		outputStream.Write(outputBytes, 0, bytesToWrite);
    		if (newLine)
    			outputStream.Write(outputNewline, 0, 2); 
            return;
    	}

        private void WriteWorker(string? text, bool newLine)
        {
        	if (!text.IsNullOrEmpty())
        	{
        		// Encodes at most 512 chars per pass into a buffer sized for the encoding's longest
        		// form of such a chunk.
        		int maxBytes = Encoding.GetMaxByteCount(kOutputCharsChunk);
        		// For UTF-8, GetMaxByteCount(512) is (512+1)*3 = 1539, which is more than 1024, so
        		// the buffer grows on the first string write.
        		if (outputBytes.Length < maxBytes)
        			outputBytes = new byte[maxBytes];
        		for (int index = 0; index < text.Length; index += kOutputCharsChunk)
        		{
        			int bytesToWrite = Encoding.GetBytes(text, index, Math.Min(kOutputCharsChunk, text.Length - index), outputBytes, 0);
        			outputStream.Write(outputBytes, 0, bytesToWrite);
        		}
        	}
        	// Null or empty text with newLine still writes CR LF, which is how empty lines are
        	// produced.
        	if (newLine)
                outputStream.Write(outputNewline, 0, 2);
            return;
        }
    }
}
