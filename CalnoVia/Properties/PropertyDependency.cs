/*
 * Loads conditions from XML elements, each naming a property key, an operator and a value, and
 * tests them against a context. LoadDependencies collects every element with the given name and
 * qualifies bare keys with the parent key's group. EvaluateDependencies passes only when every
 * condition holds.
 */
using CalnoVia.Xml;

namespace CalnoVia.Properties;

public sealed class PropertyDependency
{
    /// <summary>
    /// The comparison is built once from the element's op and v attributes and reused on every
    /// Evaluate.
    /// </summary>
    private readonly StringValueComparison _comparer;

    public PropertyDependency(XmlElement dependencyDefinition)
    {
        Key = dependencyDefinition.GetAttributeValue("k", "");
        string op = dependencyDefinition.GetAttributeValue("op", "");
        string value = dependencyDefinition.GetAttributeValue("v", "");
        _comparer = new StringValueComparison(op, value);
    }

    public string Key { get; set; }

    public bool Evaluate(PropertiesContext context)
    {
        string? value;
        // The special key "control.depth" compares the context's tree depth, as text, instead of a
        // stored value.
        if (Key.Equals("control.depth"))
            value = context.DepthInTreeItem.ToString();
        else
            value = context.File!.GetValueString(context.ParentElement!, Key);

        return _comparer.Compare(value);
    }

    public static List<PropertyDependency> LoadDependencies(XmlElement parentElement, string dependencyElementName, string parentKey)
    {
        List<PropertyDependency> result = new();

        // Xml DependencyDefinition
        XmlNodeList nl = parentElement.GetNodeList(dependencyElementName);
        for (int i = 0; i < nl.Count; i++)
        {
            // Child nodes that are not elements are skipped.
            if (nl[i] is XmlElement dependencyElement)
            {
                PropertyDependency? dependency = LoadDependency(dependencyElement, parentKey);
                if (dependency is not null)
                    result.Add(dependency);
            }
        }
        return result;
    }

    private static PropertyDependency? LoadDependency(XmlElement dependencyElement, string parentKey)
    {
        PropertyDependency pd = new(dependencyElement);
        // if child, only has the name of the property
        if (pd.Key.IndexOf('.') == -1)
        {
            PropertyKey key = new(parentKey);
            pd.Key = PropertyKey.Combine(key.Group, pd.Key);
        }
        return pd;
    }

    public static bool EvaluateDependencies(PropertiesContext context, List<PropertyDependency> dependencies)
    {
        // Evaluation stops at the first failing condition, and an empty list evaluates to true.
        for (int i = 0; i < dependencies.Count; i++)
            if (dependencies[i].Evaluate(context) is false)
                return false;
        return true;
    }
}
