namespace CalnoVia.Utility;

/// <summary>
/// The folder-set lookups on top of the search list in FileHierarchy.cs: files by name or
/// extension across all folders, and the same search list for a subfolder.
/// </summary>
public sealed partial class FolderSet
{
	/// <summary>
	/// The first existing file of that name in search order, or empty.
	/// </summary>
	public string GetFilePath(string filename)
	{
		return GetPath(filename);
	}

	/// <summary>
	/// Every existing file of that name, in search order.
	/// </summary>
	public List<string> GetFilePaths(string filename)
	{
		var paths = new List<string>();
		ForAllFiles(filename, path =>
		{
			paths.Add(path);
			return false;
		});
		return paths;
	}

	/// <summary>
	/// Files with the extension ("txt" or ".txt") in all folders.
	/// </summary>
	public List<string> GetFilePathsByExtension(string extension)
	{
		return GetPathsByExtension(extension.TrimStart('.'));
	}

	/// <summary>
	/// A set of each folder's subfolder of that name, in the same order. With existingOnly, a
	/// subfolder that does not exist is left out; otherwise every path is kept.
	/// </summary>
	public FolderSet NewFolderSetForSubFolder(string subFolderName, bool existingOnly)
	{
		var set = new FolderSet();
		foreach (string folder in folders)
		{
			string path = Path.Combine(folder, subFolderName);
			if (existingOnly)
				set.AddFolderAtBottom(path);
			else
				set.folders.Add(path);
		}
		return set;
	}

	/// <summary>
	/// The first existing subfolder of that name in search order, or empty.
	/// </summary>
	public string GetSubFolder(string subFolderName)
	{
		foreach (string folder in folders)
		{
			string path = Path.Combine(folder, subFolderName);
			if (Directory.Exists(path))
				return path;
		}
		return string.Empty;
	}

	/// <summary>
	/// The subfolders (matching the pattern; empty means all) of every folder in search order.
	/// With uniqueNames a name already found in an earlier folder is skipped.
	/// </summary>
	public List<string> GetSubFolders(bool uniqueNames, string pattern)
	{
		var result = new List<string>();
		var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		foreach (string folder in folders)
		{
			if (!Directory.Exists(folder))
				continue;
			foreach (string path in Directory.GetDirectories(folder, pattern.Length == 0 ? "*" : pattern))
			{
				if (!uniqueNames || names.Add(Path.GetFileName(path)))
					result.Add(path);
			}
		}
		return result;
	}
}
