using System;
using System.IO;

using log4net.Appender;
using log4net.Core;

namespace CalnoVia.Logger
{
    /// <summary>Enables multi generation file retension.</summary>
    /// AppendToFile=false recommended.<br />
    /// FileName="path/file.log" example.<br />
    /// Each roll renames file.log to file-1.log, file-1.log to file-2.log, and so on.<br />
    /// When Generations is 4, file-4.log is deleted instead of renamed.<br />
    /// However, File property, in example, remains file.log.<br />
    public class RollingAppender : FileAppender
    {
        #region Properties    
        /// <summary>
        /// Number of numbered files kept beside the current one; zero or less throws.
        /// </summary>
        public int Generations 
        { 
            get { return generations; } 
            set 
            {   // Parameter validation.
                if (value <= 0) 
                    throw new ArgumentException(string.Format("{0} ({1}) must be greater than zero", "Generations", value));
                generations = value;
            } 
        }
        private int generations;
        #endregion

        #region Setup
        /// <summary>Zero constructor defaults Generations to 4.</summary>
        public RollingAppender()
        {
            Generations = 4;
        }

        /// <summary>This method allows specifying process id for unique files per process.</summary>
        protected override void OpenFile(String fileName, bool append)
        {
            try
            {
                base.OpenFile(fileName, append);
            }
            catch (LogException) 
            {   // Default assumes fileName (path/file.log) is from another process.
                // The fallback file starts empty, so nothing is rolled until Generations is raised
                // again.
                Generations = 1;   // Go minimal until fileName (path/file-pid) has something to roll.
                // Example: process 567 writing "Logs\Log.log" switches to "Logs\Log-p567.log", and
                // later rolls use that name.
                File = GetFilePathWithProcessId(fileName);
                // A second failure here is not caught and reaches the caller.
                base.OpenFile(File, append);
            }
        }

        /// <returns>Original filename with process id added before filename extension.</returns>
        private static string GetFilePathWithProcessId(string fileName)
        {   // Example: "...\Logs\Log.log" becomes "...\Logs\Log-p567.log"
            string? OutDirectory = Path.GetDirectoryName(fileName);
            string OldName = Path.GetFileNameWithoutExtension(fileName);
            string OldExtension = Path.GetExtension(fileName);
            int ProcessId = Environment.ProcessId;
            return Path.Combine(OutDirectory!, $"{OldName}-p{ProcessId}{OldExtension}");
        }

        protected override void SafeOpenFile(string fileName, bool append)
        {
            base.SafeOpenFile(fileName, append);
        }

        #endregion

        #region Set Log File
        
        /// <summary>Closes, renames, and reopens file handle.</summary>
        public void RollLogFile()
        {   // Logging has not yet started.
            // Empty until a file has been opened, so there is nothing to close or rename.
            if (string.IsNullOrEmpty(File))
                return;
            // The file must be closed first, since an open handle can stop it being renamed.
            base.CloseFile(); // Closes the current file.
            ManageFiles(); // Manages the retention of files.
            // Opens with append false, so the new current file starts empty.
            SafeOpenFile(File, false); // Opens a new log file handle.
        }
        
        //Operation: Assume current file (currFile-0) is: Generations: 4; BaseFolderName: ..; BaseFileName: LogFile 
        //1) Delete file "...\\LogFile-4.log".
        //2) Rename "...\\LogFile-3.log" to name "...\\LogFile-4.log". 
        //3) Rename "...\\LogFile-2.log" to name "...\\LogFile-3.log". 
        //4) Rename "...\\LogFile-1.log" to name "...\\LogFile-2.log". 
        //5) Rename currFile "...\\LogFile.log" to name "...\\LogFile-1.log".
        private void ManageFiles()
        {   // Nothing to roll with a single generation.
            // With one generation the current file is neither renamed nor deleted; reopening
            // without append empties it.
            if (this.Generations < 2)
                return;
            // Get the base file name for generations. It must have length.
            string BaseFileName = Path.GetFileNameWithoutExtension(File);
            if (string.IsNullOrEmpty(BaseFileName))
                return;
            // Get the base folder from the existing file path directory.
            var BaseFolderName = Path.GetDirectoryName(File);
            if (string.IsNullOrEmpty(BaseFolderName))
                return;
            // Delete and rename all generations.
            DeleteFile(BaseFolderName, BaseFileName, this.Generations);
            // Runs from the oldest down so each rename targets a name already freed; with 4 it
            // moves 3 to 4, 2 to 3, 1 to 2 and 0 to 1.
            for (int i = this.Generations; i > 0; i--)
                RenameFile(BaseFolderName, BaseFileName, i - 1, i);
        }

        // Delete the oldest generation file.
        private static void DeleteFile(string baseFolderName, string baseFileName, int generation)
        {
            string fileName = GetFileName(baseFolderName, baseFileName, generation);
            if (System.IO.File.Exists(fileName))
                System.IO.File.Delete(fileName);
        }

        private static void RenameFile(string baseFolderName, string baseFileName, int oldGeneration, int newGeneration)
        {   // Rename LogFile-oldGeneration.log to LogFile-newGeneration.log; generation 0 is LogFile.log.
            string oldFileName = GetFileName(baseFolderName, baseFileName, oldGeneration);
            string newFileName = GetFileName(baseFolderName, baseFileName, newGeneration);
            // A missing generation is skipped, so gaps in the numbers do not stop the roll.
            if (System.IO.File.Exists(oldFileName))
                System.IO.File.Move(oldFileName, newFileName);
        }
        
        // If generation is zero return LogFile.log, else (generation is postive) return LogFile-int.log
        private static string GetFileName(string baseFolderName, string baseFileName, int generation)
        {
            string FileNameWithNoExtension;
            if (generation == 0)
                FileNameWithNoExtension = baseFileName;
            else
                FileNameWithNoExtension = baseFileName + "-" + generation;
            // Always uses ".log", whatever the extension of File, so only files ending in .log
            // take part in the roll.
            return Path.Combine(baseFolderName, FileNameWithNoExtension + ".log");
        }

        #endregion
    }
}
