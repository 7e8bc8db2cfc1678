/*
 * Looks at the start of a GEDCOM file to choose the text encoding for loading it. The constructor
 * calls Load, which first checks the first four bytes for a byte order mark. It then reads the
 * HEAD record with the nested reader, using the BOM's encoding or Encoding.Default, and collects
 * HEAD.CHAR, HEAD.CHAR.VERS, HEAD.SOUR and HEAD.SOUR.VERS. An encoding found from the BOM wins.
 * The CHAR value is always mapped anyway, which sets the IsUnknownEncoding and IsIllegalEncoding
 * flags. The results are logged. A missing HEAD, or too many unparsable lines, raises
 * InvalidDataException during construction.
 */
using System;
using System.IO;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
    public sealed class GedcomPreviewLoader
    {
        private readonly static ILogger log = LogManager.GetLogger("GEDCOM.File");

        private const string kSourceElement = "SOUR";
        private const string kCharElement = "CHAR";
        private const string kVersElement = "VERS";

        /// <summary>
        /// Code page numbers passed to GetEncoding(int).
        /// </summary>
        private const int kCodepageIbmOemUnitedStates = 437;
        private const int kCodepageWesternEuropeanDOS = 850;
        private const int kCodepageCentealEuropeanWindows = 1250;
        private const int kCodepageCyrillicWindows = 1251;
        private const int kCodepageWesternEuropeanWindows = 1252;
        private const int kCodepageWesternEuropeanMac = 10000;

        /// <summary>
        /// Reads parsed lines with one line of lookahead, so CONT and CONC continuation lines can
        /// be merged into the line they belong to.
        /// </summary>
        private class GedcomPreviewReader : IDisposable
        {
            private const int kBufferSize = 32 * 0x400;

            private readonly CharLineReader clReader;
            private readonly CharLineParser clParser;
        	/// <summary>
        	/// The lookahead line. It is null at end of file, or once the error limit stops
        	/// reading.
        	/// </summary>
        	private GedLine? nextLine;
            private int lineCount;

            /// <summary>
            /// Reads the first line right away, so the MaxErrors value of 6 set here applies to
            /// that read.
            /// </summary>
            public GedcomPreviewReader(string filePath, Encoding encoding)
            {
        		clReader = new CharLineReader();
        		clReader.Open(filePath, encoding, kBufferSize);
                clParser = new CharLineParser();
                MaxErrors = 6;
            	nextLine = this.ReadGedcomLine();
                return;
            }

            /// <summary>
            /// LineNumber is zero-based and counts every line read, including lines that fail to
            /// parse.
            /// </summary>
            private GedLine? ReadGedcomLine()
            {
                // Once Errors reaches MaxErrors, reading stops as if the file had ended.
                if (Errors >= MaxErrors)
                    return null;
            	if (!clReader.ReadLine()) return null;
            	var gedLine = new GedLine
                {
                    LineNumber = lineCount++
                };
                clParser.LineText(clReader);
                if (gedLine.Parse(clParser))
            	    return gedLine;
                // An unparsable line is counted and skipped. The recursion depth is limited by
                // MaxErrors.
                Errors++;
            	return ReadGedcomLine();
            }

        	public int Errors { get; set; }

        	public int MaxErrors { get; set; }

        	/// <summary>
        	/// Returns the lookahead line with following lines merged in when they are exactly one
        	/// level deeper. CONT adds a newline and CONC appends directly, so "1 NOTE a", "2 CONT
        	/// b", "2 CONC c" gives "a" + NewLine + "bc". The first other line becomes the new
        	/// lookahead.
        	/// </summary>
        	public GedLine? ReadLine()
            {
            	if (nextLine == null) return null;
            	var result = nextLine;
            	while ((nextLine = this.ReadGedcomLine()) != null)
            	{
            		if (nextLine.Level == result.Level + 1)
            		{
            			if (nextLine.Name.Equals("CONT"))
            				result.Value = result.Value + Environment.NewLine + nextLine.Value;
            			else if (nextLine.Name.Equals("CONC"))
            				result.Value += nextLine.Value;
            			else
            				return result;
            		}
            		else
            			return result;
            	}
            	return result;
            }

        	public void Dispose()
            {
                clReader?.Dispose();
            	return;
            }
        }

    	/// <summary>
    	/// Both encoding flags start true, and only a recognised CHAR value clears them.
    	/// Construction reads the file and may throw.
    	/// </summary>
    	public GedcomPreviewLoader(string filePath)
        {
        	IsIllegalEncoding = true;
        	IsUnknownEncoding = true;
        	UnicodeDetected = false;
        	CharRecordValue = string.Empty;
        	SourRecordValue = string.Empty;
        	VersRecordValue = string.Empty;
        	Load(filePath);
            return;
        }

    	public bool IsIllegalEncoding { get; private set; }

    	public bool IsUnknownEncoding { get; private set; }

    	public bool UnicodeDetected { get; private set; }

        /// <summary>
        /// Upper-cased HEAD.CHAR value, possibly replaced by AdjustCharByVersion; empty when no
        /// CHAR line was found.
        /// </summary>
        public string CharRecordValue { get; set; }

        public string SourRecordValue { get; private set; }

        public string VersRecordValue { get; private set; }

        public string FilePath { get; private set; }

    	public Encoding FileEncoding { get; set; }

        public override string ToString()
        {
            return $"Char={CharRecordValue}, Encoding={FileEncoding.EncodingName}, Sour={SourRecordValue}, Vers={VersRecordValue}";
        }

        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(FilePath))]
        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(FileEncoding))]
        private void Load(string filePath)
        {
        	FilePath = filePath;
        	FileEncoding = GetEncoding(filePath);
            if (UnicodeDetected) 
                log.Info("Unicode detected");
        	// A missing CHAR maps through the default case, but only "not found" is logged for it,
        	// not "unrecognized".
        	if (CharRecordValue.Length == 0)
        		log.Error("CHAR record not found");
        	else if (IsUnknownEncoding)
        		log.Error("Unrecognized CHAR value '{0}'", CharRecordValue);
        	// The flag stays set for every value except ANSEL, ASCII, UTF-8 and UNICODE; "ANSI",
        	// for example, gets a Windows code page but is still logged as not valid.
        	if (IsIllegalEncoding) 
                log.Error("CHAR value '{0}' is not a valid GEDCOM value", CharRecordValue);
        	log.Info("Using encoding {0} ({1})", FileEncoding.EncodingName, FileEncoding.HeaderName);
            return;
        }

        private Encoding GetEncoding(string filePath)
        {
        	Encoding? encoding = GetEncodingFromUnicode(filePath);
        	// Without a BOM, the HEAD lines are read with Encoding.Default, whatever CHAR later
        	// says.
        	GetPreviewValues(filePath, encoding ?? Encoding.Default);
        	if (encoding == null)
        		encoding = GetEncodingFromCharRecordValue(CharRecordValue);
        	else
        		GetEncodingFromCharRecordValue(CharRecordValue);
        	return encoding;
        }

        private Encoding? GetEncodingFromUnicode(string filePath)
        {
        	Encoding? result = null;
        	using (FileStream filestream = File.OpenRead(filePath))
        	{
        		var r = new byte[4];
        		// A file shorter than four bytes is treated as having no BOM.
        		if (filestream.Read(r, 0, 4) == 4)
        			result = ByteOrderMark.GetEncodingFromBom(r, result);
        	}
        	UnicodeDetected = result != null;
        	return result;
        }

        private Encoding GetEncodingFromCharRecordValue(string value)
        {
        	// Hyphens are removed and underscores become spaces, so "UTF-8" matches "UTF8" and
        	// "IBM_WINDOWS" matches "IBM WINDOWS". The match is case-sensitive, which is why the
        	// caller upper-cases the value first.
        	if (value.Length > 0)
        		value = value.Replace("-", string.Empty);
        	if (value.Length > 0)
        		value = value.Replace('_', ' ');
        	// Only the default case sets this again. IsIllegalEncoding is only ever cleared here,
        	// never set back to true.
        	IsUnknownEncoding = false;
            Encoding result;
            switch (value)
            {
        		case "ANSEL":
        			IsIllegalEncoding = false;
        			result = new AnselEncoding();
        			break;
        		case "ANSI":
        		case "WINDOWS":
        		case "ISO8859":
        		case "IBM WINDOWS":
        		case "CP1252":
        		case "LATIN1":
        		case "ISO88591":
        			result = GetEncoding(kCodepageWesternEuropeanWindows);
        			break;
        		case "ASCII":
        			IsIllegalEncoding = false;
        			result = GetEncoding(kCodepageWesternEuropeanWindows);
        			break;
        		case "CP1250":
        			result = GetEncoding(kCodepageCentealEuropeanWindows);
        			break;
        		case "CP1251":
        			result = GetEncoding(kCodepageCyrillicWindows);
        			break;
        		case "IBMPC":
        		case "IBM":
        		case "OEM":
        			result = GetEncoding(kCodepageIbmOemUnitedStates);
        			break;
        		case "MACINTOSH":
        			result = GetEncoding(kCodepageWesternEuropeanMac);
        			break;
        		case "MSDOS":
        		case "IBMDOS":
        			result = GetEncoding(kCodepageWesternEuropeanDOS);
        			break;
        		case "UTF8":
        			IsIllegalEncoding = false;
        			result = Encoding.UTF8;
        			break;
        		case "UNICODE":
        			IsIllegalEncoding = false;
        			result = Encoding.Unicode;
        			break;
        		default:
        			IsUnknownEncoding = true;
        			// Unknown values fall back to the Western European Windows code page.
        			result = GetEncoding(kCodepageWesternEuropeanWindows);
        			break;
        	}
            return result;
        }

    	private static Encoding GetEncoding(int codepage)
        {
        	// If the platform has no encoding registered for this code page, the call throws and
        	// Encoding.Default is returned instead.
        	try { return Encoding.GetEncoding(codepage); }
        	catch (Exception error)
            {
        		log.Error($"Error attempting to create codepage {codepage} Encoding: {error.Message}");
        		log.Info($"Substituting " + Encoding.Default.WebName);
        	}
        	return Encoding.Default;
        }

        /// <summary>
        /// Skips lines until a level-0 HEAD appears, then reads its sub-lines until the next
        /// level-0 line. A different level-0 line before HEAD ends the scan and causes the "no
        /// HEAD" exception.
        /// </summary>
        private void GetPreviewValues(string filePath, Encoding encoding)
        {
        	bool bHead = false;
        	bool charFound = !CharRecordValue.IsNullOrEmpty();
        	log.Info("Starting GEDCOM preview");
        	using (var reader = new GedcomPreviewReader(filePath, encoding))
            {
        		reader.MaxErrors = 6;
        		GedLine? line = null;
        		string value = "";
        		while ((line = reader.ReadLine()) != null)
                {
        			// The reader counts errors while it reads ahead, so the limit can be reached
        			// even though it still returned this line.
        			if (reader.Errors >= 6)
                        throw new InvalidDataException("Invalid file format: too many errors in HEAD during preview");
        			if (bHead)
                    {
        				// Remembers the latest level-1 tag, so a level-2 VERS can be assigned to
        				// either CHAR or SOUR.
        				if (line.Level == 1)
        					value = line.Name;
        				if (!charFound && line.Level == 1 && line.Name == kCharElement)
        				{
        					log.Info($"Line {line.LineNumber:N0}: HEAD.CHAR record value = '{line.Value}'");
        					CharRecordValue = line.Value.ToUpper();
        					charFound = true;
        					continue;
        				}
        				if (line.Level == 2 && value == kCharElement && line.Name == kVersElement)
        				{
        					log.Info($"Line {line.LineNumber:N0}: HEAD.CHAR.VERS value = '{line.Value}'");
        					// CHAR.VERS can replace the CHAR value; see AdjustCharByVersion.
        					CharRecordValue = AdjustCharByVersion(line.Value);
        					continue;
        				}
        				if (line.Level == 1 && line.Name == kSourceElement)
        				{
        					SourRecordValue = line.Value;
        					log.Info($"Line {line.LineNumber:N0}: HEAD.SOUR value = '{SourRecordValue}'");
        					continue;
        				}
        				if (line.Level == 2 && value == kSourceElement && line.Name == kVersElement)
        				{
        					VersRecordValue = line.Value;
        					log.Info($"Line {line.LineNumber:N0}: HEAD.SOUR.VERS value = '{VersRecordValue}'");
        					continue;
        				}
        				// Other HEAD sub-lines are ignored; the next level-0 line ends the scan.
        				if (line.Level != 0) continue;
        				break;
        			}
        			if (line.Level == 0 && line.Name == "HEAD")
                    {
        				bHead = true;
        				continue;
        			}
        			if (line.Level != 0) continue;
        			break;
        		}
        	}
        	if (!bHead)
                throw new InvalidDataException("Invalid file format: no HEAD record");
            return;
        }

        private string AdjustCharByVersion(string value)
        {
        	// Only CHAR "ASCII" with VERS "MacOS ROMAN", compared case-insensitively, is changed;
        	// any other pair keeps CharRecordValue.
        	if (CharRecordValue == "ASCII" && value.EqualsIgnoreCase("MacOS ROMAN"))
        		return "MACINTOSH";
        	return CharRecordValue;
        }
    }
}
