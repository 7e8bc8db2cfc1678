/*
 * Reads tag type settings from XML property files and fills each tag type's group and role
 * sentence templates, then publishes lists of tag types as data lists. LoadTagTypeProperties is
 * the entry point. It resolves the database location and site language, installs Loader as the
 * callback on Database.TagTypes, and starts the load. It then builds the list groups from whatever
 * was loaded. Loader always assigns the group, then either rebuilds roles from the XML or only
 * updates role labels, depending on whether the tag type came from the data file.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy;

public sealed class TagTypeLoader
{
    // tag type properties
    private const string kPropertyDatabase     = "database.database";
    private const string kPropertySiteLanguage = "language.site-language";

    /// <summary>
    /// One shared fallback template for roles with no usable "role.a" sentence, so every such role
    /// references this same instance.
    /// </summary>
    private static readonly RoleTemplate EmptySentence = new(string.Empty);
    // [XX] replacement variable used in sentences
    private const string kEndPunctuationVariable = "[STOP]";

    public static readonly string TagTypesGroupKey       = "db.tag-type";
    /// <summary>
    /// List item keys are this prefix plus the lowercased tag type name, e.g. name "Birth" gives
    /// "db.tag-type-birth".
    /// </summary>
    public static readonly string TagTypesGroupPrefix    = $"{TagTypesGroupKey}-";
    public static readonly string TagEventTypesGroupKey  = "db.tag-type-events";
    public static readonly string TagFamilySectionNoteGroupKey  = "db.tag-type-fsn";
    public static readonly string TagNameTypesGroupKey = "db.tag-type-names";

    /// <summary>
    /// Relative XPath: first the p children keyed 'tag-type.roles', then their p children keyed
    /// 'role'.
    /// </summary>
    private const string kRoleElementsQuery = "p[@k='tag-type.roles']/p[@k='role']";
    private const string kValueAttribute    = "v";

    // ----------------------------------------------------------------------
    // load tag type loader callback/delegate
    // ----------------------------------------------------------------------

    private static void Loader(GenTagType tagType, XmlElement tagTypeElement)
    {
        // The group is assigned before the role branch, so it is set whichever way the roles are
        // handled.
        AssignGroup(tagType, tagTypeElement);

        // Roles are cleared before LoadRoles, so roles from the properties file replace any
        // existing ones rather than adding to them.
        if (!tagType.IsFromDataFile)
        {
            // role names/descriptions are not defined in the data file (good), so load them from the properties file
            tagType.Roles.Clear();
            LoadRoles(tagType, tagTypeElement);
        }
        else
        {
            UpdateRoleLabels(tagType, tagTypeElement);
        }
    }

    private static void UpdateRoleLabels(GenTagType tagType, XmlElement tagTypeElement)
    {
        // Roles named in the XML but absent from the tag type are ignored, and an empty label
        // leaves the existing label unchanged.
        foreach (XmlElement roleElement in tagTypeElement.GetNodeList(kRoleElementsQuery))
        {
            string roleName    = GetValue(roleElement, "role.name");
            Role?  tagTypeRole = tagType.GetRoleByName(roleName);
            if (tagTypeRole != null)
            {
                string roleLabel = GetValue(roleElement, "role.label");
                if (!string.IsNullOrEmpty(roleLabel))
                {
                    tagTypeRole.Label = roleLabel;
                }
            }
        }
    }

    private static void AssignGroup(GenTagType tagType, XmlElement tagTypeElement)
    {
        // A missing or empty group value keeps whatever group the tag type already had.
        string tagGroupName = GetValue(tagTypeElement, "tag-type.group");
        if (!string.IsNullOrEmpty(tagGroupName))
        {
            tagType.Group = GenTagType.GetTagGroup(tagGroupName);
        }

        // back door assignment of the group for two specific tag types
        if (tagType.Key.Equals("db.tag-type-familysectionnote") ||
            tagType.Key.Equals("db.tag-type-narrativechildren"))
        {
            // This check runs after the configured group, so these two keys end up Internal even
            // when the file names another group; GetFamilySectionNoteTagTypes only picks up
            // Internal types.
            tagType.Group = TagGroup.Internal;
        }
    }

    private static void LoadRoles(GenTagType tagType, XmlElement tagTypeElement)
    {
        string roleSuffix = kEndPunctuationVariable;
        // The check ignores case, so "GS-Birth-Heading" and "gs-birth-heading" both get no [STOP]
        // suffix appended.
        if (tagType.Name.StartsWith("GS-", StringComparison.OrdinalIgnoreCase) &&
            tagType.Name.EndsWith("-Heading", StringComparison.OrdinalIgnoreCase))
        {
            // turn off ending period and plur rule for these template sentences
            roleSuffix = string.Empty;
        }

        foreach (XmlElement roleElement in tagTypeElement.GetNodeList(kRoleElementsQuery))
        {
            string roleName  = GetValue(roleElement, "role.name");
            string roleLabel = GetValue(roleElement, "role.label");

            RoleTemplate sentenceTemplate;
            RoleTemplate femaleSentenceTemplate;
            RoleTemplate maleSentenceTemplate;

            // In per-gender mode a missing female or male sentence falls back to the "role.a"
            // template, which itself falls back to EmptySentence. In other modes all three
            // properties share one template instance.
            if (GetValue(roleElement, "role.mode") == "per-gender")
            {
                sentenceTemplate = GetSentence(roleElement, "role.a", roleSuffix) ??
                                      EmptySentence;
                femaleSentenceTemplate = GetSentence(roleElement, "role.f", roleSuffix) ??
                                         sentenceTemplate;
                maleSentenceTemplate = GetSentence(roleElement, "role.m", roleSuffix) ??
                                       sentenceTemplate;
            }
            else
            {
                sentenceTemplate = GetSentence(roleElement, "role.a", roleSuffix) ?? EmptySentence;
                femaleSentenceTemplate = sentenceTemplate;
                maleSentenceTemplate = sentenceTemplate;
            }

            tagType.AddRole(new Role(roleName, roleLabel)
                                {
                                    AllTemplate    = sentenceTemplate,
                                    FemaleTemplate = femaleSentenceTemplate,
                                    MaleTemplate   = maleSentenceTemplate
                                });
        }
    }

    public static void LoadTagTypeProperties(PropertiesContext propertiesContext)
    {
        PropertyFile propertiesFile = propertiesContext.File;
        string       databaseName   = propertiesFile.GetValueString(kPropertyDatabase);

        // no marked out file, so nothing to do
        if (string.IsNullOrEmpty(databaseName))
        {
            // Without a database path, no tag types are loaded and no data lists are added.
            return;
        }

        // create multi folder set to the database location for all localizable file instances
        FolderSet folderSet = propertiesContext.FolderSet.NewFolderSetForSubFolder("Languages", true);
        folderSet.AddFolderAtBottom(FileUtility.GetDirectoryName(databaseName));

        string        language = propertiesFile.GetValueString(kPropertySiteLanguage);
        // The culture list may be null; it is passed through unchanged to LoadTypeProperties.
        List<string>? cultures = propertiesContext.Localizer.GetCultures(language);

        // The callback is assigned before the load call, so it is already in place when
        // LoadTypeProperties runs.
        Database.TagTypes.Loader = Loader;
        Database.TagTypes.LoadTypeProperties(folderSet, cultures);

        // The lists are built only after loading, from the groups Loader assigned. The flag pairs
        // are: all types, names only, and everything except names.
        propertiesContext.AddDataList(TagTypesGroupKey, GetListFromTagTypes(true, true));
        propertiesContext.AddDataList(TagNameTypesGroupKey, GetListFromTagTypes(true, false));
        propertiesContext.AddDataList(TagEventTypesGroupKey, GetListFromTagTypes(false, true));
        propertiesContext.AddDataList(TagFamilySectionNoteGroupKey, GetFamilySectionNoteTagTypes());

        Database.TagTypes.LogTagTypes();
    }

    // call this routine when the gender option in Settings has changed to force re-compilation of the role templates
    // for %s? and %s?/%s:%s parameter. this is needed because the sentence generator checks IsSentenceSingular
    // and IsSentencePlural which are based on, among other things, the gender. changing the gender changes these
    // methods responses. we need to cache the sentences without a reference to singular/plural.
    public static void ResetTagTypeSentenceCompilation()
    {
        // A role may hold the same instance in all three template properties, so Reset can run
        // more than once on one object. The as-casts skip templates that are not RoleTemplate.
        foreach ((string _, GenTagType tagType) in Database.TagTypes)
        {
            foreach ((string _, Role tagTypeRole) in tagType.Roles)
            {
                (tagTypeRole.AllTemplate as RoleTemplate)?.Reset();
                (tagTypeRole.MaleTemplate as RoleTemplate)?.Reset();
                (tagTypeRole.FemaleTemplate as RoleTemplate)?.Reset();
            }
        }
    }

    private static List<IPropertySourceListItem> GetFamilySectionNoteTagTypes()
    {
        List<IPropertySourceListItem> items = [];
        foreach ((string _, GenTagType tagType) in Database.TagTypes)
        {
            // Types are filtered to the Internal group first, then to the two names compared
            // without regard to case.
            if (tagType.Group != TagGroup.Internal)
            {
                continue;
            }

            if (tagType.Name.EqualsIgnoreCase("FamilySectionNote") ||
                tagType.Name.EqualsIgnoreCase("NarrativeChildren"))
            {
                items.Add(new PropertySourceListItem($"{TagTypesGroupPrefix}{tagType.Name.ToLower()}", tagType.Label,
                                                     tagType.Name));
            }
        }

        // Items are sorted by key using string.CompareTo.
        items.Sort((a, b) => a.Key.CompareTo(b.Key));

        return items;
    }

    private static List<IPropertySourceListItem> GetListFromTagTypes(bool includeNames, bool includeEvents)
    {
        List<IPropertySourceListItem> items = [];
        foreach ((string _, GenTagType tagType) in Database.TagTypes)
        {
            if (tagType.Group == TagGroup.None)
            {
                continue;
            }

            // if tag type is name and names aren't wanted - do not add this tag
            // if tag type is event and events aren't wanted - do not add this tag
            if ((tagType.Group != TagGroup.Name && !includeEvents) || (tagType.Group == TagGroup.Name && !includeNames))
            {
                continue;
            }

            items.Add(new PropertySourceListItem($"{TagTypesGroupPrefix}{tagType.Name.ToLower()}", tagType.Label,
                                                 tagType.Name));
        }

        return items;
    }

    // ----------------------------------------------------------------------
    // tag type loader helper routines
    // ----------------------------------------------------------------------

    private static string GetValue(XmlElement element, string key)
    {
        // The key is inserted directly into the XPath as a quoted literal.
        XmlElement? child = element.SelectSingleElement($"p[@k='{key}']");
        if (child != null)
        {
            // The value comes from the "v" attribute or the element text. A missing element yields
            // an empty string instead of null.
            return child.GetAttributeOrText(kValueAttribute);
        }

        return string.Empty;
    }

    private static RoleTemplate? GetSentence(XmlElement element, string key, string suffix)
    {
        XmlElement? child = element.SelectSingleElement($"p[@k='{key}']");
        if (child != null)
        {
            string text = child.GetAttributeOrText(kValueAttribute);

            // if NP (NoPunctuation) appears in the text the do not add any punct
            if (text.IndexOf("[NP]") != -1)
            {
                suffix = string.Empty;
                text   = text.Replace("[NP]", "");
            }

            if (!string.IsNullOrEmpty(text))
            {
                // Example: "was born" with the default suffix becomes the template "was
                // born[STOP]".
                return new RoleTemplate(text + suffix);
            }
        }

        return null;
    }
}
