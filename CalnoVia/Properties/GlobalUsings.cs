// The Windows Forms namespace is imported by every file of the library, and it has a
// PropertyValueChangedEventArgs of its own; this alias makes the name mean the properties one.
global using PropertyValueChangedEventArgs = CalnoVia.Properties.PropertyValueChangedEventArgs;
