/*
 * Builds the GedElement subclass for each parsed line or synthetic child node. The choice comes
 * from loader rules matched on the ancestor path. Rules are registered through Add before elements
 * are created. A rule with a "map" attribute renames matching tags. Other rules bind a path to a
 * class found by reflection in this namespace. NewElement applies the rename, then picks the
 * class, falling back to plain GedElement.
 */
using System;
using System.Reflection;

using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

public sealed class GedElementFactory
{
    public const string kDefaultClassName = "Default";
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());
    private readonly string _factoryNameSpace;
    private readonly AncestorPathSelector<GedElementFactoryItem> _typeSelectors = new AncestorPathSelector<GedElementFactoryItem>();
    private readonly AncestorPathSelector<string> _mapSelectors = new AncestorPathSelector<string>();
    private readonly GedElementFactoryItem _defaultItem;

    public GedElementFactory()
    {
        Type t = GetType();
        _factoryNameSpace = t.Namespace;
        // Fallback used when no type selector matches, with an empty rule.
        _defaultItem = new GedElementFactoryItem(typeof(GedElement), new GedcomLoaderRule());
    }
      
    public void Add(GedcomLoaderRule item)
    {
        // A non-empty "map" attribute makes the rule a tag rename rather than a class binding.
        string map = item.Attributes["map"];
        if (map.Length == 0)
        {
            AddTypeSelector(item);
        }
        else
        {
            _mapSelectors.AddSelector(item.Path, map);
        }
    }

    private void AddTypeSelector(GedcomLoaderRule item)
    {
        // "Default" maps to the base GedElement class. Dots become underscores, so a class
        // "HEAD.GEDC.FORM" resolves to GedElementHEAD_GEDC_FORM.
        string className = item.ElementClass == kDefaultClassName ? string.Empty : item.ElementClass.Replace('.', '_');
        Type? type = Type.GetType(_factoryNameSpace + ".GedElement" + className);
        if (type != null)
        {
            _typeSelectors.AddSelector(item.Path, new GedElementFactoryItem(type, item));
        }
        else
        {
            log.Error("No class '{0}' for '{1}', using default", item.ElementClass, item.Path);
            // An unresolved class still registers the rule, bound to the base GedElement type.
            _typeSelectors.AddSelector(item.Path, new GedElementFactoryItem(typeof(GedElement), item));
        }
    }

    public GedElement NewElement(GedElement parent, GedLine gedLine)
    {
        // Selectors match on ancestors, so each line needs its real parent node. Level-0 lines get
        // none.
        gedLine.ParentNode = gedLine.Level > 0 ? parent : null; // kludge: would like to follow interface, but need real parent node!
        // Renaming happens before class selection, so type rules see the mapped name. The current
        // name is passed as the fallback.
        gedLine.Name = _mapSelectors.Evaluate(gedLine, gedLine.Name);

        GedElementFactoryItem? finder = _typeSelectors.Evaluate(gedLine, null);
        if (finder == null)
        {
            finder = _defaultItem;
        }

        // Creating through Activator needs a public parameterless constructor on the selected
        // type.
        if (Activator.CreateInstance(finder.ElementType) is not GedElement gedElement)
        {
            throw new InitializationException("gedElement");
        }

        gedElement.CopyProperties(gedLine);
        gedElement.Parent = parent;
        gedElement.Rule = finder.Rule;

        return gedElement;
    }

    /// <summary>
    /// Creates an element for a synthetic node that has no source line. Its level is derived from
    /// the parent and its tag from the node name, and no line properties are copied.
    /// </summary>
    public GedElement NewElement(GedElement parent, IAncestorPathNode childNode)
    {
        GedElementFactoryItem? finder = _typeSelectors.Evaluate(childNode, null);
        if (finder == null)
        {
            finder = _defaultItem;
        }

        if (Activator.CreateInstance(finder.ElementType) is not GedElement gedElement)
        {
            throw new InitializationException("gedElement");
        }

        gedElement.Level = (sbyte)(parent.Level + 1);
        gedElement.Tag = childNode.NodeName;
        gedElement.Parent = parent;
        gedElement.Rule = finder.Rule;

        return gedElement;
    }
}
