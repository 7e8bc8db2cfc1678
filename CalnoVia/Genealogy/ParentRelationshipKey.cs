/*
 * Maps free-form parent-relationship values onto thirteen canonical lowercase keys. GetStandardKey
 * looks a value up case-insensitively in an alias table, so variants such as "Mother-Biological",
 * "father-ado" or "godmother" resolve to a canonical constant. Anything without a match comes back
 * through GetInternedOrAdd. Keys lists the canonical values in a fixed order, and
 * ParentRelationshipSets walks it to build one label set per relationship.
 */
using CalnoVia.Text;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CalnoVia.Genealogy;

public static class ParentRelationshipKey
{
    /// <summary>
    /// Built by GetKeys during type initialization. GetKeys reads only const fields, so it does not
    /// depend on the alias dictionary declared further down being ready.
    /// </summary>
    public static IList<string> Keys = GetKeys();

    public const string Adopted = "adopted";
    public const string Birth = "birth";
    public const string Candidate = "candidate";
    public const string Foster = "foster";
    public const string Godparent = "godparent";
    public const string Guardian = "guardian";
    public const string Illegitimate = "illegitimate";
    public const string Other = "other";
    public const string Private = "private";
    public const string Related = "related";
    public const string Sealing = "sealing";
    public const string Step = "step";
    public const string Unknown = "unknown";

    public static string GetStandardKey(string value)
    {
        // Example: "PARENT-STEP" matches case-insensitively and returns "step". "half" has no
        // entry, so it is returned in its own casing after interning. A null value makes the
        // dictionary lookup throw.
        return keys.TryGetValue(value, out var key) ? key : value.GetInternedOrAdd();
    }

    private static IList<string> GetKeys()
    {
        // Must equal the number of span assignments below. SetCount makes the list that long up
        // front, so a smaller value would put an index out of range and a larger one would leave
        // null entries.
        int capacity = 13;
        var keys = new List<string>(capacity);
        CollectionsMarshal.SetCount(keys, capacity);
        var span = CollectionsMarshal.AsSpan(keys);

        span[0] = Adopted;
        span[1] = Birth;
        span[2] = Candidate;
        span[3] = Foster;
        span[4] = Godparent;
        span[5] = Guardian;
        span[6] = Illegitimate;
        span[7] = Other;
        span[8] = Private;
        span[9] = Related;
        span[10] = Sealing;
        span[11] = Step;
        span[12] = Unknown;

        return keys;
    }

    /// <summary>
    /// Alias table, compared with OrdinalIgnoreCase. Most relationships get "father-", "mother-"
    /// and "parent-" prefixes with both the full key and its first three letters; for example,
    /// Adopted.Substring(0, 3) gives "ado" and so "father-ado". Birth and Foster use hand-written
    /// abbreviations instead. Every canonical key also maps to itself, and guardian, illegitimate,
    /// private and related have only that entry. Index initializers assign through the indexer, so
    /// a repeated alias would overwrite rather than throw.
    /// </summary>
    private static readonly Dictionary<string, string> keys = new (StringComparer.OrdinalIgnoreCase)
    {
        [$"father-{Adopted.Substring(0, 3)}"] = Adopted,
        ["father-" + Adopted] = Adopted,
        [$"mother-{Adopted.Substring(0, 3)}"] = Adopted,
        ["mother-" + Adopted] = Adopted,
        [$"parent-{Adopted.Substring(0, 3)}"] = Adopted,
        ["parent-" + Adopted] = Adopted,
        [Adopted] = Adopted,
        ["father-bio"] = Birth,
        ["father-biological"] = Birth,
        ["mother-bio"] = Birth,
        ["mother-biological"] = Birth,
        ["parent-bio"] = Birth,
        ["parent-biological"] = Birth,
        ["father-nat"] = Birth,
        ["mother-nat"] = Birth,
        ["parent-nat"] = Birth,
        ["biological"] = Birth,
        ["natural"] = Birth,
        [Birth] = Birth,
        [$"father-{Candidate.Substring(0, 3)}"] = Candidate,
        ["father-" + Candidate] = Candidate,
        [$"mother-{Candidate.Substring(0, 3)}"] = Candidate,
        ["mother-" + Candidate] = Candidate,
        [$"parent-{Candidate.Substring(0, 3)}"] = Candidate,
        ["parent-" + Candidate] = Candidate,
        [Candidate] = Candidate,
        ["father-fst"] = Foster,
        ["father-" + Foster] = Foster,
        ["mother-fst"] = Foster,
        ["mother-" + Foster] = Foster,
        ["parent-fst"] = Foster,
        ["parent-" + Foster] = Foster,
        [Foster] = Foster,
        [$"father-{Godparent.Substring(0, 3)}"] = Godparent,
        ["father-" + Godparent] = Godparent,
        ["god"] = Godparent,
        ["godfather"] = Godparent,
        ["godmother"] = Godparent,
        [$"mother-{Godparent.Substring(0, 3)}"] = Godparent,
        ["mother-" + Godparent] = Godparent,
        [$"parent-{Godparent.Substring(0, 3)}"] = Godparent,
        ["parent-" + Godparent] = Godparent,
        [Godparent] = Godparent,
        [Guardian] = Guardian,
        [Illegitimate] = Illegitimate,
        [$"father-{Other.Substring(0, 3)}"] = Other,
        ["father-" + Other] = Other,
        [$"mother-{Other.Substring(0, 3)}"] = Other,
        ["mother-" + Other] = Other,
        [$"parent-{Other.Substring(0, 3)}"] = Other,
        ["parent-" + Other] = Other,
        ["de facto"] = Other,
        [Other] = Other,
        [Private] = Private,
        [Related] = Related,
        ["lds sealing"] = Sealing,
        [Sealing] = Sealing,
        [$"father-{Step.Substring(0, 3)}"] = Step,
        ["father-" + Step] = Step,
        [$"mother-{Step.Substring(0, 3)}"] = Step,
        ["mother-" + Step] = Step,
        [$"parent-{Step.Substring(0, 3)}"] = Step,
        ["parent-" + Step] = Step,
        [Step] = Step,
        [$"father-{Unknown.Substring(0, 3)}"] = Unknown,
        ["father-" + Unknown] = Unknown,
        [$"mother-{Unknown.Substring(0, 3)}"] = Unknown,
        ["mother-" + Unknown] = Unknown,
        [$"parent-{Unknown.Substring(0, 3)}"] = Unknown,
        ["parent-" + Unknown] = Unknown,
        [Unknown] = Unknown,
    };
}
