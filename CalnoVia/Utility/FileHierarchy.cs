using System.Diagnostics;

namespace CalnoVia.Utility;

[DebuggerDisplay("FolderSet, {Count} folders")]
public sealed partial class FolderSet
{
	/// <summary>
	/// Search order is list order: index zero is searched first.
	/// </summary>
	private readonly List<string> folders = new List<string>();

	public FolderSet()
	{
	}

	public FolderSet(string folder)
	{
		// A folder that does not exist is silently skipped, leaving the hierarchy empty.
		AddFolder(folder, 0);
	}

	/// <summary>
	/// Returns a copy, so edits to it do not change the search order.
	/// </summary>
	public List<string> Folders { get { return new List<string>(folders); } }

	// Add at given index, or zero for top. Return true if folder exists
	public bool AddFolder(string folder, int index = 0)
	{
		if (Directory.Exists(folder))
		{
			// Index must be between zero and Count or Insert throws; a folder already present can
			// be added again.
			folders.Insert(index, folder);
			return true;
		}
		return false;
	}

	// Add at bottom
	public bool AddFolderAtBottom(string folder)
	{
		return AddFolder(folder, folders.Count);
	}

	public int Count {  get { return folders.Count; } }

	// Find a file in the hierarchy. First match is returned, or empty string
	public string GetPath(string filename)
	{
		for (int index=0; index < folders.Count; index++)
		{
			string path = Path.Combine(folders[index], filename);
			if (File.Exists(path))
			{
				return path;
			}
		}
		// Empty string means not found, which callers test with Length.
		return String.Empty;
	}

	// Find a file in the hierarchy. First match is returned, or empty string
	public string GetPath(string filename, IEnumerable<string> extensions)
	{
		for (int index=0; index < folders.Count; index++)
		{
			string folder = folders[index];
			// Within each folder the extensions are tried in the given order before the next
			// folder is searched, so folder order wins over extension order.
			foreach (string extension in extensions)
			{
				// Extensions are given without the dot, for example "txt" gives "name.txt".
				string path = Path.Combine(folder, $"{filename}.{extension}");
				if (File.Exists(path))
				{
					return path;
				}
			}
		}
		return String.Empty;
	}

	// Find first file in the hierarchy and return using a delegate
	public void ForFirstFile(string filename, Action<string> callback)
	{
		string path = GetPath(filename);
		if (path.Length > 0)
		{
			callback(path);
		}
	}

	public void ForFirstFile(string filename, IEnumerable<string> extensions, Action<string> callback)
	{
		string path = GetPath(filename, extensions);
		if (path.Length > 0)
		{
			callback(path);
		}
	}

	// As above, but access all files and break if the delegate returns true
	public void ForAllFiles(string filename, Func<string, bool> callback)
	{
		for (int index=0; index < folders.Count; index++)
		{
			string path = Path.Combine(folders[index], filename);
			// The callback runs only for existing files; returning true stops before any later
			// folder.
			if (File.Exists(path) && callback(path))
			{
				break;
			}
		}
	}

	public void ForAllFiles(string filename, IEnumerable<string> extensions, Func<string, bool> callback)
	{
		for (int folderIndex=0; folderIndex < folders.Count; folderIndex++)
		{
			string folder = folders[folderIndex];
			foreach (string extension in extensions)
			{
				string path = Path.Combine(folder, $"{filename}.{extension}");
				if (File.Exists(path) && callback(path))
				{
					return;
				}
			}
		}
	}

	// Return all unique paths for a given extension
	public List<string> GetPathsByExtension(string extension)
	{
		// Keys are full paths, so the same file name in two folders is kept twice; only a folder
		// listed twice is folded into one entry, compared ignoring case.
		Dictionary<string,string> fileDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		extension = "." + extension;
		for (int folderIndex = 0; folderIndex < folders.Count; folderIndex++)
		{
			// A folder that does not exist (a subfolder set keeps them) gives no files.
			if (!Directory.Exists(folders[folderIndex]))
				continue;
			// Directory patterns with a three-letter extension also match longer extensions that
			// begin with it, for example "*.htm" also returns ".html" files.
			foreach (string filePath in Directory.EnumerateFiles(folders[folderIndex], "*" + extension))
			{
				fileDictionary.TryAdd(filePath, filePath);
			}
		}
		return [..fileDictionary.Keys];
	}
}
