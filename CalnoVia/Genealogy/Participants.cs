/*
 * Holds the participants of a tag or family as an IList over OneOrMany<Participant>, with one
 * participant per person when items go through the public Add. Add and Update find the existing
 * participant for a person by a linear scan and return it, so callers keep the returned instance.
 * AddNull and the explicit ICollection Add skip that check. Queries such as IsChild or GetSpouseOf
 * resolve a person or code by the same scans, and Filter copies matching participants into a new
 * collection.
 */
using CalnoVia.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace CalnoVia.Genealogy;

[DebuggerDisplay("{_participants.Count} Participants")]
public sealed class Participants : IList<Participant>
{
    private readonly OneOrMany<Participant> _participants;

    /// <summary>
    /// Applies Participant.SetLabel from the given tag to each entry; the instance SetLabels also
    /// uses it.
    /// </summary>
    public static void SetLabels(Tag tag, IList<Participant> participants)
    {
        foreach (var participant in participants)
        {
            participant.SetLabel(tag);
        }
    }

    public Participants()
    {
        _participants = [];
    }

    public int Count => _participants.Count;

    public bool IsReadOnly => false;

    public Participant this[int index]
    {
        get => _participants[index];
        // Replacing an entry by index is not supported; entries change only through RemoveAt and
        // Insert.
        set => throw new NotSupportedException();
    }

    /// <summary>
    /// If a participant for the same person exists, it is returned unchanged and the argument is
    /// not stored.
    /// </summary>
    public Participant Add(Participant participant)
    {
        var added = Get(participant.Person);

        if (added == null)
        {
            _participants.Add(participant);

            return participant;
        }
        else
        {
            return added;
        }
    }

    /// <summary>
    /// Appends without the person check, so one person can appear more than once.
    /// </summary>
    public Participant AddNull(Participant participant)
    {
        _participants.Add(participant);

        return participant;
    }

    /// <summary>
    /// Merges into the existing participant for the same person. It returns null and adds nothing
    /// when there is none.
    /// </summary>
    public Participant? Update(Participant participant)
    {
        var updated = Get(participant.Person);

        updated?.Update(participant);

        return updated;
    }


    public Participant? Get(Person person)
    {
        var index = GetIndexOf(person);

        return index != -1 ? _participants[index] : null;
    }

    /// <summary>
    /// Matches the person with == and returns -1 when absent.
    /// </summary>
    private int GetIndexOf(Person person)
    {
        for (int i = 0; i < _participants.Count; ++i)
        {
            if (_participants[i].Person == person)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Finds this exact participant with ==, not one for the same person.
    /// </summary>
    private int GetIndexOf(Participant participant)
    {
        for (int i = 0; i < _participants.Count; ++i)
        {
            if (_participants[i] == participant)
            {
                return i;
            }
        }

        return -1;
    }

    public void SetLabels(Tag tag)
    {
        SetLabels(tag, _participants);
    }

    public void SortByBirth()
    {
        _participants.Sort();
    }

    public void SortBySequence()
    {
        _participants.Sort(BySequence);   
    }

    /// <summary>
    /// Shorts widen to int, so the difference cannot overflow. For example, 3 - 5 = -2 puts x
    /// first, and sequences left at the constructor's -1 come before 0.
    /// </summary>
    private int BySequence(Participant x, Participant y)
    {
        return x.Sequence - y.Sequence;
    }

    public bool ContainsPerson(Person person)
    {
        var participant = Get(person);

        return participant != null;
    }

    public bool IsChild(Person person)
    {
        var participant = Get(person);

        return participant != null && participant.IsChild;
    }

    public bool IsPrimaryFor(Person person)
    {
        var participant = Get(person);

        return participant != null && participant.IsPrimary;
    }

    public bool IsPrincipal(Person person)
    {
        var participant = Get(person);

        return participant != null && participant.IsPrincipal;
    }

    public bool IsParent(Person person)
    {
        var participant = Get(person);

        return participant != null && participant.IsParent;
    }

    /// <summary>
    /// Matches Code exactly, unlike the bit tests behind IsParent or IsChild.
    /// </summary>
    public Participant? GetFirst(ParticipantCode code)
    {
        for (int i = 0; i < _participants.Count; ++i)
        {
            var participant = _participants[i];

            if (participant.Code == code)
            {
                return participant;
            }
        }

        return null;
    }

    /// <summary>
    /// The set keeps IDs ascending, and a person listed twice under the code yields one ID.
    /// </summary>
    public SortedSet<int> GetIDsByCode(ParticipantCode code)
    {
        var ids = new SortedSet<int>();

        for (int i = 0; i < _participants.Count; ++i)
        {
            var participant = _participants[i];

            if (participant.Code == code)
            {
                ids.Add(participant.Person.ID);
            }
        }

        return ids;
    }


    /// <summary>
    /// Returns the first principal whose person differs from the given one, or null.
    /// </summary>
    public Participant? GetOtherPrincipal(Person principal)
    {
        for (int i = 0; i < _participants.Count; ++i)
        {
            var participant = _participants[i];

            if (participant.IsPrincipal && participant.Person != principal)
            {
                return participant;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first parent participant who is not the given person. It does not check that the
    /// given person is a parent here.
    /// </summary>
    public Participant? GetSpouseOf(Person person)
    {
        for (int i = 0; i < _participants.Count; ++i)
        {
            var participant = _participants[i];

            if (participant.IsParent && participant.Person != person)
            {
                return participant;
            }
        }

        return null;
    }

    /// <summary>
    /// Counts by the IsChild bit test, so every code sharing the offspring bit counts.
    /// </summary>
    public int NumberOfChildren()
    {
        int count = 0;
        for (int i = 0; i < _participants.Count; ++i)
        {
            if (_participants[i].IsChild)
            {
                ++count;
            }
        }

        return count;
    }

    public void Show(StringBuilder sb)
    {
        foreach (var participant in _participants)
        {
            participant.Show(sb);
        }
    }


    public IEnumerator<Participant> GetEnumerator()
    {
        return _participants.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _participants.GetEnumerator();
    }

    public int IndexOf(Participant participant)
    {
        return GetIndexOf(participant);
    }

    public void Insert(int index, Participant participant)
    {
        _participants.Insert(index, participant);
    }

    public void RemoveAt(int index)
    {
        _participants.RemoveAt(index);
    }

    /// <summary>
    /// The interface Add appends directly, without the per-person check of the public Add.
    /// </summary>
    void ICollection<Participant>.Add(Participant participant)
    {
        _participants.Add(participant);
    }

    public void Clear()
    {
        _participants.Clear();
    }

    public bool Contains(Participant participant)
    {
        return _participants.Contains(participant);
    }

    public void CopyTo(Participant[] array, int arrayIndex)
    {
        _participants.CopyTo(array, arrayIndex);
    }

    public bool Remove(Participant participant)
    {
        return _participants.Remove(participant);
    }

    /// <summary>
    /// Keeps order, but the filtered collection's public Add drops a second participant for a
    /// person already added.
    /// </summary>
    public Participants Filter(ParticipantFilter filter)
    {
        Participants filtered = [];

        for (int i = 0; i < _participants.Count; i++)
        {
            if (filter(_participants[i]))
            {
                filtered.Add(_participants[i]);
            }
        }

        return filtered;
    }
}
