/*
 * A properties-panel button that lets the user choose a person from the database picklist and
 * writes the choice back into the panel. The button definition's "target" attribute names the
 * property that receives the chosen ID, and its optional "title" attribute names the property that
 * receives that person's formatted name. Click shows the dialog, and on OK ApplyChoiceToItem
 * updates the panel.
 */
using CalnoVia.Properties;
using CalnoVia.WinForms;
using System.Windows.Forms;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class PersonIdHandler : IPropertyButtonHandler
    {
        public PersonIdHandler(PropertiesContext propertiesContext, PropertyDefinitionButton pdButton)
        {
            _pc = propertiesContext;
            _targetKey = pdButton.Attributes["target"];
            _titleKey = pdButton.Attributes["title"];
        }

        /// <summary>
        /// Completes at once without doing anything.
        /// </summary>
        public Task ClickAsync(object sender)
        {
            return Task.CompletedTask;
        }

        public void Click(object? sender)
        {
            // The dialog is owned by the sender's form when one can be found; otherwise it is
            // shown without an owner.
            var owner = (sender is Control control) ? control.GetOwnerForm() : null;

            if (Database.Picklist != null)
            {
                using var form = new FormPicklist();
                form.Initialize(_pc, Database.Picklist);

                if (owner != null)
                {
                    _ = form.ShowDialog(owner);
                }
                else
                {
                    _ = form.ShowDialog();
                }

                if (form.DialogResult == DialogResult.OK)
                {
                    ApplyChoiceToItem(form.SelectedId);
                }
            }
        }

        /// <summary>
        /// Does nothing when no target key was configured or the context's control is not a
        /// PropertiesControl; the title is set to an empty string when the ID matches no person.
        /// </summary>
        private void ApplyChoiceToItem(int id)
        {
            if (!string.IsNullOrEmpty(_targetKey))
            {
                if (_pc.PropertiesControl is PropertyControls.PropertiesControl psc)
                {
                    psc.SetPropertyValue(_targetKey, id.ToString());

                    if (!string.IsNullOrEmpty(_titleKey))
                    {
                        string title = string.Empty;

                        if (Database.People.TryGetItem(id, out var p))
                        {
                            title = p.Name.Format();
                        }

                        psc.SetPropertyValue(_titleKey, title);
                    }
                }
            }
        }

        /// <summary>
        /// Context whose PropertiesControl receives the chosen values.
        /// </summary>
        private readonly PropertiesContext _pc;
        private readonly string? _targetKey;
        private readonly string? _titleKey;
    }
}
