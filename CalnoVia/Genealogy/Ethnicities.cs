/*
 * Works out each person's ethnic mix. A stated ethnicity from the reader counts as the whole 128
 * units. Otherwise the mix is averaged from the father's and mother's, found recursively. Every
 * result is cached by person ID. ID 0 is cached in advance as entirely unknown, which ends the
 * recursion when the reader reports a missing parent as 0. Names are kept in a list indexed by
 * byte, and index 0 is the unknown name given to the constructor.
 */
using System.Collections.Generic;
using System.Text;

using CalnoVia.Text;

namespace CalnoVia.Genealogy
{
	public class Ethnicities
	{
		public Ethnicities(IEthnicityReader reader, string unknownEthnicity)
		{
			_reader = reader;
			_cache = [];

			_names = [unknownEthnicity];

			_unknownEthnicity = new();
			_unknownEthnicity.Add(new EthnicityEntry(0, kFullValue));
			_cache.Add(0, _unknownEthnicity);
		}

		public string GetEthnicityAsString(int id)
		{
			return GetString(GetEthnicityInt(id));
		}
		public List<EthnicityValue> GetEthnicityAsList(int id)
		{
			Ethnicity ethnicity = GetEthnicityInt(id);
			List<EthnicityValue> entries = [];
			// A mix that is entirely unknown gives an empty list.
			if (ethnicity.Count == 1 && ethnicity[0].NameIndex == 0) return entries;
			for (int i = 0; i < ethnicity.Count; i++)
			{
				EthnicityEntry item = ethnicity[i];
				entries.Add(new(GetEntryName(item), GetEntryPercentage(item)));
			}
			return entries;
		}

		private static float GetEntryPercentage(EthnicityEntry entry)
		{
			// Converts units of 128 to a percentage, so a value of 32 gives 25.
			return (float)entry.Value / kFullValue * 100;
		}

		private string GetEntryName(EthnicityEntry entry)
		{
			return _names[entry.NameIndex];
		}
		private Ethnicity GetEthnicityInt(int id)
		{
			if (_cache.TryGetValue(id, out Ethnicity? ethnicity)) return ethnicity;


			ethnicity = GetEthnicityByName(id);
			if (ethnicity != null)
			{
				_cache.Add(id, ethnicity);
				return ethnicity;
			}

			Ethnicity father = GetEthnicityInt(_reader.GetFather(id));
			Ethnicity mother = GetEthnicityInt(_reader.GetMother(id));
			// Compares references. When both parents resolve to the same cached object, such as
			// two unknown parents, the child shares it instead of merging.
			if (father == mother)
			{
				_cache.Add(id, father);
				return father;
			}
			ethnicity = father.Merge(mother);
			_cache.Add(id, ethnicity);

			return ethnicity;
		}

		private Ethnicity? GetEthnicityByName(int id)
		{
			string name = _reader.GetEthnicity(id);
			if (!string.IsNullOrEmpty(name))
			{
				return GetOneEthnicity(name);
			}
			return null;
		}

		private Ethnicity GetOneEthnicity(string name)
		{
			byte nameIndex = GetNameIndex(name);
			Ethnicity eth = new();
			eth.Add(new EthnicityEntry(nameIndex, kFullValue));
			return eth;
		}

		private byte GetNameIndex(string name)
		{
			// Matches names without regard to case, so "Irish" and "irish" share one index. A new
			// name is appended at the end.
			for (int i = 0; i < _names.Count; i++)
			{
				if (name.EqualsIgnoreCase(_names[i]))
				{
					return (byte)i;
				}
			}

			_names.Add(name);
			return (byte)(_names.Count - 1);
		}
		private string GetString(Ethnicity item)
		{
			StringBuilder sb = StringBuilderPool.Get();
			try
			{
				for (int i = 0; i < item.Count; i++)
				{
					// Puts each entry on its own line, as "Name = 25.00%".
					if (i != 0)
					{
						sb.AppendLine();
					}
					EthnicityEntry entry = item[i];
					sb.Append(GetEntryName(entry));
					sb.Append($" = {GetEntryPercentage(entry):F2}%");
				}
				return sb.ToString();
			}
			finally
			{
				// Runs in finally, so the builder goes back to the pool even if formatting throws.
				StringBuilderPool.Return(sb);
			}
		}

		public const byte kFullValue = 128;

		private readonly IEthnicityReader _reader;
		private readonly Dictionary<int, Ethnicity> _cache;
		private readonly List<string> _names;
		private readonly Ethnicity _unknownEthnicity;
	}
}
