namespace CalnoVia.Genealogy;


/// <summary>
/// A filter delegate for determining which participants fill the filter.
/// </summary>
/// <param name="participant">The <c>Participant</c> instance to evaluate.</param>
/// <returns>A Boolean indicating whether the participant fills the filter.</returns>
public delegate bool ParticipantFilter(Participant participant);
