/*
 * A properties-panel button that lets the user choose a person from the database picklist and
 * stores that person's ID in the property named by the button's "target" attribute. The
 * constructor requires the target; Click returns silently when the sender is not a control or no
 * picklist is loaded.
 */
using CalnoVia.Properties;
using CalnoVia.PropertyControls;
using CalnoVia.Utility;
using CalnoVia.WinForms;
using System.Windows.Forms;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class SubjectHandler : IPropertyButtonHandler
    {
        public SubjectHandler(PropertiesContext propertiesContext, PropertyDefinitionButton pdButton)
        {
            _pc = propertiesContext;
            _targetId = pdButton.Attributes["target"];

            if (string.IsNullOrEmpty(_targetId))
            {
                // Construction fails when the target is missing, so Click can always rely on a
                // key.
                throw new InitializationException("target attribute not set properly in SubjectHandler");
            }
        }

        public Task ClickAsync(object sender)
        {
            return Task.CompletedTask;
        }

        public void Click(object? sender)
        {
            if (sender is not Control control)
            {
                return;
            }

            if (Database.Picklist == null)
            {
                return;
            }

            var owner = control.GetOwnerForm();

            using var form = new FormPicklist();

            form.Initialize(_pc, Database.Picklist);
            // Unlike the ID handler, this always passes an owner, since the sender was required to
            // be a Control.
            _ = form.ShowDialog(owner);

            if (form.DialogResult == DialogResult.OK)
            {
                if (_pc.PropertiesControl is PropertiesControl psc)
                {
                    psc.SetPropertyValue(_targetId, form.SelectedId.ToString());
                }
            }
        }

        private readonly PropertiesContext _pc;
        private readonly string? _targetId;
    }
}
