/*
 * Holds a growable list of ethnicity entries. It starts with four slots and grows four at a time.
 * Merge combines two parents' entries: it halves every share, adds shares that have the same name,
 * sorts with the unknown entry last, drops named shares of 0 or 1, and gives whatever is short of
 * 128 to the unknown entry.
 */
using System;
using System.Diagnostics;

namespace CalnoVia.Genealogy
{
	[DebuggerDisplay("Count={Count}")]
	internal class Ethnicity : IEthnicity
	{
		public Ethnicity()
		{
			entries = new EthnicityEntry[kInitialAllocation];
		}
		public int Count { get; private set; }

		public void Add(EthnicityEntry entry)
		{
			if (Count == entries.Length)
			{
				ResizeArray();
			}
			entries[Count++] = entry;
		}

		public EthnicityEntry this[int index]
		{
			get => GetItem(index);
		}

		public EthnicityEntry GetItem(int index)
		{
			if (index >= 0 && index < Count)
			{
				return entries[index];
			}
			// An index out of range gives a default entry: index 0 with value 0.
			return default;
		}

		public Ethnicity Merge(Ethnicity otherParent)
		{
			// The extra slot leaves room for an unknown entry appended after merging.
			EthnicityEntry[] merged = new EthnicityEntry[Count + otherParent.Count + 1];
			int count = 0;
			for (int i = 0; i < Count; i++)
			{
				// Integer halving can lose a unit to rounding. That loss is added back to the
				// unknown entry further down.
				byte value = (byte)(entries[i].Value / 2);
				merged[count] = new(entries[i].NameIndex, value);
				count++;
			}
			for (int i = 0; i < otherParent.Count; i++)
			{
				byte value = (byte)(otherParent.entries[i].Value / 2);
				int entryIndex = GetEntryIndex(merged, count, otherParent.entries[i].NameIndex);
				if (entryIndex == -1)
				{
					entryIndex = count;
					count++;
				}
				else
				{
					// Each half is at most 64, so the sum of two halves fits in a byte.
					value += merged[entryIndex].Value;
				}
				merged[entryIndex] = new(otherParent.entries[i].NameIndex, value);
			}

			if (count > 1)
			{
				// After this sort the unknown entry, if there is one, sits at the last position,
				// which the top-up below relies on.
				Array.Sort(merged, 0, count);
			}

			int total = 0;
			for (int i = 0; i < count; i++)
			{
				if (merged[i].Value > 1 || merged[i].NameIndex == 0)
				{
					total += merged[i].Value;
				}
			}
			// For example, a father with A 77 and B 51 and an unknown mother give A 38, B 25 and
			// unknown 64. That totals 127, so 1 is added to unknown, making 65.
			int unassigned = Ethnicities.kFullValue - total;
			if (unassigned > 0)
			{
				if (merged[count - 1].NameIndex != 0)
				{
					merged[count++] = new(0, (byte)unassigned);
				}
				else
				{
					merged[count - 1] = new(0, (byte)(merged[count - 1].Value + unassigned));
				}
			}

			Ethnicity ethnicity = new();
			for (int i = 0; i < count; i++)
			{
				if (merged[i].Value > 1 || merged[i].NameIndex == 0)
				{
					ethnicity.Add(merged[i]);
				}
			}
			return ethnicity;
		}

		private static int GetEntryIndex(EthnicityEntry[] mergedEntries, int count, byte nameIndex)
		{
			for (int i = 0; i < count; i++)
			{
				if (mergedEntries[i].NameIndex == nameIndex)
				{
					return i;
				}
			}
			return -1;
		}

		private void ResizeArray()
		{
			Array.Resize(ref entries, Count + kGrowth);
		}
		private EthnicityEntry[] entries;

		private const int kInitialAllocation = 4;
		private const int kGrowth = 4;
	}
}
