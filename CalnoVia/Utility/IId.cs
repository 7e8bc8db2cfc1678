/*
 * Anything that carries an integer ID, read-only through this interface.
 */
namespace CalnoVia.Utility;

public interface IId
{
    int ID { get; }
}
