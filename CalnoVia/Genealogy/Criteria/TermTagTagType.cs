/*
 * Criteria term that accepts or rejects a tag by its tag type. The constructor reads the filter
 * type from the property file and picks one predicate, which Evaluate then calls for every tag.
 * That predicate accepts all tags, only the birth, marriage, divorce, death and burial groups, or
 * an explicit list of type keys. The selected-type list is read once into a case-insensitive
 * dictionary. Explain prints the mode and, in selected mode, the chosen types by label.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy.Criteria;

[DebuggerDisplay("{_itemTitle}")]
internal sealed class TermTagTagType : CriteriaTerm
{
    private const string kFilterTypeKey = "item.tag-filter-type";
    private const string kBmdbOnly = "bmdb-only";
    private const string kSelected = "selected";
    private const string kTagListKey = "item.tag-filter-tag-list";
    private const string kEventListKey = "item.tag-filter-event-list";
    private const string kNameListKey = "item.tag-filter-name-list";
    /// <summary>
    /// Keys of the accepted tag types, assigned only in selected mode; the bool values are always
    /// true and only the keys are looked up.
    /// </summary>
    private readonly Dictionary<string, bool> _selectedTypes;
    private readonly TagPredicate _filter;
    /// <summary>
    /// Raw filter type string, kept so Explain can print it and test for selected mode.
    /// </summary>
    private readonly string _filterType;

    public TermTagTagType(PropertiesContext context, XmlElement valueElement)
    {
        PropertyFile file = context.File;
        SetItemTitle("Tag Type", file.GetValueString(valueElement, "item.title"));
        // An element whose k attribute is criteria-name-tag-type always uses selected mode,
        // whatever filter type is stored.
        if (valueElement.GetAttribute("k").EqualsIgnoreCase("criteria-name-tag-type"))
            _filterType = kSelected;
        else
            _filterType = file.GetValueString(valueElement, kFilterTypeKey);
        // All is the fallback: an unrecognised filter type returns with every tag accepted, and
        // bmdb-only returns before any list is read.
        _filter = All;
        switch (_filterType)
        {
            case kBmdbOnly: _filter = BmdbOnly; return;
            case kSelected: break;
            default: return;
        }
        // Only selected mode reaches here; if the list holds no items the filter stays All, so an
        // empty selection accepts every tag rather than none.
        _selectedTypes = InitializeSelectedTypes(context, valueElement);
        if (_selectedTypes.Count > 0)
            _filter = SelectedTypes;
    }

    public override bool Evaluate(Person person, Tag tag)
    {
        return _filter(person, tag);
    }

    private bool All(Person person, Tag tag)
    {
        return true;
    }

    private bool BmdbOnly(Person person, Tag tag)
    {
        var group = tag.TagType.Group;
        switch (group)
        {
            case TagGroup.Birth:
            case TagGroup.Marriage:
            case TagGroup.Divorce:
            case TagGroup.Death:
            case TagGroup.Burial:
                return true;
            default:
                return false;
        }
    }

    private bool SelectedTypes(Person person, Tag tag)
    {
        return _selectedTypes.ContainsKey(tag.TagType.Key);
    }

    /// <summary>
    /// Builds the selected-type set from the item children of the list element. A key that resolves
    /// to a known tag type is stored under that type's own Key, so it matches tag.TagType.Key; an
    /// unknown key is stored as written. A key that repeats, case-insensitively or after
    /// resolution, makes Dictionary.Add throw.
    /// </summary>
    private static Dictionary<string, bool> InitializeSelectedTypes(PropertiesContext context, XmlElement valueElement)
    {
        XmlNodeList nodes = GetListElement(context, valueElement).GetNodeList("item");
        var selectedTypes = new Dictionary<string, bool>(nodes.Count, StringComparer.OrdinalIgnoreCase);
        foreach (XmlElement itemElement in nodes)
        {
            string key = itemElement.GetAttribute("k");
            if (Database.TagTypes.TryGetTagTypeByKey(key, out GenTagType? tagType))
                selectedTypes.Add(tagType.Key, true);
            else
                selectedTypes.Add(key, true);
        }

        return selectedTypes;
    }

    /// <summary>
    /// Looks for the list under the tag, event and name list keys in that order and uses the first
    /// one found; if none is present, initialization fails with an InitializationException.
    /// </summary>
    private static XmlElement GetListElement(PropertiesContext context, XmlElement valueElement)
    {
        XmlElement? listElement = context.File.GetValueElement(valueElement, kTagListKey);
        listElement ??= context.File.GetValueElement(valueElement, kEventListKey);
        listElement ??= context.File.GetValueElement(valueElement, kNameListKey);
        if (listElement is null)
            throw new InitializationException("Tag List property element");
        return listElement;
    }

    public override void Explain(StringBuilder sb, int depth)
    {
        base.Explain(sb, depth);
        AppendPrefix(sb, depth + 1).Append("Tag Filter Type: ").AppendLine(_filterType);
        // Unknown keys print as stored and known ones by label, each preceded by a space and
        // followed by a comma.
        if (_filterType.Equals(kSelected))
        {
            AppendPrefix(sb, depth + 1).Append("Selected Types:");
            foreach (var kvp in _selectedTypes)
            {
                sb.Append(' ');
                if (Database.TagTypes.TryGetTagTypeByKey(kvp.Key, out GenTagType? tagType))
                    sb.Append(tagType.Label);
                else
                    sb.Append(kvp.Key);
                sb.Append(',');
            }

            // Drops the comma left after the last type before ending the line.
            sb.Length -= 1;
            sb.AppendLine();
        }
    }
}
