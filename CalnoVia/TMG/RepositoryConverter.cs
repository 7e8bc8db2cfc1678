/*
 * Builds repositories from repository table rows into a collection indexed by ID. Each repository
 * gets its name, memo parts, reference ID and an optional place and address.
 * ConvertRepositoryPeople is a later pass: it looks repositories up by row ID, so Convert must run
 * first. Where a row links a person who can be resolved, it replaces the repository name with that
 * person's formatted name.
 */
using System;
using CalnoVia.Genealogy;
using CalnoVia.Utility;


namespace CalnoVia.TMG
{
    public sealed class RepositoryConverter
    {
        private readonly Project _project;
        private readonly IPrinterCodes _codes;
        private readonly IndexById<Repository> _repositories;

        public Repository this[int id] { get { return _repositories[id]; } }
        public IndexById<Repository> Repositories { get { return _repositories; } }


        internal RepositoryConverter(Project project)
        {
            _project = project;
            _codes = project.PrinterCodes;
            // The size is HighestID + 1, so the highest row ID is a valid index.
            _repositories = new IndexById<Repository>(project.RepositoryTable.HighestID + 1);
        }

        internal void Convert()
        {
            foreach (var repositoryRow in _project.RepositoryTable)
            {
                ConvertRepository(repositoryRow);
            }
        }


        private void ConvertRepository(TmgRepositoryRow row)
        {
            var repository = new Repository(row.ID);

            repository.Parts["Name"] = row.Name;
            // Source is shared state on the printer codes, and it is set before the memo is split.
            _codes.Source = $"repository #{row.ID}";
            Memo.GetSplitParts(_codes, repository.Parts, "RM", row.Note, _project);
            repository.Parts["ReferenceId"] = row.REF_ID.ToString();

            // Place IDs of 0 and 1 give the repository no place and no address.
            if (row.PlaceID > 1)
            {
                var place = _project.PlaceConverter[row.PlaceID];
                repository.Place = place;
                repository.Parts["Address"] = place.Format((IPartsFormat?)null);
            }

            _repositories.AddItem(repository, repository.ID);
        }


        internal void ConvertRepositoryPeople()
        {
            foreach (var row in _project.RepositoryTable)
            {
                // A person number of 0 means no linked person. An empty formatted name leaves the
                // original name in place.
                if (row.RPERNO != 0)
                {
                    var repository = _repositories[row.ID];
                    string name = GetPersonName(row.RPERNO);

                    if (!string.IsNullOrEmpty(name))
                        repository.Parts["Name"] = name;
                }
            }
        }


        private string GetPersonName(int personNumber)
        {
            var person = _project.PersonConverter.ByPersonNumber(personNumber);

            if (person is null)
                return string.Empty;

            return person.Name.Format((IPartsFormat)null, default(PartsFormatType));
        }
    }
}
