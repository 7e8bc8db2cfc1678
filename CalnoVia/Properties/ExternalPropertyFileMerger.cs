/*
 * Merges a transaction XML file into a master XML file and saves the result over the master file.
 * Each record under /p/p in the transaction file is flagged with c="1" and matched to a master
 * record by the v value of its "{recordKey}.name" child. A matching master record is replaced;
 * otherwise the record is appended under the master parent. Merge must set masterParent before the
 * helper methods run, because they use it.
 */
using System.IO;
using System.Xml;

using CalnoVia.Text;
using CalnoVia.Xml;

namespace CalnoVia.Properties;

/// <summary>
/// Merges multi-part records containing key-value properties pairs.
/// </summary>
public class ExternalPropertyFileMerger(string masterPath, string transactionPath, string recordKey)
{
    #region Private XML Fields
    private const string kChangedAttribute = "c";
    private const string kChangedValue = "1";
    private const string kValueAttribute = "v";
    #endregion

    #region XPath Selectors
    private const string kSelectTransactions = "/p/p/p";
    private const string kSelectParentElement = "/p/p";
    /// <summary>
    /// {0} receives the record key inside quotes, and {1} receives the name already passed through
    /// XPathQuotedTerm, so the pattern adds no quotes around it.
    /// </summary>
    private const string kSelectExistingElement = "p[p[@k='{0}.name' and @v={1}]]";
    private const string kSelectNameElement = "p[@k='{0}.name']";
    #endregion

    // Set after loading
    private XmlElement? masterParent;

    #region Methods

    /// <summary>
    /// Merge the records from the transaction file into the master file.
    /// Throws a System.IO.InvalidDataException if no master parent element exists.
    /// </summary>
    public void Merge()
    {
        // With no transaction file, the master file is not loaded or rewritten.
        if (!File.Exists(transactionPath))
        {
            return;
        }

        var masterDocument = GetDocument(masterPath);
        masterParent = masterDocument.SelectSingleElement(kSelectParentElement);
        if (masterParent == null)
        {
            throw new InvalidDataException("No master parent element");
        }

        var transactions = GetDocument(transactionPath).GetNodeList(kSelectTransactions);
        foreach (var transactionNode in transactions)
        {
            if (transactionNode is not XmlElement transactionElement)
            {
                continue;
            }

            // The flag is set before import so that the copy in the master carries c="1", which
            // ExternalPropertyFileFilter later uses to tell changed records from unchanged ones.
            transactionElement.SetAttribute(kChangedAttribute, kChangedValue);
            AddOrReplace(masterDocument, transactionElement);
        }

        masterDocument.WriteToUtf8File(masterPath);
    }

    private void AddOrReplace(XmlDocument master, XmlElement tranElement)
    {
        string declaration = GetName(tranElement);
        // A record with no name child, or with an empty v, is skipped entirely.
        if (declaration.IsNullOrEmpty())
        {
            return;
        }

        string selectElement = string.Format(kSelectExistingElement, recordKey, declaration.XPathQuotedTerm());
        // Only direct children of the master parent are searched, and a single match is taken.
        XmlElement? masterElement = masterParent?.SelectSingleElement(selectElement);

        if (masterElement != null)
        {
            ReplaceElement(masterElement, tranElement);
        }
        else
        {
            AddElement(master, tranElement);
        }
    }

    private string GetName(XmlElement tranElement)
    {
        string selectElement = string.Format(kSelectNameElement, recordKey);
        var element = tranElement.SelectSingleElement(selectElement);
        if (element == null)
        {
            return string.Empty;
        }

        return element.GetAttributeValue(kValueAttribute, "");
    }

    private void AddElement(XmlDocument master, XmlElement tranElement)
    {

        // The deep import copies the record and its descendants into the master document, because
        // nodes from another document cannot be appended directly.
        var node = master.ImportNode(tranElement, true);
        masterParent!.AppendChild(node);
    }

    private void ReplaceElement(XmlNode masterElement, XmlElement tranElement)
    {
        XmlNode? node = masterElement.OwnerDocument!.ImportNode(tranElement, true);
        // Replacing in place keeps the record's position among its siblings.
        masterParent!.ReplaceChild(node, masterElement);
    }

    static XmlDocument GetDocument(string documentPath)
    {
        var document = new XmlDocument();
        document.Load(documentPath);
        return document;
    }

    #endregion
}
