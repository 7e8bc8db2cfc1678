/*
 * Reads a GEDCOM file line by line into a GedDocument tree. Each text line is parsed into one
 * reused GedLine, and each line that parses is handed to the current element's Load, which returns
 * the element that takes the next line. After the last line, the elements still open are finished
 * from the innermost outward, and then the document itself. ProgressChanged is raised from the
 * read loop, and counts of records, errors and warnings are logged whether or not loading fails.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
	/*
	 * https://wiki-en.genealogy.net/GEDCOM
	 * 
	 * https://www.gedcom.org/gedcom.html
	 * 
	 * https://en.wikipedia.org/wiki/GEDCOM
	 */
	[System.Diagnostics.DebuggerDisplay("GedFile {FilePath}")]
	public class GedFile
	{
		private const int kBufferSize = 32768;
		private const string kNumericFormat = "N0";

		private static readonly ILogger log = LogManager.GetLogger("GEDCOM.File");

		public event ProgressChangedEventHandler ProgressChanged;

		private int _lastProgressValue;

		public GedFile(GedDocument gedDocument)
		{
			_gedDocument = gedDocument ?? throw new ArgumentNullException(nameof(gedDocument));
			FilePath = string.Empty;
		}

		public int LineCount { get; private set; }
		public string FilePath
		{
			[DebuggerStepThrough]
			get => _filePath;
			private set => _filePath = value;
		}

		public void Load(string filePath, Encoding fileEncoding, int bufferSize = kBufferSize)
		{
			log.ResetCounts();
			log.Info("Reading GEDCOM file '{0}'", filePath);
			FilePath = filePath;

			GedElement gedElement = _gedDocument;

			CharLineParser clp = new CharLineParser();

			// Files read as ANSEL get Unicode normalization of their values in GedLine.
			GedLine gedFileLine = new GedLine(fileEncoding.BodyName.Equals("ansel"));

			try
			{
				using var lr = new CharLineReader();
				lr.Open(filePath, fileEncoding, bufferSize);

				while (lr.ReadLine())
				{
					clp.LineText(lr);

					if (gedFileLine.Parse(clp))
					{
						gedElement = gedElement.Load(gedFileLine);
					}

					// Checks progress on every 256th line (255, 511, ...), and lines that failed
					// to parse count too.
					if ((gedFileLine.LineNumber & 255) == 255)
					{
						ReportProgress(lr);
					}
				}

				// The elements still open at the end of the file are finished as a following
				// level-0 line would finish them, so a file without TRLR loses no record.
				while (gedElement != _gedDocument)
				{
					GedElement parent = gedElement.Parent;
					gedElement.Loaded();
					gedElement = parent;
				}

				_gedDocument.Loaded();
			}

			catch (Exception ex)
			{
				// Wraps any failure with the line number reached and keeps the original as the
				// inner exception; LineCount is then left unchanged.
				throw new Exception($"Line {gedFileLine.LineNumber:N0}: {ex.Message}", ex);
			}

			finally
			{
				if (gedFileLine.LineLengthErrors > 0)
				{
					log.Warn("{0} records exceeded the GEDCOM maximum line length ({1}); all text was processed", gedFileLine.LineLengthErrors.ToString (kNumericFormat), GedLine.kMaxGedcomLineLength.ToString (kNumericFormat));
				}
				log.Info("Records  " + gedFileLine.LineNumber.ToString (kNumericFormat));
				log.Info("Errors   " + log.ErrorCount.ToString (kNumericFormat));
				log.Info("Warnings " + log.WarnCount.ToString (kNumericFormat) + Environment.NewLine);
			}

			LineCount = gedFileLine.LineNumber;
		}
		private void ReportProgress(CharLineReader reader)
		{
			if (ProgressChanged != null)
			{
				// Gives the percent of the file read, e.g. position 16,384 of 65,536 gives 25. The
				// event fires only when that whole percent changes.
				int progressValue = (int)(reader.FilePosition * 100.0 / reader.FileSize);
				if (progressValue != _lastProgressValue)
				{
					ProgressChanged(this, new ProgressChangedEventArgs(progressValue, null));
					_lastProgressValue = progressValue;
				}
			}
		}

		private readonly GedDocument _gedDocument;
		private string _filePath;
	}
}
