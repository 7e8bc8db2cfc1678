using System.Xml;

using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// Removes unchanged processing records from a machine generated XML file
/// containing a tree of key-value properties pairs.
/// </summary>
public class ExternalPropertyFileFilter(string inputFilePath)
{
    #region Private XML Fields
    private const string kChangedAttribute = "c";
    #endregion

    #region XPath Selectors
    /// <summary>
    /// Only records that are direct children of the second-level p element are filtered; deeper
    /// nested elements are kept or removed along with their record.
    /// </summary>
    private const string kSelectParentElement = "/p/p";
    private const string kSelectUnchangedElements = "p[not(@c)]";
    private const string kSelectChangedElements = "p[@c]";
    #endregion
    #region Methods

    /// <summary>
    /// Removes unchanged processing records from a machine generated XML file.
    /// </summary>
    public void RemoveUnchanged()
    {
        var inputDocument = GetDocument(inputFilePath);
        // When the file has no /p/p element, it is returned from without being saved.
        if (inputDocument.SelectSingleNode(kSelectParentElement) is not XmlElement inputParent)
        {
            return;
        }

        var inputNodes = inputParent.GetNodeList(kSelectUnchangedElements);
        if (inputNodes == null)
        {
            return;
        }

        foreach (var inputNode in inputNodes)
        {
            if (inputNode is not XmlElement inputElement)
            {
                continue;
            }

            // The selector only matches direct children of inputParent, so this removes the record
            // from inputParent.
            inputElement.ParentNode.RemoveChild(inputElement);
        }

        inputDocument.Save(inputFilePath);
    }
    #endregion

    /// <summary>
    /// Marks all versioned elements as being unchanged.
    /// Edits the file in place.
    /// </summary>
    public void SetAllUnchanged()
    {
        var inputDocument = GetDocument(inputFilePath);
        if (inputDocument.SelectSingleNode(kSelectParentElement) is not XmlElement inputParent)
        {
            return;
        }

        var inputNodes = inputParent.GetNodeList(kSelectChangedElements);
        if (inputNodes == null)
        {
            return;
        }

        foreach (var inputNode in inputNodes)
        {
            if (inputNode is not XmlElement inputElement)
            {
                continue;
            }

            // Without the c attribute the record matches the unchanged selector, so a later
            // RemoveUnchanged call deletes it.
            inputElement.RemoveAttribute(kChangedAttribute);
        }

        // The file is written only after all change marks are cleared.
        inputDocument.WriteToUtf8File(inputFilePath);
    }

    static XmlDocument GetDocument(string documentPath)
    {
        var document = new XmlDocument();
        document.Load(documentPath);
        return document;
    }
}
