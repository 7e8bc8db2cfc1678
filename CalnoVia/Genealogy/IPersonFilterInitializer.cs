/*
 * Hook that sets up a PersonFilter it is handed.
 */
namespace CalnoVia.Genealogy;

public interface IPersonFilterInitializer
{
    void Initialize(PersonFilter personFilter);
}
