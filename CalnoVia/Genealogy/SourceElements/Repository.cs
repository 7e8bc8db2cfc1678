/*
 * Resolves a repository reference through a string transform chain. LoadRepository sits at the
 * start of the chain, parses the value as an id and looks the repository up. With no parameters
 * registered it returns the name; otherwise the value passes on, and each ADDRESS or LOCATION
 * transform replaces it with the address. A non-numeric value passes through unchanged with no
 * repository, so later transforms yield an empty string.
 */
using CalnoVia.Text;

namespace CalnoVia.Genealogy.SourceElements
{
    class Repository : ITransformedSourceElement
    {
        private int parameterCount;
        Genealogy.Repository _repository = null;

        public Repository(StringTransforms transforms)
        {
            parameterCount = 0;
            transforms.AddAtStart(LoadRepository);
        }

        public bool AddParameter(StringTransforms transforms, string parameter)
        {
            bool rslt = true;
            if (parameter == "ADDRESS" || parameter == "LOCATION")
            {
                transforms.Add(GetLocation);
                parameterCount += 1;
            }
            else
            {
                rslt = false;
            }
            return rslt;
        }

        private string GetLocation(string s) => _repository?.Parts["Address"] ?? string.Empty;

        private string GetName(string s) => _repository?.Parts["Name"] ?? string.Empty;

        private string LoadRepository(string s)
        {
            int id;
            _repository = null;
            if (int.TryParse(s, out id))
            {
                _repository = Database.Repositories.GetItemOrNull(id);
                // The count is checked when the transform runs, after AddParameter calls have been
                // made.
                if (this.parameterCount == 0)
                {
                    return GetName(s);
                }
            }
            return s;
        }
    }
}
