/*
 * Tests the properties system against Data/definitions.xml and Data/values.xml beside this source
 * file. Covered are loading definitions with includes, groups and typed members, and reading,
 * changing, saving and reloading values. Also covered are initial values for new tree items,
 * validation, enabled conditions, CSS output and making handlers by name. LoadDefinitions and
 * LoadContext reload both files for every call, so a value changed in one fact does not reach
 * another.
 */
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using Xunit;

namespace CalnoVia.Tests.Properties;

/// <summary>
/// Validator named by page.code in Data/definitions.xml: accepts upper case text only.
/// </summary>
public sealed class UpperCaseValidator : IPropertyValidator
{
    /// <summary>
    /// Text passes only when upper-casing it with the invariant culture leaves it unchanged: ABC
    /// passes, abc fails, and text without letters passes.
    /// </summary>
    public bool IsValid(string text) => text == text.ToUpperInvariant();
}

public class PropertiesTests
{
    /// <summary>
    /// CallerFilePath fills in this source file's path at compile time, so the data files are
    /// looked up beside the source, not beside the built assembly.
    /// </summary>
    private static string DataPath(string name, [CallerFilePath] string source = "")
        => Path.Combine(Path.GetDirectoryName(source)!, "Data", name);

    private static PropertyDefinitions LoadDefinitions()
    {
        var definitions = new PropertyDefinitions();
        definitions.Load(DataPath("definitions.xml"));
        return definitions;
    }

    private static PropertiesContext LoadContext()
    {
        PropertyDefinitions definitions = LoadDefinitions();
        // The values file is loaded with the same definitions instance that the context holds.
        return new PropertiesContext(definitions, PropertyFile.Load(DataPath("values.xml"), definitions));
    }

    [Fact]
    public void Definitions_LoadWithIncludesGroupsAndMembers()
    {
        PropertyDefinitions defs = LoadDefinitions();

        // Included file, names, and the subkey standing in for a missing name.
        Assert.Equal("OK", defs.GetProperty("ui.button-ok").Name);
        Assert.Equal("margin", defs.GetProperty("page.margin").Name);
        Assert.IsType<PropertyDefinitionNumber>(defs["page.width"]);
        // The indexer gives null for an unknown key rather than throwing.
        Assert.Null(defs["no.such-key"]);

        // Groups hold their members in order, nested groups included.
        PropertyDefinitionGroup root = defs.GetGroup("root-groups");
        Assert.Equal(["page", "people"], root.Groups.Select(g => g.Key));
        Assert.Equal("page.title", defs.GetGroup("page").Properties.First().Key);
        // True for a group key such as person, false for a plain property such as page.title.
        Assert.True(defs.IsDefinitionGroupItem("person"));
        Assert.False(defs.IsDefinitionGroupItem("page.title"));

        // people.list is a tree that takes only person groups as members and shows checkboxes.
        var tree = Assert.IsType<PropertyDefinitionTree>(defs["people.list"]);
        Assert.Equal(["person"], tree.AllowedMemberGroupKeys);
        Assert.True(tree.ShowCheckbox);
        var align = Assert.IsType<PropertyDefinitionEnum>(defs["page.align"]);
        // GetEnumNameByKey maps the stored key center to its display name Centre, and DefaultValue
        // is left.
        Assert.Equal("Centre", align.GetEnumNameByKey("center"));
        Assert.Equal("left", align.DefaultValue());
        // The button's handler name is the full type name of PropertyButtonHandlerDefault, which
        // HandlerLoader later turns into an instance.
        Assert.Equal(typeof(PropertyButtonHandlerDefault).FullName, ((PropertyDefinitionButton)defs["page.pick"]!).ButtonHandlerName);

        var duplicate = new XmlDocument();
        duplicate.LoadXml("<definitions><p k='a.b' type='text'/><p k='a.b' type='text'/></definitions>");
        // Defining a key twice makes Load throw PropertiesXmlException, and so does an unknown
        // type.
        Assert.Throws<PropertiesXmlException>(() => new PropertyDefinitions().Load(duplicate, new CalnoVia.Xml.XmlResolveInclude()));
        duplicate.LoadXml("<definitions><p k='a.b' type='nonsense'/></definitions>");
        Assert.Throws<PropertiesXmlException>(() => new PropertyDefinitions().Load(duplicate, new CalnoVia.Xml.XmlResolveInclude()));

        // A member named twice in a group is skipped; the members after it still load.
        duplicate.LoadXml("<definitions><p k='g' type='group'><p k='g.a' type='text'/><p k='g.a'/><p k='g.b' type='text'/></p></definitions>");
        var group = new PropertyDefinitions();
        group.Load(duplicate, new CalnoVia.Xml.XmlResolveInclude());
        Assert.Equal(["g.a", "g.b"], group.GetGroup("g").Properties.Select(p => p.Key));
    }

