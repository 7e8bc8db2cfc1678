/*
 * Tracks a string and raises Changed only when SetValue gets a value that differs under the chosen
 * StringComparison, current culture by default.
 */
namespace CalnoVia.Utility;

public class StringChange
{
    public StringChange() : this(null)
    {
    }
    public StringChange(string initialValue)
    {
        CurrentValue = initialValue;
    }
    #region Events
    public event System.EventHandler<StringChangedEventArgs> Changed;
    #endregion Events

    #region Public Properties
    public string CurrentValue { get; private set; }
    #endregion Public Properties

    #region Public Methods/Functions
    public void SetValue(string value)
    {
        SetValue(value, System.StringComparison.CurrentCulture);
    }
    public void SetValue(string value, System.StringComparison comparisonType)
    {
        // string.Equals treats two nulls as equal and null against any string as different, so
        // setting null raises Changed only when a non-null value was held.
        if (!string.Equals(value, CurrentValue, comparisonType))
        {
            try
            {
                RaiseChanged(value);
            }
            finally
            {
                CurrentValue = value;
            }
        }
    }
    #endregion Public Methods/Functions

    #region Private Methods/Functions
    private void RaiseChanged(string newValue)
    {
        // Runs before CurrentValue is updated, so CurrentValue inside a handler still equals
        // PreviousValue. The finally in SetValue stores the new value even if a handler throws.
        Changed?.Invoke(this, new StringChangedEventArgs(this.CurrentValue, newValue));
    }
    #endregion Private Methods/Functions
}   // class StringChange

public class StringChangedEventArgs
{
    public StringChangedEventArgs(string previousValue, string value)
    {
        PreviousValue = previousValue;
        Value = value;
    }

    #region Public Types
    public string PreviousValue { get; }
    public string Value { get; }
    #endregion Public Types
}
