/*
 * Contract for pluggable logic that a PropertyControlUser forwards value access, resizing and
 * refreshes to.
 */
namespace CalnoVia.PropertyControls;

public interface IUserControlHandler {
	void Initialize(PropertyControlUser userControl);
	string GetPropertyValue(bool loadingProperty);
	void OnSizeChanged(EventArgs e);
	void RefreshUserInterface();
	void SetPropertyValue(string value, bool loadingProperty);
}
