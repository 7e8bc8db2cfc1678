/*
 * Pairs a name index with a share out of 128. Sorting puts larger shares first and the unknown
 * entry (index 0) after all others.
 */
using System;
using System.Diagnostics;

namespace CalnoVia.Genealogy
{
	[DebuggerDisplay("I={NameIndex}, V={Value}")]
	internal readonly struct EthnicityEntry(byte nameIndex, byte value) : IComparable<EthnicityEntry>
	{
		public byte NameIndex { get; } = nameIndex;
		public byte Value { get; } = value;

		public int CompareTo(EthnicityEntry other)
		{
			if (NameIndex == 0 || other.NameIndex == 0)
			{
				return other.NameIndex.CompareTo(NameIndex);
			}
			return other.Value.CompareTo(Value);
		}
	}
}
