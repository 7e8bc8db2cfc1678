/*
 * Describes one script source: GetScript yields its text, and the compile flag, resulting type,
 * class name and line offset are kept alongside it for ScriptCompile to fill in.
 */
namespace CalnoVia.Scripting
{
    using System;

    public interface IScriptReference
    {
        #region Public Properties

        bool IsCompiled { get; set; }

        Type TheType { get; set; }

        int LineOffset { get; set; }

        string ScriptClass { get; set; }

        string ScriptName { get; }

        IScriptPreparer Preparer { get; }

        #endregion Public Properties

        #region Public Methods

        string GetScript();

        #endregion Public Methods
    }
}
