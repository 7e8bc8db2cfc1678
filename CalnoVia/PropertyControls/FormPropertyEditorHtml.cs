/*
 * Uses the TinyMCE editor form as a property text editor: the HTML is exposed as TextValue and the
 * window placement is kept in the properties context. Initialize has to supply the context before
 * the form loads. Load restores a saved placement and FormClosed stores the current one, and only
 * the options constructor attaches those two handlers.
 */
using CalnoVia.HtmlEditor;
using CalnoVia.Properties;
using CalnoVia.Windows;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace CalnoVia.PropertyControls
{
    public class FormPropertyEditorHtml : FormTinyMce, IFormPropertyEditorText
    {
        /// <summary>
        /// Takes default options and attaches no Load or FormClosed handler, so placement is
        /// neither restored nor saved.
        /// </summary>
        public FormPropertyEditorHtml() : base(new TinyMceOptions())
        {

        }

        public FormPropertyEditorHtml(
            TinyMceOptions options)
            : base(options)
        {
            Load += Form_Load;
            FormClosed += Form_FormClosed;
        }

        #region IFormPropertyEditorText

        /// <summary>
        /// Reads and writes the editor's HtmlText directly.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string TextValue
        {
            get
            {
                return HtmlText;
            }
            set
            {
                HtmlText = value;
            }
        }

        /// <summary>
        /// Requires Initialize to have set the context.
        /// </summary>
        public string TitleFormat
        {
            get
            {
                HavePropertiesContext();
                return _pc.GetName("ui.text-editor-title");
            }
        }

        private PropertiesContext? _pc;
        /// <summary>
        /// Lets the compiler treat _pc as non-null after this call.
        /// </summary>
        [MemberNotNull(nameof(_pc))]
        private void HavePropertiesContext()
        {
            if (_pc is null)
            {
                throw new ArgumentNullException("_pc");
            }
        }

        /// <summary>
        /// Only the context is kept; the definition is not stored.
        /// </summary>
        public void Initialize(
            PropertiesContext propertiesContext,
            PropertyDefinition propertyDefinition)
        {
            _pc = propertiesContext;
        }

        #endregion

        #region Form Events

        private void Form_FormClosed(object? sender, FormClosedEventArgs e)
        {
            ArgumentNullException.ThrowIfNull(_pc, nameof(_pc));
            if (sender is not FormPropertyEditorHtml form)
            {
                return;
            }
            // The placement is saved back to the context, so the next editor opened with this
            // context restores it.
            _pc.HtmlEditorWindowPlacement = WindowPlacement.GetPlacement(form);
        }

        private void Form_Load(object? sender, EventArgs e)
        {
            if (sender is not FormPropertyEditorHtml form)
            {
                return;
            }
            ArgumentNullException.ThrowIfNull(_pc, nameof(_pc));
            // The placement is applied only when one was saved earlier; afterward EnsureVisible
            // checks the window against the screen.
            if (!string.IsNullOrEmpty(_pc.HtmlEditorWindowPlacement))
            {
                WindowPlacement.SetPlacement(form, _pc.HtmlEditorWindowPlacement);
                WindowVisible.EnsureVisible(form, 50, 50);
            }
        }

        #endregion
    }
}
