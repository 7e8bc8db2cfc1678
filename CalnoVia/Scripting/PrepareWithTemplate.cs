/*
 * Wraps script text in a template file: each Prepare call reads the template, resolved through
 * FolderSet, and substitutes the raw text for every %SCRIPT-CONTENTS% marker.
 */
namespace CalnoVia.Scripting
{
    using CalnoVia.Utility;
    using System.IO;

    public sealed class PrepareWithTemplate : IScriptPreparer
    {
        #region Public Constructors

        public PrepareWithTemplate(FolderSet folderSet, string templateFilePath)
        {
            this.folderSet = folderSet;
            TemplateFilePath = templateFilePath;
        }

        #endregion Public Constructors

        #region Public Properties

        public string TemplateFilePath { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The file is read again on every call, so template edits apply to the next script
        /// prepared; a template without the marker comes back unchanged.
        /// </summary>
        public string Prepare(string rawScriptText) => File.ReadAllText(folderSet.GetFilePath(TemplateFilePath)).Replace(@"%SCRIPT-CONTENTS%", rawScriptText);

        #endregion Public Methods

        #region Private Fields

        private readonly FolderSet folderSet;

        #endregion Private Fields
    }
}
