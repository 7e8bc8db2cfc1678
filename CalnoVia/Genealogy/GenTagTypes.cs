/*
 * Keeps a registry of tag types indexed twice, by name and by key, both ignoring case, and fills
 * it from culture-specific XML property files. AddTagType replaces any entry with the same name or
 * key, and a replacement whose group is Other takes over the group of the entry it replaces.
 * LoadTypeProperties walks the cultures in the given order and, for each one, every folder. From
 * each file it first loads or creates tag types from enabled "tag-type" elements, then applies
 * "tag-type-alias" elements. An optional Loader callback lets callers read more properties from
 * each element. Count and enumeration use the name index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Xml;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy;

[DebuggerDisplay("{Count} tag types")]
public sealed class GenTagTypes : IEnumerable<KeyValuePair<string, GenTagType>>
{
	private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!);

	public delegate void TagTypeLoader(GenTagType tagType, XmlElement tagTypeElement);

	/// <summary>
	/// AddTagType puts the same GenTagType object into both indexes. Count and enumeration read
	/// this name index, while LogTagTypes reads the key index.
	/// </summary>
	private readonly Dictionary<string, GenTagType> _tagTypesByName;

	private readonly Dictionary<string, GenTagType> _tagTypesByKey;

	/// <summary>
	/// Optional callback run for each enabled tag-type element after its label is handled; when it
	/// is null, only the name, label and group are read.
	/// </summary>
	private TagTypeLoader? _loader;

	public GenTagTypes()
	{
		_tagTypesByName = new Dictionary<string, GenTagType>(StringComparer.OrdinalIgnoreCase);
		_tagTypesByKey = new Dictionary<string, GenTagType>(StringComparer.OrdinalIgnoreCase);
	}

	public int Count
	{
		[DebuggerStepThrough]
		get
		{
			return _tagTypesByName.Count;
		}
	}

	public TagTypeLoader? Loader
	{
		[DebuggerStepThrough]
		get
		{
			return _loader;
		}
		set
		{
			_loader = value;
		}
	}

	public void AddTagTypes(Dictionary<string, GenTagType> tagTypes)
	{
		foreach (KeyValuePair<string, GenTagType> tagType in tagTypes)
		{
			AddTagType(tagType.Value);
		}
	}

	public GenTagType AddTagType(GenTagType tagType)
	{
		// The old entry is removed first so that Add below cannot throw on a duplicate name. A new
		// type in group Other inherits any other group from the type it replaces.
		if (_tagTypesByName.TryGetValue(tagType.Name, out var previousTagType))
		{
			_tagTypesByName.Remove(tagType.Name);
			if (tagType.Group == TagGroup.Other && previousTagType.Group != TagGroup.Other)
			{
				tagType.Group = previousTagType.Group;
			}
		}
		_tagTypesByName.Add(tagType.Name, tagType);
		// The key index is checked on its own, because the entry stored under this key can differ
		// from the one stored under the name. If the name match already handed over a group, the
		// type is no longer Other, so that group is kept.
		if (_tagTypesByKey.TryGetValue(tagType.Key, out previousTagType))
		{
			_tagTypesByKey.Remove(tagType.Key);
			if (tagType.Group == TagGroup.Other && previousTagType.Group != TagGroup.Other)
			{
				tagType.Group = previousTagType.Group;
			}
		}
		_tagTypesByKey.Add(tagType.Key, tagType);
		return tagType;
	}

	public bool TryGetTagTypeByName(string name, [MaybeNullWhen(returnValue: false)] out GenTagType genTagType)
	{
		return _tagTypesByName.TryGetValue(name, out genTagType);
	}

	public GenTagType GetTagTypeByName(string name)
	{
		if (_tagTypesByName.TryGetValue(name, out var genTagType))
		{
			return genTagType;
		}
		throw new ArgumentException("GenTagType with name '" + name + "' not found");
	}

	public bool TryGetTagTypeByKey(string key, [MaybeNullWhen(returnValue: false)] out GenTagType genTagType)
	{
		return _tagTypesByKey.TryGetValue(key, out genTagType);
	}

	public GenTagType GetTagTypeByKey(string key)
	{
		if (_tagTypesByKey.TryGetValue(key, out var genTagType))
		{
			return genTagType;
		}
		throw new ArgumentException("GenTagType with key '" + key + "' not found");
	}

	public void LoadTypeProperties(FolderSet folders, List<string> cultureNames)
	{
		// The first two characters of the last culture name serve as the neutral language. For
		// ["en-GB", "en"] this gives "en", so labels are applied from both files; for ["fr-FR",
		// "en"], the fr-FR file sets no labels. An empty list, or a last name shorter than two
		// characters, throws here.
		string neutralCultureName = cultureNames[cultureNames.Count - 1].Substring(0, 2);
		foreach (string cultureName in cultureNames)
		{
			bool useLabel = cultureName.StartsWithIgnoreCase(neutralCultureName);
			foreach (string folder in folders.Folders)
			{
				// Several folders can each supply a file for the same culture. Later files update
				// the same GenTagType objects in place, so their labels and properties overwrite
				// earlier ones.
				string path = Path.Combine(folder, cultureName + "-tag-types.xml");
				if (File.Exists(path))
				{
					log.Info("Loading tag type properties from '{0}'", path);
					XmlDocument xmlDocument = new XmlDocument();
					try
					{
						xmlDocument.Load(path);
					}
					catch (XmlException ex)
					{
						// Rethrown with the file path attached, so a parse error names the file it
						// came from.
						throw new XmlException("XML error loading " + path, ex);
					}
					// Properties are loaded before aliases, because an alias only applies to a tag
					// type that is already registered under its name.
					LoadTypeProperties(xmlDocument, useLabel);
					LoadTypeAliases(xmlDocument);
				}
				else
				{
					log.Info("No tag type property file found at '{0}'", path);
				}
			}
		}
	}

	private void LoadTypeProperties(XmlDocument document, bool useLabel)
	{
		foreach (XmlElement item in GetEnabledTagTypeElements(document, "tag-type"))
		{
			string value = GetValue(item, "tag-type.name");
			// An unknown name creates a new tag type from the label and group values. A known name
			// keeps its group and is updated only through LoadTypePropertiesFromElement.
			if (!_tagTypesByName.TryGetValue(value, out var value2))
			{
				string value3 = GetValue(item, "tag-type.label");
				string value4 = GetValue(item, "tag-type.group");
				value2 = AddTagType(new GenTagType(value, GenTagType.GetTagGroup(value4), value3));
			}
			LoadTypePropertiesFromElement(value2, item, useLabel);
		}
	}

	private static List<XmlElement> GetEnabledTagTypeElements(XmlDocument document, string key)
	{
		// The query selects the p elements carrying the given k value under the
		// tag-types/tag-types.tag-types path.
		XmlNodeList nodeList = document.DocumentElement!.GetNodeList("/p[@k='tag-types']/p[@k='tag-types.tag-types']/p[@k='" + key + "']");
		List<XmlElement> list = new List<XmlElement>();
		for (int i = 0; i < nodeList.Count; i++)
		{
			XmlElement xmlElement = (XmlElement)nodeList[i]!;
			// An element without item.enabled counts as enabled; only an item.enabled value of
			// exactly "0" drops it.
			if (xmlElement.SelectSingleElement("p[@k='item.enabled']") == null)
			{
				list.Add(xmlElement);
			}
			else if (GetValue(xmlElement, "item.enabled") != "0")
			{
				list.Add(xmlElement);
			}
		}
		return list;
	}

	private void LoadTypeAliases(XmlDocument document)
	{
		foreach (XmlElement item in GetEnabledTagTypeElements(document, "tag-type-alias"))
		{
			string value = GetValue(item, "tag-type.name");
			// Aliases whose name is not yet registered are skipped without logging. A registered
			// alias always gets its label, whatever useLabel was for this culture, and copies its
			// roles from the same-as type unless it IsFromDataFile.
			if (_tagTypesByName.TryGetValue(value, out var value2))
			{
				value2.Label = GetValue(item, "tag-type.label");
				string value3 = GetValue(item, "tag-type-alias.same-as");
				if (_tagTypesByName.TryGetValue(value3, out var value4))
				{
					if (!value2.IsFromDataFile)
					{
						value2.Roles = value4.Roles;
					}
				}
				else
				{
					log.Error("Source tag type '{0}' not found for alias '{1}'", value3, value);
				}
			}
		}
	}

	private static string GetValue(XmlElement element, string key)
	{
		// Reads the v attribute or text of the child p element keyed by key; a missing child gives
		// an empty string.
		XmlElement xmlElement = element.SelectSingleElement("p[@k='" + key + "']");
		if (xmlElement != null)
		{
			return xmlElement.GetAttributeOrText("v", "");
		}
		return string.Empty;
	}

	private void LoadTypePropertiesFromElement(GenTagType tagType, XmlElement node, bool useLabel)
	{
		if (useLabel)
		{
			tagType.Label = GetValue(node, "tag-type.label");
		}
		// The loader runs after the label is set, so it sees the updated label.
		Loader?.Invoke(tagType, node);
	}

	public void LogTagTypes()
	{
		log.Info("Tag Types:");
		foreach (KeyValuePair<string, GenTagType> item in _tagTypesByKey)
		{
			log.Info(item.Value.ToString() + "\n");
		}
	}

	public IEnumerator<KeyValuePair<string, GenTagType>> GetEnumerator()
	{
		return _tagTypesByName.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return _tagTypesByName.GetEnumerator();
	}
}
