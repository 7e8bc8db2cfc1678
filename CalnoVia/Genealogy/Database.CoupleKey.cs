/*
 * Value key for an ordered pair of integer IDs: two keys are equal only when both IDs match in the
 * same order, so (3, 5) and (5, 3) are different keys.
 */
using System;

namespace CalnoVia.Genealogy
{
	public struct CoupleKey : IEquatable<CoupleKey>
	{
		public CoupleKey(int id1, int id2)
		{
			Id1 = id1;
			Id2 = id2;
		}

		/// <summary>
		/// Id1 goes into the high 32 bits of a long and Id2 into the low 32 bits. The uint cast
		/// keeps a negative Id2 from sign-extending over Id1's bits.
		/// </summary>
		public override readonly int GetHashCode() => ((long)Id1 << 32 | (uint)Id2).GetHashCode();

		public override readonly bool Equals(object? other)
		{
			return other is CoupleKey key && Equals(key);
		}

		public readonly bool Equals(CoupleKey other) => Id1 == other.Id1 && Id2 == other.Id2;

		public int Id1 { get; private set; }

		public int Id2 { get; private set; }
	}
}
