/*
 * Hosts a property editor whose behavior comes from a handler found by the definition's
 * HandlerName. The control forwards value get/set, resizing and refreshes to that handler, and the
 * handler reports edits back through DoUserValueChanged.
 */
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.PropertyControls;

public class PropertyControlUser : PropertyControl {
	private readonly IUserControlHandler handler;
	private System.ComponentModel.IContainer? components = null;

	public PropertyControlUser(PropertiesContext pc, PropertyDefinitionUser pd) : base(pc, pd) {
		InitializeComponent();
		handler = HandlerLoader<IUserControlHandler>.GetHandler(pd.HandlerName, pc, pd);
		// Runs after InitializeComponent, so the handler receives a control whose layout settings
		// are already applied.
		handler.Initialize(this);
	}

	public override string PropertyValue {
		[System.Diagnostics.DebuggerStepThrough]
		get {
			// The inherited loadingProperty flag is passed through, so the handler sees whether
			// the value is being loaded or set during editing.
			return handler.GetPropertyValue(loadingProperty);
		}
		set {
			handler.SetPropertyValue(value, loadingProperty);
		}
	}

	public void DoUserValueChanged() {
		DoPropertyValueChanged();
	}

	protected override void OnSizeChanged(EventArgs e) {
		base.OnSizeChanged(e);
		handler.OnSizeChanged(e);
	}

	public override void RefreshUserInterface() {
		handler.RefreshUserInterface();
	}

	protected override void Dispose(bool disposing) {
		if (disposing && (components is not null)) {
			components.Dispose();
		}

		if (disposing) {
			// A handler that implements IDisposable is disposed together with this control.
			if (handler is IDisposable d) {
				d.Dispose();
			}
		}

		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		SuspendLayout();
		AutoScaleDimensions = new SizeF(7F, 15F);
		AutoScaleMode = AutoScaleMode.None;
		AutoSizeMode = AutoSizeMode.GrowAndShrink;
		Name = "PropertyControlUser";
		ResumeLayout(false);
	}
}
