using System.Threading.Tasks;

namespace CalnoVia.Properties
{
    public interface IPropertyButtonHandler
    {
        /// <summary>
        /// Default interface bodies do nothing, so implementers override only the click style they
        /// use.
        /// </summary>
        void Click(object sender)
        {
        }

        /// <summary>
        /// Default completes synchronously, letting callers always await it.
        /// </summary>
        Task ClickAsync(object sender)
        {
            return Task.CompletedTask;
        }
    }
}
