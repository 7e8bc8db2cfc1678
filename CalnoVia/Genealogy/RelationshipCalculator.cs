/*
 * Finds how a person is related to a fixed target through Father and Mother links. The constructor
 * stores every ancestor of the target in a table keyed by ID, with its shortest generation count
 * and the child it was reached through. FindRelationship searches a subject's ancestors for the
 * table entry with the lowest combined count, sets CommonAncestor and caches the answer under the
 * subject's ID. The line methods walk stored child links or parents between a person and the
 * target. A fixed ID stack limits how deep the subject search can recurse.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public sealed class RelationshipCalculator
{
    private const int kMaxLine = 256;
    private const string kIdStackDepthExceeded = "Maximum stack exceeded (circular relationship)";
    /// <summary>
    /// Stack capacity, and also each count of the starting closest relationship in
    /// FindRelationship, so the search total starts at 2048.
    /// </summary>
    private const int kIdStackMax = 1024;
    private const int kIdStackItemsToShow = 36;

    private readonly int[] _idStack;
    private readonly IndexById<Person> _people;
    /// <summary>
    /// Target ancestors store their own ID as SubjectId with GenerationsToSubject 0; subjects
    /// resolved by FindRelationship store the common ancestor's ID and SubjectChildId 0.
    /// </summary>
    private readonly Dictionary<int, Relationship> _relationships;
    /// <summary>
    /// Scratch buffer: index 0 holds the subject, and each deeper index holds the next parent
    /// toward the target.
    /// </summary>
    private Person[]? _line;
    private int _idStackCount;

    public RelationshipCalculator(IndexById<Person> people, Person person)
    {
        _people = people;
        Target = person;
        Spouse = null;

        _relationships = [];

        _idStack = new int[kIdStackMax];
        AddTargetAncestors(person, 0, 0);
    } // public RelationshipCalculator(IndexById<Person>, Person)

    public RelationshipCalculator(IndexById<Person> people, Person person, Person spouse)
        : this(people, person) =>
        Spouse = spouse;

    public Person? CommonAncestor { get; private set; }
    public Person Target { get; }
    public Person? Spouse { get; }

    /// <summary>
    /// A person already stored with an equal or smaller count is left alone, and its ancestors are
    /// not revisited, which also ends loops in parent links. A shorter path overwrites the count
    /// and child link, then revisits the ancestors so their counts shrink too.
    /// </summary>
    private void AddTargetAncestors(Person? subject, int generationsToTarget, int subjectChildId)
    {
        if (subject == null)
            return;
        PushSubjectToStack(subject);

        try
        {
            Relationship? relationship = FindSubject(subject);
            if (relationship == null)
                AddSubject(subject, generationsToTarget, 0, subjectChildId);
            else
            {
                // Returning here still runs the pop in finally, and it skips both parent calls.
                if (relationship.GenerationsToTarget <= generationsToTarget)
                    return;
                relationship.GenerationsToTarget = generationsToTarget;
                relationship.SubjectChildId = subjectChildId;
            } // else
        } // try
        finally
        {
            PopSubjectFromStack(subject);
        } // finally

        AddTargetAncestors(subject.Father, generationsToTarget + 1, subject.ID);
        AddTargetAncestors(subject.Mother, generationsToTarget + 1, subject.ID);
    } // private void AddTargetAncestors(Person?, int, int)

    private void AddSubject(Person subject, int generationsToTarget, int generationsToSubject, int subjectChildId) =>
        _relationships.Add(subject.ID, new Relationship(subject.ID, generationsToTarget, generationsToSubject,
            subjectChildId));

    private Relationship? FindSubject(Person person)
    {
        _ = _relationships.TryGetValue(person.ID, out Relationship? relationship);

        return relationship;
    } // private Relationship? FindSubject(Person)

    /// <summary>
    /// The table answers directly for the target, its ancestors and subjects resolved earlier;
    /// otherwise the ancestor search runs. CommonAncestor is set only for a non-null result.
    /// </summary>
    public Relationship? FindRelationship(Person subject)
    {
        Relationship? relationship = FindSubject(subject);

        if (relationship != null)
        {
            // A count of 0 means the link runs through the target itself; otherwise SubjectId
            // names the common ancestor.
            if (relationship.GenerationsToTarget == 0)
                CommonAncestor = Target;
            else
                CommonAncestor = _people[relationship.SubjectId];
        } // if
        else
        {
            // Use kIdStackMax, as this will limit the amount of work done and
            // ideally cause the recursion to end quickly.
            var closest = new Relationship(-1, kIdStackMax, kIdStackMax, 0);
            try
            {
                // Example: the target's father F is stored with count 1. For the target's sibling
                // S, the search climbs to F: 1 + 0 + 1 = 2 beats 2048, giving counts 1 and 1 with
                // CommonAncestor F. The mother's total of 2 is not smaller, so F stays.
                relationship = FindClosestRelationship(subject, 0, closest);
                // A SubjectId of -1 survives only when no entry was reached; a found result
                // carries SubjectId 0, so the cached copy takes its ID from CommonAncestor.
                if (relationship.SubjectId != -1)
                    _relationships.Add(subject.ID, new Relationship(CommonAncestor!.ID, relationship.GenerationsToTarget,
                        relationship.GenerationsToSubject, 0));
                else
                    relationship = null;
            } // try
            catch (RelationshipIdStackException)
            {
                throw new RelationshipIdStackException(kIdStackDepthExceeded);
            } // catch
        } // else

        return relationship;
    } // public Relationship? FindRelationship(Person)

    private Relationship FindClosestRelationship(Person? subject, int generationsToSubject, Relationship currentClosest)
    {
        if (subject == null)
            return currentClosest;
        PushSubjectToStack(subject);

        try
        {
            Relationship? relationship = FindSubject(subject);
            if (relationship != null)
            {
                // If the sum of generation counts (degrees of relationship)
                // are less than the the sum of generation counts so far, note
                // that as the closest relationship
                if (relationship.GenerationsToTarget + relationship.GenerationsToSubject +
                    generationsToSubject < currentClosest.GenerationsToTarget + currentClosest.GenerationsToSubject)
                {
                    var newClosest = new Relationship(0, relationship.GenerationsToTarget,
                        relationship.GenerationsToSubject + generationsToSubject, subject.ID);
                    SetCommonAncestor(relationship);

                    return newClosest;
                } // if

                return currentClosest;
            } // if

            // Climbing on only pays while the generations climbed stay below the best total. In a
            // loop of parent links, each call adds one generation, so the 1024-entry stack fills
            // first and throws.
            if (generationsToSubject < (currentClosest.GenerationsToTarget + currentClosest.GenerationsToSubject))
            {
                relationship = FindClosestRelationship(subject.Father, generationsToSubject + 1, currentClosest);
                relationship = FindClosestRelationship(subject.Mother, generationsToSubject + 1, relationship);

                return relationship;
            } // if

            return currentClosest;
        } // try
        finally
        {
            PopSubjectFromStack(subject);
        } // finally
    } // private Relationship FindClosestRelationship(Person?, int, Relationship)

    /// <summary>
    /// Follows each entry's SubjectChildId from the ancestor toward the target. It stops after the
    /// descendant's ID, after the target's own child ID 0, or when a person has no entry. Example:
    /// grandfather G, father F and target T give [G, F, T] for descendantId T.ID, and [G, F, T, 0]
    /// for an unrelated ID.
    /// </summary>
    public List<int> GetLineOfAscent(int ancestorId, int descendantId)
    {
        var line = new List<int> { ancestorId };
        do
        {
            Relationship? relationship = FindSubject(_people[ancestorId]!);
            if (relationship == null)
                break;
            ancestorId = relationship.SubjectChildId;
            line.Add(ancestorId);
        } while ((ancestorId != 0) && (ancestorId != descendantId));

        return line;
    } // public List<int> GetLineOfAscent(int, int)

    private void SetCommonAncestor(Relationship relationship)
    {
        if (relationship.GenerationsToTarget == 0)
            CommonAncestor = Target;
        else
            CommonAncestor = _people[relationship.SubjectId];
    } // private void SetCommonAncestor(Relationship)

    /// <summary>
    /// This will walk from the subject back up to the target.
    /// </summary>
    public List<Person>? GetLineOfDescent(Person subject)
    {
        _line ??= new Person[kMaxLine];

        // Only the target and its descendants qualify, since their common ancestor resolves to the
        // target.
        if ((FindRelationship(subject) == null) || (CommonAncestor!.ID != Target.ID))
            return null;

        if (subject == Target)
            return [subject];

        // The returned index is where the target sits in _line, so the copy runs target first and
        // ends with the subject.
        int sharedIndex = GetLineOfDescent(subject, 0);
        if (sharedIndex == kMaxLine)
            return null;

        var line = new List<Person>(sharedIndex);
        while (sharedIndex >= 0)
            line.Add(_line[sharedIndex--]);

        return line;
    } // public List<Person>? GetLineOfDescent(Person)

    /// <summary>
    /// Steps to whichever parent GetSubjectDepth reports closer to the target, taking the father on
    /// a tie. Example: a father two generations below the target beats an unrelated mother at 256.
    /// </summary>
    private int GetLineOfDescent(Person subject, int depth)
    {
        _line![depth] = subject;
        if (subject == Target)
            return depth;

        int fatherDepth = GetSubjectDepth(subject.Father);
        int motherDepth = GetSubjectDepth(subject.Mother);
        if (fatherDepth != kMaxLine && fatherDepth <= motherDepth)
            return GetLineOfDescent(subject.Father!, depth + 1);

        if (motherDepth < fatherDepth)
            return GetLineOfDescent(subject.Mother!, depth + 1);

        return -1;
    } // private int GetLineOfDescent(Person, int)

    private int GetSubjectDepth(Person? person)
    {
        if (person == null)
            return kMaxLine;

        Relationship? relationship = FindRelationship(person);
        if ((relationship == null) || (CommonAncestor!.ID != Target.ID))
            return kMaxLine;

        return relationship.GenerationsToSubject;
    } // private int GetSubjectDepth(Person)

    private void PushSubjectToStack(Person person)
    {
        if (_idStackCount < kIdStackMax)
        {
            _idStack[_idStackCount] = person.ID;
            _idStackCount++;
        } // if
        else
        {
            ShowRepeatingSequence();

            throw new RelationshipIdStackException(kIdStackDepthExceeded);
        } // else
    } // private void PushSubjectToStack(Person)

    /// <summary>
    /// Pops must mirror pushes exactly; an empty stack or a mismatched top logs the newest entries
    /// and throws.
    /// </summary>
    private void PopSubjectFromStack(Person person)
    {
        if ((_idStackCount > 0) && (_idStack[_idStackCount - 1] == person.ID))
            _idStackCount--;
        else
        {
            ShowIdStack(_idStackCount - kIdStackItemsToShow, kIdStackItemsToShow);

            throw new ArgumentException("ID stack corrupted at ID " + person.ID);
        } // else
    } // private void PopSubjectFromStack(Person)

    /// <summary>
    /// Clamps the window to the filled entries: 10 entries with start 10 − 36 = −26 become start 0,
    /// count 10.
    /// </summary>
    private void ShowIdStack(int startIndex, int count)
    {
        if (startIndex < 0)
            startIndex = 0;
        if ((startIndex + count) > _idStackCount)
            count = _idStackCount - startIndex;
        if (count > 0)
        {
            int endIndex = startIndex + count;
            StringBuilder sb = StringBuilderPool.Get();
            try
            {
                _ = sb.Append("ID stack entries: ");
                for (int index = startIndex; index < endIndex; index++)
                    _ = sb.Append(_idStack[index].ToString("d0")).Append(", ");

                sb.Length -= 2;
                log.Info(sb.ToString());
            } // try
            finally
            {
                StringBuilderPool.Return(sb);
            } // finally
        } // if
    } // private void ShowIdStack(int, int)

    /// <summary>
    /// An index of −1 from FindRepeatingSequence falls back to logging the newest entries.
    /// </summary>
    private void ShowRepeatingSequence()
    {
        if (_idStackCount > 0)
        {
            (int index, int length) = _idStack.FindRepeatingSequence(_idStackCount);
            if (index != -1)
            {
                log.Info("Circular relationship starting at ID #{0} for length {1}", _idStack[index].ToString("d0"),
                    length.ToString());
                ShowIdStack(index, length + 1);
            } // if
            else
                ShowIdStack(_idStackCount - kIdStackItemsToShow, kIdStackItemsToShow);
        } // if
    } // private void ShowRepeatingSequence()

    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!);
} // public sealed class RelationshipCalculator

/// <summary>
/// Thrown when the ID stack fills, and thrown again from FindRelationship.
/// </summary>
public class RelationshipIdStackException : Exception
{
    public RelationshipIdStackException()
    {
    } // public RelationshipIdStackException()

    public RelationshipIdStackException(string message)
        : base(message)
    {
    } // public RelationshipIdStackException(string)

    public RelationshipIdStackException(string message, Exception inner)
        : base(message, inner)
    {
    } // public RelationshipIdStackException(string, Exception)
} // public class RelationshipIdStackException : Exception
