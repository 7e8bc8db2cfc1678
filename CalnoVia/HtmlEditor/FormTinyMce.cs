/*
 * Hosts an HTML editing page, loaded from a template file in SourceFolderPath, inside a WebBrowser
 * control, and passes text in and out through HtmlText. When the page first finishes loading, its
 * elm1 element gets HtmlText. To read the edits back, OK or the save prompt runs the page's
 * getContents script and reads the contents element. Either button sets _doneButtonClicked so that
 * FormClosing skips the unsaved-changes prompt. Colors follow a static shared options event, which
 * Dispose unsubscribes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using CalnoVia.Utility;
using CalnoVia.WinForms;
using CalnoVia.Windows;

namespace CalnoVia.HtmlEditor
{
	public class FormTinyMce : Form
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public FormTinyMce(TinyMceOptions options)
		{
			// Called before InitializeComponent, so it runs before the WebBrowser control is
			// created.
			EmbeddedBrowserVersion.SetVersion(EmbeddedBrowserVersion.Version.IE11);

			// Set class properties from options.
			SourceFolderPath = options.EditorFolderPath;
			SaveChangesText  = options.SaveChangesText;
			InitializeComponent();
			panelOkCloseButtons.Layout += WinFormsExtensions.BottomButtonPanel_Layout;
			if (ApplicationInformation.FormIcon is Icon icon)
			{
				Icon = icon;
			}
			// Set after InitializeComponent so they replace the designer's default button
			// captions.
			buttonCancel.Text = options.CancelButtonText;
			buttonOk.Text = options.OkButtonText;
		
			InitializeBrowser();
			// The form subscribes to a static event, so Dispose must unsubscribe or the event
			// keeps this form reachable.
			FlatCake.FlatOptions.Options.Changed += FlatCake_Changed;
			UpdateFontsAndColors();
		}
		private void FlatCake_Changed(object sender, EventArgs e)
		{
			UpdateFontsAndColors();
		}
		private void UpdateFontsAndColors()
		{
			FlatCake.FlatOptions.Options.SetWindowMode(this);
			this.BackColor = FlatCake.Colors.FlatPaint.FormColor.BackColor(FlatCake.FlatOptions.Options.Mode);
		}

		/// <summary>
		/// The default options leave EditorFolderPath null, so this form logs an error and loads no
		/// page.
		/// </summary>
		public FormTinyMce() : this(new TinyMceOptions()) { }

		/// <summary>
		/// Editable properties.
		/// </summary>
		public string SourceFolderPath { get; private set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string HtmlText { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string SaveChangesText { get; set; }

		#region Model
		private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());

		private const string kHtmlTemplate = "html-edit.htm";

		private bool _doneButtonClicked = false;
		#endregion

		#region BrowserLife
		/// <summary>
		/// Start operation of the embedded browser.
		/// </summary>
		private void InitializeBrowser()
		{
			// With no folder, no page is loaded and no navigation handler is attached.
			if (string.IsNullOrEmpty(SourceFolderPath))
			{
				log.Error("RadTinyMce.{0} is null or empty", nameof(SourceFolderPath));
				return;
			}

			// Load html edit template with initial HTML.
			webBrowser1.DocumentCompleted += InitialDocumentCompleted;
			if (string.IsNullOrEmpty(SourceFolderPath))
			{
				webBrowser1.Url = new Uri("about:blank");
			}
			else
			{
				webBrowser1.Url = new Uri(System.IO.Path.Combine(SourceFolderPath, kHtmlTemplate));
			}

			// Prevent links within document from navigating.
			webBrowser1.Navigating += WebBrowser_Navigating;
		}
		private void InitialDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			// Inner text, not HTML, so markup in HtmlText reaches the page as literal characters.
			webBrowser1.Document.GetElementById("elm1").InnerText = HtmlText;

			// Execute document complete one time only.
			webBrowser1.DocumentCompleted -= InitialDocumentCompleted;
		}

		private string GetHtmlText()
		{
			// The script is expected to leave its result in the contents element; a null inner
			// text yields an empty string.
			webBrowser1.Document.InvokeScript("getContents");
			HtmlElement styleDiv = webBrowser1.Document.GetElementById("contents");
			if (styleDiv.InnerText is string text)
			{
				return text;
			}
			return string.Empty;
		}
		#endregion

		#region Events
		/// <summary>
		/// A null HtmlText never equals the editor text, so even an untouched empty editor prompts.
		/// </summary>
		private void FormClosing_Click(object sender, FormClosingEventArgs e)
		{
			// If done button was clicked, return.
			if (_doneButtonClicked == true) return;

			// If document has not changed, return.
			if (GetHtmlText().Equals(HtmlText)) return;

			// The document has changed and neither the Done or Cancel button was clicked prior to this event.
			MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel;
			// A user close offers only Yes/No; other close reasons also offer Cancel.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				buttons = MessageBoxButtons.YesNo;
			}

			DialogResult result;
			result = MessageBox.Show(this, SaveChangesText, Text, buttons);
			switch (result)
			{
				case DialogResult.Yes:
					HtmlText = GetHtmlText();
					DialogResult = DialogResult.OK;
					break;
				case DialogResult.No:
					DialogResult = DialogResult.Cancel;
					break;
				// Cancel, or any other answer, sets e.Cancel so the form stays open with its
				// edits.
				default:
					e.Cancel = true;
					break;
			}
		}

		private void ButtonOk_Click(object sender, EventArgs e)
		{
			this.HtmlText = GetHtmlText();

			DialogResult = DialogResult.OK;
			// Set before Close so FormClosing returns without prompting.
			_doneButtonClicked = true;
			Close();
		}

		/// <summary>
		/// Leaves HtmlText unchanged, discarding edits.
		/// </summary>
		private void ButtonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			_doneButtonClicked = true;
			Close();
		}

		/// <summary>
		/// Only javascript: URLs may navigate, so the page's script links work but other links stay
		/// on the editor.
		/// </summary>
		private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			// Cancel if the URL is not Java Script.
			e.Cancel = !(e.Url.OriginalString.StartsWith("javascript:"));
		}
		#endregion

		#region Public Lifecycle
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.Panel panelOkCloseButtons;
		private FlatCake.Controls.FlatButton buttonCancel;
		private FlatCake.Controls.FlatButton buttonOk;
		private System.Windows.Forms.WebBrowser webBrowser1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			// Stop event handler subscriptions.
			if (disposing)
			{
				FlatCake.FlatOptions.Options.Changed -= FlatCake_Changed;
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.panelOkCloseButtons = new System.Windows.Forms.Panel();
			this.buttonCancel = new FlatCake.Controls.FlatButton();
			this.buttonOk = new FlatCake.Controls.FlatButton();
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.panelOkCloseButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelOkCloseButtons
			// 
			this.panelOkCloseButtons.AutoSize = true;
			this.panelOkCloseButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panelOkCloseButtons.Controls.Add(this.buttonCancel);
			this.panelOkCloseButtons.Controls.Add(this.buttonOk);
			this.panelOkCloseButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelOkCloseButtons.Location = new System.Drawing.Point(0, 438);
			this.panelOkCloseButtons.Margin = new System.Windows.Forms.Padding(0);
			this.panelOkCloseButtons.Name = "panelOkCloseButtons";
			this.panelOkCloseButtons.Size = new System.Drawing.Size(792, 32);
			this.panelOkCloseButtons.TabIndex = 1001;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Highlight = false;
			this.buttonCancel.Location = new System.Drawing.Point(682, 6);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(107, 23);
			this.buttonCancel.TabIndex = 1002;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.Highlight = false;
			this.buttonOk.Location = new System.Drawing.Point(569, 6);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(107, 23);
			this.buttonOk.TabIndex = 1001;
			this.buttonOk.Text = "OK";
			this.buttonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// webBrowser1
			// 
			this.webBrowser1.AllowWebBrowserDrop = false;
			this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser1.Location = new System.Drawing.Point(0, 0);
			this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.Size = new System.Drawing.Size(792, 438);
			this.webBrowser1.TabIndex = 1005;
			// 
			// FormTinyMce
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(792, 470);
			this.Controls.Add(this.webBrowser1);
			this.Controls.Add(this.panelOkCloseButtons);
			this.MinimumSize = new System.Drawing.Size(800, 500);
			this.Name = "FormTinyMce";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TinyMce";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormClosing_Click);
			this.panelOkCloseButtons.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