    [Fact]
    public void Values_ReadSetSaveAndReload()
    {
        PropertiesContext pc = LoadContext();
        PropertyFile file = pc.File!;
        XmlElement root = file.DocumentElement!;

        // The values file reports version "3".
        Assert.Equal("3", file.GetVersionString());
        Assert.Equal("Smith family", file.GetValueString("page.title"));
        Assert.Equal("A & B", file.GetValueString(root, "page.code"));
        Assert.Equal(640, file.GetValueInt(root, "page.width"));
        // The value is present and reads as true, so required: true has nothing to report.
        Assert.True(file.GetValueBoolean("page.wide", required: true));
        // Keys without a value read as their default; "@key" is followed only as a literal.
        Assert.Equal("@theme.text", file.GetValueString(root, "page.color"));
        // With asLiteral, the reference @theme.text is followed and gives navy; without it, the
        // reference text itself comes back.
        Assert.Equal("navy", file.GetValueString(root, "page.color", asLiteral: true));
        // person.born has no value at the root: with required: false it reads as 0, while the
        // default call throws PropertiesXmlException.
        Assert.Equal(0, file.GetValueInt(root, "person.born", required: false));
        Assert.Throws<PropertiesXmlException>(() => file.GetValueInt(root, "person.born"));

        // Finds the people.list element, then its person child. That child's born value is 1900,
        // and the person group builds its title, John Smith, from it.
        XmlElement item = file.GetValueElement(file.GetValueElement(root, "people.list")!, "person")!;
        Assert.Equal(1900, file.GetValueInt(item, "person.born"));
        Assert.Equal("John Smith", pc.Definitions.GetGroup("person").GetTitle(pc, item));

        // Setting a value equal to the current one leaves Changed false. A different value, or a
        // PropertyValue, sets it to true.
        Assert.False(file.Changed);
        file.SetPropertyValue(root, "page.title", "Smith family");
        Assert.False(file.Changed);
        file.SetPropertyValue(root, "page.title", "Jones <family>");
        file.SetPropertyValue(root, new PropertyValue("page.margin", "-1.5"));
        Assert.True(file.Changed);

        string saved = Path.GetTempFileName();
        try
        {
            // Save clears Changed. The reloaded file keeps the angle brackets in the title and the
            // margin text -1.5.
            file.Save(saved);
            Assert.False(file.Changed);
            PropertyFile reloaded = PropertyFile.Load(saved, pc.Definitions);
            Assert.Equal("Jones <family>", reloaded.GetValueString("page.title"));
            Assert.Equal("-1.5", reloaded.GetValueString("page.margin"));
            // item.title read from a deep clone of the person item gives John Smith.
            Assert.Equal("John Smith", reloaded.GetValueString(item.CloneNode(true) as XmlElement ?? item, "item.title"));
        }
        finally
        {
            File.Delete(saved);
        }
    }

    [Fact]
    public void NewTreeItem_GetsInitialValuesInItsCopiedContext()
    {
        PropertiesContext pc = LoadContext();
        // The new element belongs to the values document but is never inserted into it.
        XmlElement newItem = pc.File!.DocumentElement!.OwnerDocument.CreateElement("p");
        newItem.SetAttribute("k", "person");

        // The copy's ParentContext is pc. Setting ParentElement and the group key on the copy
        // leaves pc's group key at root-groups, yet the window placement set on the copy shows on
        // pc.
        PropertiesContext itemContext = pc.ShallowCopy();
        itemContext.ParentElement = newItem;
        itemContext.DefinitionsGroupKey = "person";
        // Writes the person group's initial values under the copy's ParentElement, so item.title
        // on newItem reads New person.
        pc.Definitions.GetGroup("person").AssignInitialValues(itemContext);
        itemContext.ItemEditorWindowPlacement = "placement";

        Assert.Equal("New person", pc.File.GetValueString(newItem, "item.title"));
        Assert.Same(pc, itemContext.ParentContext);
        Assert.Equal("root-groups", pc.DefinitionsGroupKey);
        // Window state saved on a copy is kept for the context it came from.
        Assert.Equal("placement", pc.ItemEditorWindowPlacement);
        // GetName returns the name of a definition, or the key itself when there is none.
        Assert.Equal("Cancel", pc.GetName("ui.button-cancel"));
        Assert.Equal("ui.missing", pc.GetName("ui.missing"));
    }

