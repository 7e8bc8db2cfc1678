/*
 * A do-nothing group dialog handler that always allows saving and ignores opening, closing and
 * property value changes.
 */
namespace CalnoVia.Properties
{
    public sealed class GroupDialogHandlerDefault : IGroupDialogHandler
    {
        public bool CanSave()
        {
            return true;
        }

        public void DialogOpen()
        {
        }

        public void PropertyValueChanged(object? sender, PropertyValueChangedEventArgs e)
        {
        }

        public void DialogClose(bool saving)
        {
        }
    }
}
