/*
 * Answers the parent and ethnicity lookups from Database.People. A person or parent that cannot be
 * found gives 0, which Ethnicities treats as unknown.
 */
using CalnoVia.Text;

namespace CalnoVia.Genealogy
{
	public class EthnicityReader(string tagKey) : IEthnicityReader
	{
		public string TagKey { get; } = tagKey;

		public int GetFather(int id)
		{
			if (Database.People.TryGetItem(id, out Person? person) && person.Father != null)
			{
				return person.Father.ID;
			}
			return 0;
		}
		public int GetMother(int id)
		{
			if (Database.People.TryGetItem(id, out Person? person) && person.Mother != null)
			{
				return person.Mother.ID;
			}
			return 0;
		}

		public string GetEthnicity(int id)
		{
			if (Database.People.TryGetItem(id, out Person? person))
			{
				// Only the first tag whose type key matches TagKey, ignoring case, is read. Its
				// Text memo is used, or its Note if Text is empty.
				for (int i = 0; i < person.Tags.Count; i++)
				{
					Tag tag = person.Tags[i];
					if (tag.TagType.Key.EqualsIgnoreCase(TagKey))
					{
						string value = tag.Memo["Text"];
						if (!string.IsNullOrEmpty(value)) return value;
						value = tag.Memo["Note"];
						return value;
					}
				}
			}
			return string.Empty;
		}
	}
}
