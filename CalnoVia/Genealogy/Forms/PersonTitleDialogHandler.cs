/*
 * Keeps a person-criteria dialog's title property in step with the chosen person ID. The
 * constructor reads the group definition's format string and property keys, falling back to
 * defaults, and works out from the group key whether a DNA-type prefix or a comparison operator
 * belongs in the title. PropertyValueChanged rebuilds the title when the ID, DNA type or operator
 * changes, using GetExtra for the prefix.
 */
using CalnoVia.Properties;
using CalnoVia.PropertyControls;
using CalnoVia.Text;
using System;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class PersonTitleDialogHandler : IGroupDialogHandler
    {
        private const string kDefaultIdKey = "item.id";
        private const string kDefaultTitleKey = "item.title";
        private const string kDnaTypeKey = "criteria.dna-type";
        private const string kIdGroup = "criteria-person-id";
        private const string kIdOperator = "criteria-person-id.operator";

        private readonly PropertiesContext _pc;

        private readonly string _idKey;
        private readonly string _titleKey;
        private readonly string _formatString;
        private readonly bool _addDnaType;
        private readonly bool _addOperator;

        public PersonTitleDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
        {
            _pc = propertiesContext;

            // A key whose definition is missing or is not a group fails construction at once.
            if (propertiesContext.Definitions[key] is not PropertyDefinitionGroup pdGroup)
            {
                throw new InvalidOperationException($"No {nameof(PropertyDefinitionGroup)} for key '{key}'");
            }
            _formatString = pdGroup.Attributes["format"];
            if (string.IsNullOrEmpty(_formatString))
            {
                string name = propertiesContext.GetName(key);

                // Default layout: {0} is the prefix from GetExtra, {1} the ID text and {2} the
                // person's name. With a group name "Person", operator "equal-to", ID "12" and
                // person "Ann", the title becomes " = Person #12 (Ann)".
                _formatString = "{0}" + name + " #{1} ({2})";
            }

            // Matches any key containing "-dna-" in any case, whereas the operator test needs the
            // exact key "criteria-person-id"; if both held, GetExtra would use the DNA prefix.
            _addDnaType = (!key.IndexOfIgnoreCase("-dna-").Equals(-1));
            _addOperator = key.Equals(kIdGroup);

            _idKey = pdGroup.Attributes["id-property"];
            if (string.IsNullOrEmpty(_idKey))
            {
                _idKey = kDefaultIdKey;
            }

            _titleKey = pdGroup.Attributes["title-property"];
            if (string.IsNullOrEmpty(_titleKey))
            {
                _titleKey = kDefaultTitleKey;
            }
        }

        public bool CanSave()
        {
            return true;
        }

        public void DialogOpen()
        {
        }

        /// <summary>
        /// Throws when the context has no PropertiesControl, since the title cannot be read or
        /// written without one.
        /// </summary>
        public void PropertyValueChanged(object? sender, PropertyValueChangedEventArgs e)
        {
            if (_pc.PropertiesControl is not PropertiesControl psc)
            {
                throw new InvalidOperationException("PropertiesControl not set properly");
            }

            // Only these three properties feed the title; edits to other properties leave it
            // unchanged.
            if (e.PropertyValue.Key.EqualsIgnoreCase(_idKey) ||
                e.PropertyValue.Key.EqualsIgnoreCase(kDnaTypeKey) ||
                e.PropertyValue.Key.EqualsIgnoreCase(kIdOperator))
            {
                string valueStr = psc.GetValueString(_idKey);

                // An ID that is not a positive integer leaves the title unchanged, so clearing or
                // mistyping the ID does not wipe the title.
                if (int.TryParse(valueStr, out int id) && id > 0)
                {
                    // "?" remains when the people index is missing or has no person with this ID,
                    // so the title still shows the number.
                    string name = "?";

                    if (Database.People != null && Database.People.TryGetItem(id, out var p))
                    {
                        name = p.Name.Format();
                    }

                    string extra = GetExtra();
                    string title = string.Format(_formatString, extra, valueStr, name);

                    psc.SetPropertyValue(_titleKey, title);
                }
            }
        }

        private string GetExtra()
        {
            if (_pc.PropertiesControl is PropertiesControl psc)
            {
                if (_addDnaType)
                {
                    string dnaType = psc.GetValueString(kDnaTypeKey);

                    // "mt" is returned as is, with no hyphen; any other type is upper-cased and
                    // given a hyphen, so "y" becomes "Y-".
                    return (dnaType == "mt") ? dnaType : dnaType.ToUpper() + "-";
                }
                else if (_addOperator)
                {
                    string op = psc.GetValueString(kIdOperator);

                    // Known operator names map to a symbol padded with spaces; an unknown or empty
                    // value gives no prefix.
                    return op switch
                    {
                        "less-than" => " < ",
                        "less-than-or-equal-to" => " <= ",
                        "equal-to" => " = ",
                        "not-equal-to" => " != ",
                        "greater-than" => " > ",
                        "greater-than-or-equal-to" => " >= ",
                        _ => "",
                    };
                }
            }
            return string.Empty;
        }

        public void DialogClose(bool saving)
        {
        }
    }
}
