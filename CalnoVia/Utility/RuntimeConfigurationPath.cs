/*
 * Works out a base folder for runtime files from where the program runs. If the application
 * directory contains bin\Debug\ or bin\Release\, it is cut back to end there and counts as a
 * development location. The development subfolder is then taken two levels up, beside the bin
 * folder. Any other location is public, and the public subfolder is appended to the application
 * directory. A rooted development subfolder replaces the base in every location, and GetPath,
 * Subfolder and HasSubfolder build on the result.
 */
using System;

using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

namespace CalnoVia.Utility
{
    public sealed class RuntimeConfigurationPath
    {
        public bool IsDebugLocation { get; private set; }
        public bool IsReleaseLocation { get; private set; }
        public bool IsPublicLocation { get; private set; }

        public string BaseDirectory { get; private set; }
        public string LocationName
        {
            get {
                return IsPublicLocation
                    ? "Public"
                    : IsDebugLocation
                        ? "Debug"
                        : "Release";
            }
        }
        public RuntimeConfigurationPath()
        {
            // With empty subfolders, BaseDirectory ends as the project folder in development and
            // as the application folder otherwise.
            Init(string.Empty, string.Empty);
        }
        public RuntimeConfigurationPath(string developmentSubFolder)
        {
            Init(developmentSubFolder, developmentSubFolder);
        }

        public RuntimeConfigurationPath(string developmentSubFolder, string publicSubFolder)
        {
            Init(developmentSubFolder, publicSubFolder);
        }
        [MemberNotNull(nameof(BaseDirectory))]
        private void Init(string developmentSubFolder, string publicSubFolder)
        {
            BaseDirectory = DirectoryUtility.QualifyPath(AppDomain.CurrentDomain.BaseDirectory);
            BaseDirectory = MoveUpToDebugOrRelease(BaseDirectory);
            // Example: C:\Proj\bin\Debug\net8.0\ is first cut to C:\Proj\bin\Debug\, which ends
            // with \bin\Debug\, so this is a debug location.
            IsDebugLocation = BaseDirectory.EndsWith(@"\bin\Debug\");
            if(!IsDebugLocation) {
                IsReleaseLocation = BaseDirectory.EndsWith(@"\bin\Release\");
            }
            IsPublicLocation = !IsDebugLocation && !IsReleaseLocation;//otherwise its neither debug or release

            if(Path.IsPathRooted(developmentSubFolder)) {
                BaseDirectory = AddSeparatorToPath(developmentSubFolder);
            } else if(!IsPublicLocation) {
                // Example: C:\Proj\bin\Debug\ with subfolder Config gives
                // C:\Proj\bin\Debug\..\..\Config\, which GetFullPath below turns into
                // C:\Proj\Config\.
                BaseDirectory = BaseDirectory + @"..\..\" + AddSeparatorToPath(developmentSubFolder);
            } else {
                BaseDirectory += AddSeparatorToPath(publicSubFolder);
            }
            BaseDirectory = Path.GetFullPath(BaseDirectory);
        }
        private static string MoveUpToDebugOrRelease(string baseDirectory)
        {
            // The first occurrence is used, so anything after it, such as a framework folder, is
            // cut off. Debug is checked before Release.
            var index = baseDirectory.IndexOf(@"bin\Debug\");
            if(index != -1) {
                return baseDirectory.Substring(0, index + @"bin\Debug\".Length);
            }
            index = baseDirectory.IndexOf(@"bin\Release\");
            if(index != -1) {
                return baseDirectory.Substring(0, index + @"bin\Release\".Length);
            }
            return baseDirectory;
        }

        public string GetPath(string file)
        {
            // Path.GetFullPath: cleans up out/../../in/file.txt.. for rare occasions when developmentFolder="..\..\* parameter was passed.
            return Path.GetFullPath(BaseDirectory + file);
        }
        public string AddSeparatorToPath(string path)
        {
            // Null, empty or already-terminated paths are returned unchanged. Otherwise the
            // alternate separator is appended if the path already contains one, else the platform
            // separator. So on Windows, a/b gives a/b/ and a\b gives a\b\.
            return string.IsNullOrEmpty(path) || path[path.Length - 1] == Path.DirectorySeparatorChar || path[path.Length - 1] == Path.AltDirectorySeparatorChar
                ? path
                : path.Contains(Path.AltDirectorySeparatorChar.ToString())
                    ? path + Path.AltDirectorySeparatorChar
                    : path + Path.DirectorySeparatorChar;
        }
        public string Subfolder(string path)
        {
            // Path.Combine returns path itself when it is rooted, so a rooted argument ignores
            // BaseDirectory.
            return Path.Combine(BaseDirectory, path);
        }
        public bool HasSubfolder(string path)
        {
            return Directory.Exists(Subfolder(path));
        }
        /// <summary>
        /// Returns a folder under the user's Documents named after the entry assembly's product
        /// name, created if missing. With no product name it is Documents itself.
        /// </summary>
        public static string GetUserApplicationFolder()
        {
            //see also System.Windows.Shell.JumpPath.GetCustomDestinationsPath()
            string entryAssemblyLocation = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;

            var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(entryAssemblyLocation);

            return RuntimeConfigurationPath.VerifyFolder(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    fileVersionInfo.ProductName ?? string.Empty
                ));
        }
        public static string VerifyFolder(string folderPath)
        {
            if(!Directory.Exists(folderPath)) {
                Directory.CreateDirectory(folderPath);
            }
            return folderPath;
        }

        public override string ToString()
        {
            return LocationName + " " +BaseDirectory;
        }
    }
}
