/*
 * An event tag that adds a chain of places to the base tag. The places form a singly linked list
 * through NextPlace, and AddPlace keeps it ordered by EventPlaceIndex. Show walks that list after
 * the base dump, then writes citations if asked and the exhibits. GetContextString gives a short
 * description with the event name, its date and the first principal participant.
 */
using System.Text;
using CalnoVia.Text;

namespace CalnoVia.Genealogy
{
	public sealed class TagEvent : Tag
	{
		public TagEvent(GenTagType genTagType)
			: base(genTagType)
		{
		}
		
		#region Properties
		public Place Place { get; set; }
		#endregion
		
		public override StringBuilder Show(StringBuilder sb, bool showCitations)
		{
			// The base dump runs with false because this override writes the citations itself,
			// after the places.
			base.Show(sb, false);

			if (this.Place != null)
			{
				ShowPlaces(sb);
			}
			if (showCitations)
			{
				this.Citations.Show(sb, null);
			}
			this.Exhibits.Show(sb, "Tag", " ");
			return sb;
		}
		
		private void ShowPlaces(StringBuilder sb)
		{
			if (this.Place == null)
			{
				return;
			}
			Place p = this.Place;
			// Writes each place from the head of the list, following the NextPlace links to the
			// end.
			while (p != null)
			{
				p.Show(sb);
				p = p.NextPlace;
			}
		}
		
		public override string ToString()
		{
			return TagType.Name + " " + Date.Format();
		}

		public string GetContextString()
		{
			StringBuilder sb = StringBuilderPool.Get();
			
			try
			{
				sb.Append(TagType.Name).Append(" event")
				  .Append(Date.Format().Wrap(" Date="));
				// Only the first principal is described; when there is none, the P1= part is left
				// out.
				Participant principal = this.Participants.GetFirst(ParticipantCode.Principal);
				if(principal != null)
				{
					sb.Append(" P1=").Append(principal.Person.GetContextString());
				}
				return sb.ToString();
			}
			finally
			{
				StringBuilderPool.Return(sb);
			}
		}
		
		/// <summary>
		/// Null is ignored. A new place goes before the first place whose index is greater than or
		/// equal to its own, so among equal indexes the newest comes first: adding index 2 to 1→2→3
		/// gives 1→2(new)→2→3.
		/// </summary>
		public void AddPlace(Place newPlace)
		{
			if (newPlace == null)
			{
				return;
			}

			if (this.Place == null)
			{
				this.Place = newPlace;
				return;
			}

			Place lastPlace = null;
			// Add place to linked list in EventPlaceIndex sequence.
			Place p = this.Place;
			while (p != null)
			{
				// Looking for the appropriate slot for newPlace given its EventPlaceIndex value
				if (newPlace.EventPlaceIndex <= p.EventPlaceIndex)
				{
					if (lastPlace == null)
					{
						this.Place = newPlace;
						newPlace.NextPlace = p;
						return;
					}
					else
					{
						lastPlace.NextPlace = newPlace;
						newPlace.NextPlace = p;
						return;
					}
				}
				lastPlace = p;
				p = p.NextPlace;
			}
			// Reached only when every existing index is lower than the new one, so the place is
			// added at the tail; the list is not empty here, so lastPlace is set.
			lastPlace.NextPlace = newPlace;
		}
	}
}
