/*
 * Holds the last value seen and raises Changed, with old and new value, only when SetValue gets a
 * value whose CompareTo result against it is nonzero.
 */
namespace CalnoVia.Utility;

public class StateChange<T> where T : System.IComparable
{
    public StateChange()
    {
        previousValue = default(T);
    }
    public StateChange(T initialValue)
    {
        previousValue = initialValue;
    }
    #region Events
    public event System.EventHandler<StateChangedEventArgs<T>> Changed;
    #endregion Events

    #region Public Methods/Functions
    public void SetValue(T value)
    {
        if (value.CompareTo(previousValue) != 0)
        {
            try
            {
                RaiseChanged(value);
            }
            finally
            {
                // Set in finally, so a throwing handler still leaves the new value stored.
                // Handlers run before this point and receive the old value as PreviousValue.
                previousValue = value;
            }
        }
    }
    #endregion Public Methods/Functions

    #region Private Methods/Functions
    private void RaiseChanged(T value)
    {
        Changed?.Invoke(this, new StateChangedEventArgs<T>(previousValue, value));
    }
    #endregion Private Methods/Functions

    #region Private Data
    private T previousValue;
    #endregion Private Data
}  // class StateChange

public class StateChangedEventArgs<T>
{
    public StateChangedEventArgs(T previousValue, T value)
    {
        PreviousValue = previousValue;
        Value = value;
    }

    #region Public Types
    public T PreviousValue { get; }
    public T Value { get; }
    #endregion Public Types
}
