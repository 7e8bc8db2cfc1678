/*
 * Loads relationship templates from an XML file once, at construction, into a flat array indexed
 * by two generation counts, and looks them up for a Relationship. Loading makes two passes over
 * the root's child elements. The first pass finds the largest g1 so the array can be sized. The
 * second reads g1, g2 and the a, f and m child texts of each element into a RelationshipTemplate.
 * Lookups fall back to DistantRelationship when the counts lie outside the array or the slot is
 * empty; it is a required member, so it is set in the object initializer after the constructor has
 * loaded the file.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Xml;
using CalnoVia.Utility;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy;

public sealed class RelationshipTemplates : IRelationshipTemplates
{
    public RelationshipTemplates(string templateFilePath)
    {
        LoadTemplateFile(templateFilePath);
    }

    public required RelationshipTemplate DistantRelationship { get; set; }

    public int Count { get; private set; }

    /// <summary>
    /// Any exception thrown while loading, including the missing-root check, is rethrown as a
    /// RelationshipTemplateException carrying the file path, so the method returns normally only
    /// with both fields assigned. _maxGenTwoValue is already 99 here because field initializers run
    /// before the constructor body.
    /// </summary>
    [MemberNotNull(nameof(_templates), nameof(_maxGenOneValue))]
    private void LoadTemplateFile(string templateFilePath)
    {
        log.Info("Loading '{0}'", templateFilePath);
        Count = 0;
        
        try
        {
            var doc = new XmlDocument();
            doc.Load(templateFilePath);
            if (doc.DocumentElement == null)
            {
                throw new InitializationException(nameof(doc.DocumentElement));
            }
            _maxGenOneValue = GetMaxGenOneValue(doc);
            // Each g1 value owns a row of 100 slots, for g2 from 0 to 99, so the largest key,
            // max*100+99, fits; an empty root still yields 100 slots.
            _templates = new RelationshipTemplate[(_maxGenOneValue + 1) * (_maxGenTwoValue + 1)];
            
            foreach (XmlElement element in doc.DocumentElement.ChildNodes)
            {
                var gen1 = element.GetAttributeInteger(kAttributeGenOne);
                var gen2 = element.GetAttributeInteger(kAttributeGenTwo);
                // For example g1=2 and g2=3 give slot 203. A duplicate g1/g2 pair overwrites the
                // earlier template but still adds to Count.
                var key = gen1 * 100 + gen2;
                var text1 = GetTemplateText(element, "a");
                var text2 = GetTemplateText(element, "f");
                var text3 = GetTemplateText(element, "m");
                _templates[key] = new RelationshipTemplate(text1, text2, text3);
                Count++;
            }
        }
        catch (Exception ex)
        {
            throw new RelationshipTemplateException(
                $"Error loading '{templateFilePath}': {ex.Message}",
                ex);
        }
        log.Info("Loaded {0} relationship templates", Count.ToString());
    }
    
    /// <summary>
    /// A missing child element gives empty text rather than null.
    /// </summary>
    private static string GetTemplateText(XmlElement element, string type)
    {
        var node = element.SelectSingleElement(type);
        return node == null
            ? string.Empty
            : node.GetChildNodeText();
    }

    /// <summary>
    /// Starts at zero, so a root with no children sizes the array for g1 = 0 only.
    /// </summary>
    private static int GetMaxGenOneValue(XmlDocument xmlDoc)
    {
        var maxValue = 0;
        if (xmlDoc.DocumentElement != null)
        {
            foreach (XmlElement element in xmlDoc.DocumentElement.ChildNodes)
            {
                var gen1 = element.GetAttributeInteger(kAttributeGenOne);
                maxValue = Math.Max(maxValue, gen1);
            }
        }

        return maxValue;
    }

    /// <summary>
    /// Returns null only for a null relationship. Lookup uses the same key layout as loading, so
    /// generation counts 2 and 3 read slot 203.
    /// </summary>
    public RelationshipTemplate? GetTemplate(Relationship? relationship)
    {
        if (relationship == null)
        {
            return null;
        }

        if (relationship.GenerationsToTarget > _maxGenOneValue)
        {
            return DistantRelationship;
        }
        
        if (relationship.GenerationsToSubject > _maxGenTwoValue)
        {
            return DistantRelationship;
        }

        var template = _templates[relationship.GenerationsToTarget * 100 + relationship.GenerationsToSubject];

        return template ?? DistantRelationship;
    }

    private const string kAttributeGenOne = "g1";
    private const string kAttributeGenTwo = "g2";
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());
    private RelationshipTemplate[] _templates;
    private int _maxGenOneValue;
    private readonly int _maxGenTwoValue = 99;
}
