/*
 * An indexed list of ethnicity entries that can be appended to, plus a reader that returns an
 * ethnicity string and the father and mother IDs for an ID.
 */
namespace CalnoVia.Genealogy;


internal interface IEthnicity
{
    int Count { get; }

    EthnicityEntry this[int index] { get; }

    EthnicityEntry GetItem(int index);

    void Add(EthnicityEntry entry);
}

public interface IEthnicityReader
{
    string GetEthnicity(int id);

    int GetFather(int id);

    int GetMother(int id);
}
