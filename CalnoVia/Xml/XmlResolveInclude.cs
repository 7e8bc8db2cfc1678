using System.IO;
using System.Reflection;
using System.Xml;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Xml;

/// <summary>
/// Default IXmlResolveInclude implementation.
/// </summary>
/// <remarks>
/// XmlResolveInclude supports both resource: prefixed references, which load XML documents embedded as resources within the
/// current executing assembly, and plain file references, which load XML documents from the file system relative to its base path.
/// </remarks>
public class XmlResolveInclude : IXmlResolveInclude
{
    private readonly ResourceLoader resourceLoader;
    private string _basePath;

    /// <summary>
    /// Gets or sets the base document path to file resolution.
    /// </summary>
    /// <value>The base path.</value>
    public string BasePath
    {
        get => _basePath;
        // The setter normalizes separators. MemberNotNull lets the constructor satisfy nullable
        // analysis by assigning through BasePath.
        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(_basePath))]
        set => _basePath = value.AdjustSeparatorCharactor();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XmlResolveInclude"/> class.
    /// </summary>
    public XmlResolveInclude()
        : this(string.Empty)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XmlResolveInclude"/> class.
    /// </summary>
    /// <param name="basePath">Base path where file references may be found.</param>
    public XmlResolveInclude(string basePath)
    {
        resourceLoader = new ResourceLoader();
        // Goes through the property so the constructor argument is normalized too.
        BasePath = basePath;
    }

    /// <summary>
    /// Adds the given <see cref="Assembly"/> to the search path for Resource references.
    /// </summary>
    /// <param name="assembly">An <see cref="Assembly"/> instance.</param>
    /// <remarks>By adding one or more assemblies to the resolver, the caller can decide which assemblies contain resources referenced by the resolver.</remarks>
    public void AddAssembly(Assembly assembly)
    {
        resourceLoader.AddAssembly(assembly);
    }

    /// <summary>
    /// Resolves the specified reference.
    /// </summary>
    /// <param name="reference">Either &quot;resource:resources.xml&quot; for assembly embedded resources or &quot;relative/path/resources.xml&quot; for disk-based resources.</param>
    /// <returns>Resolved XML document.</returns>
    /// <exception cref="System.IO.InvalidDataException">Thrown if the resolved XML document is not found.</exception>
    /// <remarks><para>If <paramref name="reference" /> starts with "resource:", the reference content appears as a resource embedded in
    /// one of the resolver's referenced assemblies (see AddAssembly), otherwise the content is loaded from the file system at the
    /// current BasePath.</para>
    /// <para>The following two examples behave the same: If &#39;reference&#39; is &quot;resource:Sample.XmlDocument.xml&quot;, this
    /// resolver looks in its list of assemblies and tries to load the XML document from the embedded resource declared by the
    /// assembly's CalnoVia.Sample.Xml.XmlDocuemnt.cs file.  If &#39;reference&#39; is &quot;../treatments/voltar.xml&quot; and
    /// this resolver's BasePath is set to &quot;C:/Users/test/sample/xml&quot;, the reference could equally be read from
    /// &quot;C:/Users/test/sample/xml/../treatments/voltar.xml&quot; or &quot;C:/Users/test/sample/treatments/voltar.xml&quot; or
    /// &quot;C:/Users/test/treatments/voltar.xml&quot;.</para></remarks>
    public XmlDocument Resolve(string reference)
    {
        // The prefix match ignores case, so "Resource:a.xml" is treated as an embedded resource.
        if (reference.StartsWithIgnoreCase("resource:"))
        {
            return ResolveResource(reference);
        }

        return ResolveFile(reference);
    }

    private XmlDocument ResolveResource(string reference)
    {
        string name = reference.GetSuffixAfter("resource:");

        // A null stream becomes InvalidDataException naming the resource.
        Stream stream = resourceLoader.GetStream(name) ?? throw new InvalidDataException("XML document resource " + name + " not found");
        // The stream is disposed once loading completes. The returned document does not need it.
        using (stream)
        {
            using XmlReader reader = XmlReader.Create(stream);
            XmlDocument document = new XmlDocument();
            document.Load(reader);
            return document;
        }
    }

    /// <summary>
    /// The reference is combined, not normalized, so ".." segments pass through to the file system.
    /// If the reference is rooted, Path.Combine ignores BasePath. An empty BasePath resolves
    /// against the current directory.
    /// </summary>
    private XmlDocument ResolveFile(string reference)
    {
        // this should take the current BasePath and $reference and resolve them to an actual file path.
        string fileReference = Path.Combine(BasePath, reference.AdjustSeparatorCharactor());
        XmlDocument document = new XmlDocument();
        // Missing or malformed files surface as the exception thrown by XmlDocument.Load.
        document.Load(fileReference);
        return document;
    }
}
