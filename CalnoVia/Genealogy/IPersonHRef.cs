/*
 * Builds link targets for persons by ID: hrefs, including one from a current person's group and
 * page, group and page paths, page-to-page hrefs, and a link or plain name.
 */
namespace CalnoVia.Genealogy;

public interface IPersonHRef
{
    string GetFullHRef(int id);

    string GetGroupPathByPersonID(int id);

    string GetHRef(int id);

    string GetHRef(PersonGroupAndPage currentPersonLocation, int id);

    string GetLinkOrName(int id, string name);

    string GetPageHRef(int currentPageNumber, int targetPageNumber);

    string GetPagePathByPersonID(int id);
}
