namespace CalnoVia.Utility;

public static class IRelativePathExtensions
{
   /// <summary>
   /// Useful for returning the subfolder of a parent within the project. Returns the relative path of the folder holding a file.
   /// </summary>
   /// <param name="relativePaths"></param>
   /// <param name="filepath"></param>
   /// <returns></returns>
   public static string? GetSubfolder(this IRelativePaths relativePaths, string filepath)
   {
      // The directory is taken first, so the result is the folder's relative path, not the file's.
      var path = FileUtility.GetDirectoryName(filepath);
      return relativePaths.RelativePath(path);
   }
}
