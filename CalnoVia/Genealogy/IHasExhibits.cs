/*
 * Implemented by anything that carries an Exhibits value.
 */
namespace CalnoVia.Genealogy;

public interface IHasExhibits
{
    Exhibits Exhibits { get; }
}
