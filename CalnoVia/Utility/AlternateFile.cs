/*
 * Resolves a file path and, when an alternate folder is configured, swaps in a same-named file
 * from it. GetFilePathAndSource roots a relative path under RelativeToFolder and requires that
 * file to exist. Only then does it search the alternate folder: first directly, then under a
 * subfolder named after a directory segment of the original path. Images are matched by base name
 * across several extensions, other files by exact name. The returned flag is true only when an
 * alternate is chosen; failures give an empty path and false.
 */
using System.Collections.Frozen;
using CalnoVia.Text;

namespace CalnoVia.Utility;

public class AlternateFile : IAlternateFile
{
	readonly static ILogger log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod());

	/// <summary>
	/// Tried in this order, so an alternate .jpg wins over a .png or .gif with the same base name.
	/// </summary>
	static readonly string[] _extensions = [".jpg", ".png", ".gif"];
	/// <summary>
	/// Matching ignores case, so an original named PHOTO.PNG still counts as an image.
	/// </summary>
	static readonly FrozenSet<string> _imageSet = new HashSet<string>(_extensions, StringComparer.InvariantCultureIgnoreCase).ToFrozenSet();
	static readonly char[] _separators = [ '\\', '/' ];

	public AlternateFile(string alternateFolder, string relativeToFolder)
	{
		Folder = VerifyFolder(alternateFolder);
		RelativeToFolder = VerifyFolder(relativeToFolder);
	}

	/// <summary>
	/// Null, empty or missing folders become the empty string. For Folder that turns alternates
	/// off; for RelativeToFolder, Path.Combine then leaves relative paths as given.
	/// </summary>
	static string VerifyFolder(string folderPath)
	{
		if (!String.IsNullOrEmpty(folderPath))
		{
			if (Directory.Exists(folderPath))
			{
				return folderPath;
			}
			log.Warn("Folder '{0}' not found", folderPath);
		}
		return string.Empty;
	}

	public string GetFilePath(string filePath)
	{
		return GetFilePathAndSource(filePath).Item1;
	}

	public (string, bool) GetFilePathAndSource(string filePath)
	{
		string fullPath = filePath;

		// A malformed path can throw ArgumentException here; it is logged and reported as an empty
		// path with false.
		try
		{
			if (!Path.IsPathRooted(fullPath))
			{
				fullPath = Path.Combine(RelativeToFolder, filePath);
			}
		}
		catch (ArgumentException)
		{
			log.Error("Invalid filepath '{0}'", filePath);
			return (string.Empty, false);
		}

		if (!File.Exists(fullPath))
		{
			// The flag only silences the warning; the result is the same either way.
			if (!IgnoreMissingFileErrors)
			{
				log.Warn("File not found loading '{0}'", filePath);
			}
			return (string.Empty, false);
		}
		if (!String.IsNullOrEmpty(Folder))
		{
			return ApplyAlternateFolder(fullPath);
		}

		return (fullPath, false);
	}

	private (string, bool) ApplyAlternateFolder(string filePath)
	{
		var ext = Path.GetExtension(filePath);
		return _imageSet.Contains(ext)
			? ApplyAlternateFolderForImageFile(filePath)
			: ApplyAlternateFolderForOtherFile(filePath);
	}

	private (string, bool) ApplyAlternateFolderForImageFile(string filePath)
	{
		string fileName = Path.GetFileNameWithoutExtension(filePath);
		bool isFromRelative = false;

		// A direct hit in Folder takes priority over any subfolder match.
		string path = GetAlternateImageFile(Folder, fileName);
		if (!String.IsNullOrEmpty(path))
			return (path, true);

		// See if it's an alternate subfolder
		path = GetRelativePath(FileUtility.GetDirectoryName(filePath), fileName);
		if (!String.IsNullOrEmpty(path))
		{
			path = GetAlternateImageFile(path, fileName);
			isFromRelative = true;
		}

		// If a matching subfolder holds no candidate, path is empty again and the original file is
		// returned with false.
		return !String.IsNullOrEmpty(path) ? (path, isFromRelative) : (filePath, false);
	}

	private static string GetAlternateImageFile(string alternateFolder, string fileName)
	{
		// No extension was included for checking in the LoadImage method
		string imagePath = Path.Combine(alternateFolder, fileName);
		// Try the different valid extensions.
		for (int e = 0; e < _extensions.Length; e++)
		{
			// Rebuild the original full path to the possible alternate.
			string testPath = imagePath + _extensions[e];
			if (File.Exists(testPath))
			{
				// If an alternate file exists in this folder, return that path instead
				return testPath;
			}
		}
		return string.Empty;
	}

	private (string, bool) ApplyAlternateFolderForOtherFile(string filePath)
	{
		string fileName = Path.GetFileName(filePath);
		bool isFromRelative = false;
		string path = GetAlternateFile(Folder, fileName);
		if (!String.IsNullOrEmpty(path))
			return (path, true);

		// See if it's an alternate subfolder
		path = GetRelativePath(FileUtility.GetDirectoryName(filePath), fileName);
		if (!String.IsNullOrEmpty(path))
		{
			path = GetAlternateFile(path, fileName);
			isFromRelative = true;
		}
		return !String.IsNullOrEmpty(path) ? (path, isFromRelative) : (filePath, false);
	}

	private static string GetAlternateFile(string alternateFolder, string fileNameAndExtension)
	{
		string alternatePathandFilename = Path.Combine(alternateFolder, fileNameAndExtension);
		return !File.Exists(alternatePathandFilename) ? String.Empty : alternatePathandFilename;
	}

	private static int SkipPastDisk(TextParser tp)
	{
		// Steps over a drive prefix such as C:\ so the first segment starts at position 3.
		tp.MoveAhead(3);
		return tp.Position;
	}

	private static int SkipPastHost(TextParser tp)
	{
		// For a UNC path, steps over the two leading backslashes and the host name, so the first
		// segment tested is the share.
		tp.MoveAhead(2);
		tp.MoveTo('\\');
		tp.MoveAhead();
		return tp.Position;
	}

	private string GetRelativePath(string folderPath, string fileName)
	{
		// The added separator makes the last directory end on a separator, so the loop tests it as
		// a segment too.
		folderPath += Path.DirectorySeparatorChar;
		var tp = new TextParser(folderPath);

		int startpos;
		// Only drive-letter, UNC and "/"-rooted paths are accepted; relative paths are logged
		// and give no result. Paths under two characters give no result.
		if (folderPath.Length > 1 && folderPath[1] == ':')  // Disk drive?
		{
			startpos = SkipPastDisk(tp);
		}
		else if (folderPath.Length > 1 && folderPath[0] == '\\' && folderPath[1] == '\\')
		{
			startpos = SkipPastHost(tp);
		}
		else if (folderPath[0] == '/')  // Unix root
		{
			tp.MoveAhead();
			startpos = tp.Position;
		}
		else
		{
			log.Error("Invalid file path '{0}'", Path.Combine(folderPath, fileName));
			return string.Empty;
		}

		// For C:\data\pics the segments tested are data, then pics. If Folder\data exists, the
		// result is Folder combined with data\pics\, the remainder from that segment on, so the
		// outermost match wins.
		while (!tp.EndOfText)
		{
			tp.MoveTo(_separators);
			// An empty segment from a doubled separator is skipped.
			if (tp.Position > startpos)
			{
				var endpos = tp.Position;
				string foldername = tp.Substring(startpos, endpos - startpos);
				if (IsAlternateSubfolder(foldername))
				{
					return Path.Combine(Folder, tp.Substring(startpos));
				}
			}
			tp.MoveAhead();
			startpos = tp.Position;
		}
		return string.Empty;
	}

	private bool IsAlternateSubfolder(string folderName)
	{
		return Directory.Exists(Path.Combine(Folder, folderName));
	}

	public string Folder { get; private set; }

	public string RelativeToFolder { get; private set; }

	public bool IgnoreMissingFileErrors { get; set; }
}