    [Fact]
    public void Validation_AndEnabledDependencies_FollowValues()
    {
        PropertiesContext pc = LoadContext();
        PropertyDefinitions defs = pc.Definitions;

        // page.width rejects -640 while page.margin accepts -1.5.
        Assert.True(defs["page.width"]!.IsValidValue("640"));
        Assert.False(defs["page.width"]!.IsValidValue("-640"));
        Assert.True(defs["page.margin"]!.IsValidValue("-1.5"));
        Assert.True(defs["page.code"]!.IsValidValue("ABC"));
        // page.code uses UpperCaseValidator, so lower-case text fails.
        Assert.False(defs["page.code"]!.IsValidValue("abc"));

        // "wide" in page.notes' condition is page.wide; values.xml sets it to 1.
        Assert.True(defs["page.notes"]!.EvaluateEnabledDependency(pc));
        var align = (PropertyDefinitionEnum)defs["page.align"]!;
        // With page.wide at 1 all three align items are enabled. Setting it to 0 disables
        // page.notes and leaves Left and Centre, and the change is seen at once.
        Assert.Equal(3, align.GetEnabledEnumItems(pc).Count);
        pc.File!.SetPropertyValue(pc.ParentElement!, "page.wide", "0");
        Assert.False(defs["page.notes"]!.EvaluateEnabledDependency(pc));
        Assert.Equal(["Left", "Centre"], align.GetEnabledEnumItems(pc).Select(i => i.Name));

        PropertiesContext item = pc.ShallowCopy();
        item.DepthInTreeItem = 1;
        // person.note is enabled for pc but not for the copy with DepthInTreeItem 1.
        Assert.True(defs["person.note"]!.EvaluateEnabledDependency(pc));
        Assert.False(defs["person.note"]!.EvaluateEnabledDependency(item));
    }

    [Fact]
    public void EmitCss_WritesDeclarationsFromValues()
    {
        PropertiesContext pc = LoadContext();
        var sb = new StringBuilder();
        // Trace: width 640 becomes width:640px. The color reference resolves to navy, written as
        // #000080 with !important. The align value gives text-align:left, and page.title writes
        // nothing.
        PropertyEmitCss.Emit(sb, pc, pc.Definitions["page.width"]!);
        PropertyEmitCss.Emit(sb, pc, pc.Definitions["page.color"]!, "color", important: true);
        PropertyEmitCss.Emit(sb, pc, pc.Definitions["page.align"]!, "text-align");
        PropertyEmitCss.Emit(sb, pc, pc.Definitions["page.title"]!);

        Assert.Equal("width:640px;color:#000080 !important;text-align:left;", sb.ToString());
    }

    [Fact]
    public void HandlerLoader_MakesDefaultHandlersByName()
    {
        PropertiesContext pc = LoadContext();
        var button = (PropertyDefinitionButton)pc.Definitions["page.pick"]!;

        // The person group's dialog handler is made by name with the context and group key, and it
        // allows saving.
        var dialog = HandlerLoader<IGroupDialogHandler>.GetHandler(
            pc.Definitions.GetGroup("person").DialogHandlerName, pc, "person", true);
        Assert.True(dialog.CanSave());
        Assert.IsType<PropertyButtonHandlerDefault>(
            HandlerLoader<IPropertyButtonHandler>.GetHandler(button.ButtonHandlerName, pc, button));
        // A short type name without a namespace also resolves. This handler returns the file name
        // without its folder and extension, and an unknown name throws TypeLoadException.
        var names = HandlerLoader<IPropertyFilenameHandler>.GetHandler(nameof(PropertyFilenameHandlerDefault));
        Assert.Equal("site", names.Transform(Path.Combine("a", "b", "site.css")));
        Assert.Throws<TypeLoadException>(() => HandlerLoader<IPropertyValidator>.GetHandler("No.Such.Handler"));
    }
}
