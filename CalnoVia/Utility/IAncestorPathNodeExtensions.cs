namespace CalnoVia.Utility;

public static class IAncestorPathNodeExtensions
{
    /// <summary>
    /// The names from the root down to this node, joined by the separator, e.g. "INDI.BIRT._X".
    /// </summary>
    public static string GetPath(this IAncestorPathNode node, string separator)
    {
        var names = new List<string>();
        for (IAncestorPathNode? n = node; n != null; n = n.ParentNode)
            names.Add(n.NodeName);
        names.Reverse();

        return string.Join(separator, names);
    }
}
