/*
 * Supplies a script held in memory under a given name. Its text never changes, so IsCompiled is a
 * plain flag with no change check. On each call GetScript runs the preparer, if any, and records
 * the line where the user's first line ends up.
 */
namespace CalnoVia.Scripting
{
    using CalnoVia.Text;
    using System;

    public sealed class ScriptTextReference : IScriptReference
    {
        #region Public Fields

        public static readonly int KeyLength = 256;

        #endregion Public Fields

        #region Private Fields

        private readonly string script;

        #endregion Private Fields

        #region Public Constructors

        public ScriptTextReference(string script, IScriptPreparer preparer, string name)
        {
            this.script = script;
            IsCompiled = false;
            Preparer = preparer;
            ScriptName = name;
        }

        #endregion Public Constructors

        #region Public Properties

        public bool IsCompiled { get; set; }

        public Type TheType { get; set; }

        public int LineOffset { get; set; }

        public IScriptPreparer Preparer { get; private set; }

        public string ScriptClass { get; set; }

        public string ScriptName { get; private set; }

        #endregion Public Properties

        #region Public Methods

        public string GetScript()
        {
            string preparedScript;
            if (Preparer != null)
            {
                // No class renaming happens before preparing, unlike in ScriptFileReference.
                preparedScript = Preparer.Prepare(script);
                LineOffset = preparedScript.LineThatStartsWith(script.GetFirstLine());
            }
            else
            {
                // Without a preparer the text is returned as given, and LineOffset keeps whatever
                // value it had before.
                preparedScript = script;
            }

            return preparedScript;
        }

        #endregion Public Methods

    }
}
