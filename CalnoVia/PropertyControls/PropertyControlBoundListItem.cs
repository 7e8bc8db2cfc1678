/*
 * A list entry that raises PropertyChanged with the property's name each time Key, Text, ToolTip
 * or Enabled is set, so a bound list can refresh that entry; it starts with empty strings and
 * disabled.
 */
using FlatCake.Binding;
using System.ComponentModel;

namespace CalnoVia.PropertyControls
{
    public sealed class PropertyControlBoundListItem : IBoundListItem, INotifyPropertyChanged
    {
        private string _key = string.Empty;
        private string _text = string.Empty;
        private string _tooltip = string.Empty;
        private bool enabled;

        public string Key
        {
            get => _key;
            // The event fires on every set, even when the new value equals the old one.
            set { _key = value; NotifyPropertyChanged(nameof(Key)); }
        }

        public string Text
        {
            get => _text;
            set { _text = value; NotifyPropertyChanged(nameof(Text)); }
        }

        public string ToolTip
        {
            get => _tooltip;
            set { _tooltip = value; NotifyPropertyChanged(nameof(ToolTip)); }
        }

        public bool Enabled
        {
            get => this.enabled;
            set { this.enabled = value; NotifyPropertyChanged(nameof(Enabled)); }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        private void NotifyPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
