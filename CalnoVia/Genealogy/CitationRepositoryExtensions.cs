/*
 * Finds a citation's repository link by asking each repository in list order and returning the
 * first one that answers. Returns an empty string when there is no href part or no repository
 * answers.
 */
using CalnoVia.Utility;
using CalnoVia.Text;

namespace CalnoVia.Genealogy;

internal static class CitationRepositoryExtensions
{
    public static string GetLink(this List<CitationRepository> repositories, Citation citation, INamedParts parts)
    {
        if (citation.HrefPart.IsNullOrEmpty())
        {
            return string.Empty;
        }
        for (int i = 0; i < repositories.Count; i++)
        {
            if (repositories[i].TryGetLink(citation.HrefPart!, parts, out string link))
            {
                return link;
            }
        }
        return string.Empty;
    }

}
