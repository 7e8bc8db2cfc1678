/*
 * Maps each TagGroup value to a display name or a lowercase name through fixed switch statements.
 * Any value outside the ten listed cases gives an empty string.
 */
namespace CalnoVia.Genealogy
{
	public static class TagGroupExtensions
	{
		/// <summary>
		/// Each name is the enum member's text; for example, TagGroup.Baptism gives "Baptism".
		/// </summary>
		public static string GetName(this TagGroup tagGroup)
		{
			switch (tagGroup)
			{
				case TagGroup.None:
					return "None";
				case TagGroup.Name:
					return "Name";
				case TagGroup.Birth:
					return "Birth";
				case TagGroup.Baptism:
					return "Baptism";
				case TagGroup.Marriage:
					return "Marriage";
				case TagGroup.Divorce:
					return "Divorce";
				case TagGroup.Death:
					return "Death";
				case TagGroup.Burial:
					return "Burial";
				case TagGroup.Other:
					return "Other";
				case TagGroup.Internal:
					return "Internal";
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Lowercase counterpart of GetName; both switches must list the same groups.
		/// </summary>
		public static string GetNameLower(this TagGroup tagGroup)
		{
			switch (tagGroup)
			{
				case TagGroup.None:
					return "none";
				case TagGroup.Name:
					return "name";
				case TagGroup.Birth:
					return "birth";
				case TagGroup.Baptism:
					return "baptism";
				case TagGroup.Marriage:
					return "marriage";
				case TagGroup.Divorce:
					return "divorce";
				case TagGroup.Death:
					return "death";
				case TagGroup.Burial:
					return "burial";
				case TagGroup.Other:
					return "other";
				case TagGroup.Internal:
					return "internal";
			}
			return string.Empty;
		}
	}
}
