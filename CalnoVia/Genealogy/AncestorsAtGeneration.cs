/*
 * Collects the ancestors exactly a given number of generations up from a subject by walking father
 * lines before mother lines.
 */
using System.Collections.Generic;

namespace CalnoVia.Genealogy;

public sealed class AncestorsAtGeneration
{
    private List<Person> _list;

    public AncestorsAtGeneration(Person subject, int generations, bool acceptLast)
    {
        this.Subject = subject;
        this.Generations = generations;
        this.AcceptLast = acceptLast;
    }

    public bool AcceptLast { get; private set; }

    public int Generations { get; private set; }

    public Person Subject { get; private set; }

    /// <summary>
    /// Each call starts a fresh list. With Generations 0 the result is the subject alone.
    /// </summary>
    public IList<Person> GetAncestors()
    {
        this._list = [];
        GetAncestorsInt(this.Subject, 0);
        return this._list;
    }

    private void GetAncestorsInt(Person person, int generation)
    {
        // A missing parent is simply skipped, while a person with neither parent becomes a dead
        // end.
        if (generation < this.Generations && person.Father != null && person.Mother != null)
        {
            GetAncestorsInt(person.Father, generation + 1);
            GetAncestorsInt(person.Mother, generation + 1);
        }
        else if (generation < this.Generations && person.Father != null)
        {
            GetAncestorsInt(person.Father, generation + 1);
        }
        else if (generation < this.Generations && person.Mother != null)
        {
            GetAncestorsInt(person.Mother, generation + 1);
        }
        else if (generation == this.Generations || this.AcceptLast)
        {
            if (!this._list.Contains(person))
            {
                this._list.Add(person);
            }
        }
    }
}
