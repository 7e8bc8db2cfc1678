/*
 * Static text suppliers that share one shape: each takes a person, a tag and a text predicate, and
 * applies the predicate to one piece of the tag's text. That piece is a memo part, a place, or the
 * person's role label. Each returns the predicate's verdict, except where noted below.
 */
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria;

internal static class TextSuppliers
{
    public static bool TagText(Person person, Tag tag, TextPredicate textPredicate)
    {
        return textPredicate.Filter(tag.Memo["Text"]);
    }

    public static bool TagNote(Person person, Tag tag, TextPredicate textPredicate)
    {
        return textPredicate.Filter(tag.Memo["Note"]);
    }
    
    /// <summary>
    /// When the tag is not an event or has no place, the predicate is applied to an empty string,
    /// so the predicate decides whether a missing place matches.
    /// </summary>
    public static bool TagPlace(Person person, Tag tag, TextPredicate textPredicate)
    {
        if (tag is not TagEvent tagEvent || tagEvent.Place is null)
        {
            return textPredicate.Filter(string.Empty);
        }

        // Walks the place chain through NextPlace and succeeds on the first formatted place the
        // predicate accepts; returns false if none does.
        for (Place? place = tagEvent.Place; place is not null; place = place.NextPlace)
        {
            if (textPredicate.Filter(place.Format()))
            {
                return true;
            }
        }

        return false;
    }

    public static bool TagPlace1(Person person, Tag tag, TextPredicate textPredicate)
    {
        return TagIndexedPlace(tag, textPredicate, 1);
    }

    public static bool TagPlace2(Person person, Tag tag, TextPredicate textPredicate)
    {
        return TagIndexedPlace(tag, textPredicate, 2);
    }

    /// <summary>
    /// Tests only the place at placeIndex, which the callers pass as 1 or 2; an absent place is
    /// tested as an empty string.
    /// </summary>
    private static bool TagIndexedPlace(Tag tag, TextPredicate textPredicate, int placeIndex)
    {
        if (tag is not TagEvent tagEvent || tagEvent.Place is null)
        {
            return textPredicate.Filter(string.Empty);
        }

        Place? place = tagEvent.Place.GetPlaceByIndex(placeIndex);
        return place is not null
            ? textPredicate.Filter(place.Format())
            : textPredicate.Filter(string.Empty);
    }

    /// <summary>
    /// Unlike the place suppliers, a missing participant for this person, or a participant without
    /// a label, returns false without consulting the predicate.
    /// </summary>
    public static bool TagRole(Person person, Tag tag, TextPredicate textPredicate)
    {
        Participant? participant = tag.Participants.Get(person);
        if (participant is null || participant.Label is null)
        {
            return false;
        }

        return textPredicate.Filter(participant.Label);
    }
}
