/*
 * A button handler that does nothing: the constructor keeps neither argument, Click returns at
 * once and ClickAsync returns an already completed task.
 */
namespace CalnoVia.Properties
{
    public class PropertyButtonHandlerDefault : IPropertyButtonHandler
    {
        public PropertyButtonHandlerDefault(PropertiesContext properttesContext, PropertyDefinitionButton pdButton)
        {

        }

        public void Click(object sender)
        {
        }

        public Task ClickAsync(object sender)
        {
            return Task.CompletedTask;
        }
    }
}
