/*
 * Turns raw script text into the full source that gets compiled.
 */
namespace CalnoVia.Scripting
{
    public interface IScriptPreparer
    {
        #region Public Methods

        string Prepare(string script);

        #endregion Public Methods
    }
}
