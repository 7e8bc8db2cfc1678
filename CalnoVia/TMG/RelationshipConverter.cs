/*
 * Turns relationship table rows into families, in four passes that must run in order. First,
 * primary rows set each child's primary father or mother; a second primary parent of the same
 * gender is logged and dropped. Next, each person with a primary parent joins a primary family for
 * that father and mother pair, which is reused if one exists and created otherwise. Non-primary
 * rows are then grouped by child and placed into couple families or single-parent families. Last,
 * each row's tag type becomes a label on the child's participant entry for that parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalnoVia.Genealogy;
using CalnoVia.Utility;

namespace CalnoVia.TMG
{
    internal sealed class RelationshipConverter(Project project)
    {
        private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!);
        private readonly Project _project = project;


        /// <summary>
        /// The link is made in both directions: the family gets a participant, and the person gets
        /// the family. Nothing here checks whether the person is already in the family, so callers
        /// decide when to add.
        /// </summary>
        private static void AddFamilyMember(Family family, Person person, ParticipantCode participantCode, bool primary)
        {
            var participant = new Participant(person, participantCode, primary, null);
            family.Participants.Add(participant);
            person.Families.Add(family);
        }


        /// <summary>
        /// Attaches the label only in families where the child takes part as a child and the parent
        /// takes part as a parent. If either number is missing or unresolved, nothing happens;
        /// GetPerson has already logged the unresolved case.
        /// </summary>
        private void AddLabel(TmgRelationshipRow row, string label)
        {
            var parent = GetPerson(row, row.ParentNo, "parent");
            var child = GetPerson(row, row.ChildNo, "child");

            if (parent is null || child is null)
                return;

            for (int i = 0; i < child.Families.Count; ++i)
            {
                var family = child.Families[i];
                var childParticipant = family.Participants.Get(child);

                if (childParticipant is not null && childParticipant.IsChild)
                {
                    var parentParticipant = family.Participants.Get(parent);

                    if (parentParticipant is not null && parentParticipant.IsParent)
                        childParticipant.SetParentLabel(parent, label);
                }
            }
        }


        /// <summary>
        /// The non-primary rows are sorted by child number and then grouped, so each group holds
        /// every non-primary row for one child.
        /// </summary>
        private void AddNonPrimaryFamilies()
        {
            var nonPrimaryRows = GetNonPrimaryRelationshipsRows();
            var rowsByChild = GetNonPrimaryByChild(nonPrimaryRows);

            foreach (var childSet in rowsByChild)
                AddNonPrimaryFamilies(childSet);
        }


        /// <summary>
        /// A parent paired with a spouse goes through AddChildToFamily as a non-primary link. A
        /// lone parent goes into that parent's non-primary single-parent family by way of its own
        /// row.
        /// </summary>
        private void AddNonPrimaryFamilies(IGrouping<int, TmgRelationshipRow> childSet)
        {
            var couples = GetCouples(childSet);
            var child = _project.PersonConverter.ByPersonNumber(childSet.Key);

            if (child is null)
                return;

            for (int i = 0; i < couples.Count; ++i)
            {
                var couple = couples[i];

                if (couple.Spouse is not null)
                    AddChildToFamily(child, couple.Parent, couple.Spouse, false);
                else
                    ConvertNonPrimaryRelationship(couple.ParentRow!);
            }
        }


        /// <summary>
        /// Builds one entry per distinct parent of the child. A person already taken as someone's
        /// spouse is kept in ids, so that person's own row makes no second entry. Example: rows for
        /// parents 3 and 4 of the same child, where 3 and 4 are principals of one marriage tag,
        /// give the single couple (3, 4).
        /// </summary>
        private List<ParentOrCouple> GetCouples(IGrouping<int, TmgRelationshipRow> childSet)
        {
            var result = new List<ParentOrCouple>();
            var child = _project.PersonConverter.ByPersonNumber(childSet.Key);

            if (child is null)
                return result;

            var ids = new List<int>();

            foreach (var row in childSet)
            {
                var parent = _project.PersonConverter.ByPersonNumber(row.ParentNo);

                if (parent is not null && !ids.Contains(parent.ID))
                {
                    ids.Add(parent.ID);
                    var couple = new ParentOrCouple(parent, row);

                    // Only marriage tags in which this parent is a principal are checked. The
                    // first qualifying spouse is used, and the break stops the search.
                    foreach (var tag in parent.Tags.Where(tag => tag.TagType.Group == TagGroup.Marriage && tag.Participants.IsPrincipal(parent)))
                    {
                        var spouse = tag.Participants.GetOtherPrincipal(parent);

                        if (spouse is not null)
                        {
                            var spouseChild = GetRowByParent(spouse.Person, childSet);

                            // The spouse qualifies by having a row in this child's group, or by
                            // already being a parent of the child. In the second case spouseChild
                            // stays null.
                            if (spouseChild is not null || spouse.IsParentOf(child))
                            {
                                ids.Add(spouse.Person.ID);
                                couple.AddSpouse(spouse.Person, spouseChild);
                                break;
                            }
                        }
                    }

                    result.Add(couple);
                }
            }

            return result;
        }


        /// <summary>
        /// A linear scan that compares resolved person IDs rather than raw row numbers. It returns
        /// the first matching row, or null if none matches.
        /// </summary>
        private TmgRelationshipRow? GetRowByParent(Person parent, IGrouping<int, TmgRelationshipRow> childSet)
        {
            foreach (var row in childSet)
            {
                var person = _project.PersonConverter.ByPersonNumber(row.ParentNo);

                if (person is not null && person.ID == parent.ID)
                    return row;
            }

            return null;
        }


        /// <summary>
        /// The caller must pass a non-null child and at least one non-null parent; the
        /// null-forgiving operators rely on this. When the link is primary, every parent in the
        /// family is promoted to primary, so a reused couple family ends up with primary parents.
        /// </summary>
        private void AddChildToFamily(Person? child, Person? father, Person? mother, bool primary)
        {
            var family = GetMatchingFamily(father, mother);
            var childCode = Participant.CodeByGenderForChild(child!);
            AddFamilyMember(family!, child!, childCode, primary);

            if (primary)
            {
                foreach (var participant in family!.Participants)
                {
                    if (!participant.IsPrimary && participant.IsParent)
                        participant.IsPrimary = true;
                }
            }
        }


        /// <summary>
        /// Depends on Father and Mother, which ConvertPrimaryRelationships has already set. The
        /// check on either parent keeps AddChildToFamily from getting two nulls.
        /// </summary>
        private void AddPrimaryChildrenToFamilies()
        {
            foreach (var child in _project.PersonConverter.People)
            {
                if (child.Father != null || child.Mother != null)
                    AddChildToFamily(child, child.Father, child.Mother, true);
            }
        }


        /// <summary>
        /// Labels go last because AddLabel only searches families that already exist. Primary
        /// families are built before non-primary ones, so a non-primary link for the same couple is
        /// added to the existing couple family.
        /// </summary>
        internal void Convert()
        {
            ConvertPrimaryRelationships();
            AddPrimaryChildrenToFamilies();
            AddNonPrimaryFamilies();
            SetParentRelationshipLabels();
        }


        /// <summary>
        /// The child's gender-based child code is what is passed as the participant code.
        /// </summary>
        private void ConvertNonPrimaryRelationship(TmgRelationshipRow row)
        {
            var parent = GetPerson(row, row.ParentNo, "parent");
            var child = GetPerson(row, row.ChildNo, "child");

            if (parent is not null && child is not null)
            {
                var family = GetSingleParentFamily(parent, false);
                var parentCode = Participant.CodeByGenderForChild(child);
                AddFamilyMember(family, child, parentCode, false);
            }
        }


        /// <summary>
        /// Rows whose parent or child number is zero or negative are skipped without logging.
        /// Numbers that do not resolve are logged. When a duplicate is found, the first primary
        /// parent of that gender is kept.
        /// </summary>
        private void ConvertPrimaryRelationship(TmgRelationshipRow row)
        {
            int parentNo = row.ParentNo;
            int childNo = row.ChildNo;

            if (parentNo > 0 && childNo > 0)
            {
                var parent = _project.PersonConverter.ByPersonNumber(parentNo);

                if (parent is null)
                {
                    PersonNotFound(row, "parent");
                    return;
                }

                var child = _project.PersonConverter.ByPersonNumber(childNo);

                if (child is null)
                {
                    PersonNotFound(row, "child");
                    return;
                }

                if (HasMultiplePrimaryParents(parent, child))
                    return;

                child.SetPrimaryParent(parent);
            }
        }


        /// <summary>
        /// Only genders 'F' and 'M' can clash, against Mother and Father respectively; any other
        /// gender counts as no duplicate. A parent already set to the same person also returns true
        /// and is logged.
        /// </summary>
        private static bool HasMultiplePrimaryParents(Person parent, Person child)
        {
            Person? existing;
            string label;

            switch (parent.Gender)
            {
                case 'F':
                    if (child.Mother is null)
                        return false;

                    existing = child.Mother;
                    label = "Mother";
                    break;

                case 'M':
                    if (child.Father == null)
                        return false;

                    existing = child.Father;
                    label = "Father";
                    break;

                default:
                    return false;
            }

            log.Error($"Duplicate primary {label} #{parent.ID} found for child #{child.ID}, existing {label} is #{existing!.ID}");
            return true;
        }


        private void ConvertPrimaryRelationships()
        {
            foreach (var row in _project.RelationshipTable)
            {
                if (row.Primary)
                    ConvertPrimaryRelationship(row);
            }
        }


        /// <summary>
        /// For a couple, the father's families are searched for one where the mother is his spouse;
        /// if none matches, a new family is made with both as primary parents. For one parent, that
        /// parent's primary single-parent family is used.
        /// </summary>
        private Family? GetMatchingFamily(Person? father, Person? mother)
        {
            if (father is not null && mother is not null)
            {
                // Look for an existing family containing both father and mother
                foreach (var family in father.Families)
                {
                    var spouse = family.Participants.GetSpouseOf(father);

                    if (spouse is not null && spouse.Person == mother)
                        return family;
                }

                // Create a new family
                var newFamily = new Family(_project.GetNextFamilyID());
                AddFamilyMember(newFamily, father, Participant.CodeByGenderForParent(father), true);
                AddFamilyMember(newFamily, mother, Participant.CodeByGenderForParent(mother), true);
                return newFamily;
            }
            else if (father is not null)
            {
                return GetSingleParentFamily(father, true);
            }
            else
            {
                return GetSingleParentFamily(mother!, true);
            }
        }


        /// <summary>
        /// GroupBy yields groups in the order their keys first appear. Because the list is already
        /// sorted, the groups come out by ascending child number.
        /// </summary>
        private static IEnumerable<IGrouping<int, TmgRelationshipRow>> GetNonPrimaryByChild(List<TmgRelationshipRow> nonPrimaryRows)
        {
            return nonPrimaryRows.GroupBy(row => row.ChildNo);
        }


        private List<TmgRelationshipRow> GetNonPrimaryRelationshipsRows()
        {
            var result = new List<TmgRelationshipRow>(64);

            foreach (var row in _project.RelationshipTable)
            {
                if (!row.Primary)
                    result.Add(row);
            }

            result.Sort(SortByChild);
            return result;
        }


        /// <summary>
        /// An ID of zero or less returns null and logs nothing. A positive ID that does not resolve
        /// returns null and is logged against the row.
        /// </summary>
        private Person? GetPerson(TmgRelationshipRow row, int id, string label)
        {
            if (id <= 0)
                return null;

            var person = _project.PersonConverter.ByPersonNumber(id);

            if (person is null)
                PersonNotFound(row, label);

            return person;
        }


        /// <summary>
        /// Reuses the first of the parent's families that has no spouse for the parent and whose
        /// primary flag on the parent matches the request. Otherwise a new family is made, so this
        /// path gives each parent at most one single-parent family per flag value.
        /// </summary>
        private Family GetSingleParentFamily(Person parent, bool primary)
        {
            foreach (var family in parent.Families)
            {
                if (family.Participants.GetSpouseOf(parent) == null)
                {
                    var participant = family.Participants.Get(parent);

                    if (participant != null && participant.IsPrimary == primary)
                        return family;
                }
            }

            var singleParentFamily = new Family(_project.GetNextFamilyID());
            AddFamilyMember(singleParentFamily, parent, Participant.CodeByGenderForParent(parent), primary);
            return singleParentFamily;
        }


        private static void PersonNotFound(TmgRelationshipRow row, string field)
        {
            log.Error($"Error loading {field} for relationship record");
            log.Info(row.ToString());
        }


        /// <summary>
        /// A failure on one row is logged together with the resolved IDs of both people, and the
        /// loop moves on to the next row.
        /// </summary>
        private void SetParentRelationshipLabels()
        {
            foreach (var row in _project.RelationshipTable)
            {
                if (row.ParentNo > 0 && row.ChildNo > 0)
                {
                    try
                    {
                        var tagType = _project.TagTypes.GetTagType(row.TagTypeID);
                        var label = ParentRelationshipKey.GetStandardKey(tagType.Name);

                        // This is the primary parent/child birth relationship
                        if (label == "birth" && row.Primary)
                            continue;

                        int i = label.IndexOf('-');

                        // Remove any prefix like Birth-
                        if (i != -1 && i < label.Length - 1)
                            label = label[(i + 1)..].ToLower();

                        AddLabel(row, label);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error loading relationship tag #{0}: {1}", row.ID.ToString("N0"), ex.Message);
                        log.Info("Parent={0}, Child={1}", _project.PersonConverter.GetIdsForPersonNumber(row.ParentNo), _project.PersonConverter.GetIdsForPersonNumber(row.ChildNo));
                        log.Info(row.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Ascending order by child number, used to sort the non-primary rows before grouping.
        /// </summary>
        private static int SortByChild(TmgRelationshipRow x, TmgRelationshipRow y)
        {
            return x.ChildNo.CompareTo(y.ChildNo);
        }
    }
}
