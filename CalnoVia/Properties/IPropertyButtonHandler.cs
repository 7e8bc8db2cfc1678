using System.Threading.Tasks;

namespace CalnoVia.Properties
{
    public interface IPropertyButtonHandler
    {
        void Click(object sender);

        /// <summary>
        /// Handlers with nothing to do asynchronously complete at once, letting callers always
        /// await it.
        /// </summary>
        Task ClickAsync(object sender);
    }
}
