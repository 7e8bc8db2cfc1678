/*
 * Supplies a script read from a file and tracks whether its compiled form is still current.
 * Reading IsCompiled compares the file's last write time with the stored one. Any difference,
 * including at the first read after construction, clears the flag and records the new time.
 * GetScript reads the file every time. When a preparer is set, it renames the first class to
 * %ClassName%, runs the preparer and records the line offset.
 */
namespace CalnoVia.Scripting
{
    using CalnoVia.Text;
    using System;
    using System.IO;
    using System.Text.RegularExpressions;

    public class ScriptFileReference : IScriptReference
    {
        #region Private Fields

        private bool isCompiled;

        /// <summary>
        /// Matches a line holding only optional whitespace, then class and a name; the leading
        /// whitespace is part of the match, so the replacement drops it.
        /// </summary>
        private static Regex classNameReplace = new Regex(@"^\s*class\s+([a-z0-9_]*)\b", RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
        #endregion Private Fields

        #region Public Constructors

        public ScriptFileReference(string filePath, IScriptPreparer preparer)
        {
            FilePath = filePath;
            IsCompiled = false;
            Preparer = preparer;
        }

        #endregion Public Constructors

        #region Public Properties

        public string FilePath { get; private set; }

        public DateTime FileDateTime { get; private set; }

        /// <summary>
        /// The getter has a side effect: a true set before the first read still reads as false,
        /// because the stored time starts at its default value.
        /// </summary>
        public bool IsCompiled
        {
            get => IsCompiledAndNotChanged();
            set => isCompiled = value;
        }

        public Type TheType { get; set; }

        public int LineOffset { get; set; }

        public string ScriptClass { get; set; }

        public string ScriptName => FilePath;

        public IScriptPreparer Preparer { get; private set; }

        #endregion Public Properties

        #region Public Methods

        public string GetScript()
        {
            string script;
            try
            {
                using (var sr = new StreamReader(FilePath))
                {
                    var rawScript = sr.ReadToEnd();
                    if (Preparer != null)
                    {
                        rawScript = ReplaceClassName(rawScript);

                        script = Preparer.Prepare(rawScript);
                        // LineOffset is the line of the prepared script that begins with the raw
                        // script's first line; ScriptCompile uses it to map error lines back.
                        LineOffset = script.LineThatStartsWith(rawScript.GetFirstLine());
                    }
                    else
                    {
                        script = rawScript;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read or prepare failure is rethrown with the file path, keeping the first
                // exception as the inner one.
                throw new Exception($"Error reading script from '{FilePath}'", ex);
            }

            return script;
        }

        #endregion Public Methods

        #region Private Methods

        private string ReplaceClassName(string script)
        {
            // Text that already holds %ClassName% is left alone; otherwise only the first match
            // changes, e.g. '  class Report : Base' becomes 'class %ClassName% : Base'.
            if (script.IndexOf("%ClassName%") != -1)
            {
                return script;
            }

            return classNameReplace.Replace(script, "class %ClassName%", 1);
        }

        private bool IsCompiledAndNotChanged()
        {
            if (UpdateFileDateTime())
            {
                isCompiled = false;
            }

            return isCompiled;
        }

        private bool UpdateFileDateTime()
        {
            var fileDateTime = File.GetLastWriteTime(FilePath);
            if (fileDateTime != FileDateTime)
            {
                FileDateTime = fileDateTime;
                return true;
            }

            return false;
        }

        #endregion Private Methods
    }
}
