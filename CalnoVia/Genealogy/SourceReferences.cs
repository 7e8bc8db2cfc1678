/*
 * Tallies how many times each source is cited, keeping one SourceReference per source ID in a
 * dictionary. AddReference finds or creates the entry for a source and raises its count. The
 * Citation overload drops citations with no source or a non-positive ID before passing the ID to
 * the integer overload. ToList returns the collected entries sorted by ascending ID.
 */
using System.Collections.Generic;

namespace CalnoVia.Genealogy
{
	public class SourceReference
	{
		/// <summary>
		/// referenceCount defaults to zero, so a new entry reaches one on its first IncrementCount.
		/// </summary>
		public SourceReference(int ID, int referenceCount = 0)
		{
			this.ID = ID;
			this.ReferenceCount = referenceCount;
		}
		
		#region Properties
		public int ID { get; private set; }
		public int ReferenceCount { get; private set; }
		#endregion
		
		/// <summary>
		/// Pre-increment returns the updated value, so a count of 2 becomes 3 and 3 is returned.
		/// </summary>
		public int IncrementCount()
		{
			return ++ReferenceCount;
		}
	}
	
	public class SourceReferences
	{
		private readonly Dictionary<int, SourceReference> _sourceReferences;
		
		public SourceReferences()
		{
			_sourceReferences = new Dictionary<int, SourceReference>();
		}
		
		public int Count
		{
			get { return _sourceReferences.Count; }
		}
		
		/// <summary>
		/// Returns the count after this reference, so the first reference to ID 7 returns 1 and the
		/// second returns 2.
		/// </summary>
		public int AddReference(int sourceNumber)
		{
			SourceReference sr;
			if (!_sourceReferences.TryGetValue(sourceNumber, out sr))
			{
				sr = new SourceReference(sourceNumber);
				_sourceReferences.Add(sourceNumber, sr);
			}
			return sr.IncrementCount();
		}
		
		/// <summary>
		/// Returns 0 when the citation has no usable source; a counted source never returns 0,
		/// because counts start at 1.
		/// </summary>
		public int AddReference(Citation citation)
		{
			if (citation.Source == null || citation.Source.ID <= 0)
			{
				return 0;
			}
			
			return AddReference(citation.Source.ID);
		}
		
		public List<SourceReference> ToList()
		{
			List<SourceReference> list = new List<SourceReference>(_sourceReferences.Count);
			foreach (KeyValuePair<int, SourceReference> pair in _sourceReferences)
			{
				list.Add(pair.Value);
			}
			// The sort is needed because Dictionary enumeration order is not defined as key order.
			list.Sort(new SourceReferenceComparer());
			return list;
		}
		
		private class SourceReferenceComparer : IComparer<SourceReference>
		{
			private const int kEqual = 0;
			private const int kXGreater = 1;
			private const int kYGreater = -1;
			
			/// <summary>
			/// A null entry sorts before any non-null one, and two nulls are equal; otherwise only
			/// the ID decides the order.
			/// </summary>
			public int Compare(SourceReference x, SourceReference y)
			{
				if (x == null)
				{
					if (y == null)
					{
						return kEqual;
					}
					return kYGreater;
				}
				
				if (y == null)
				{
					return kXGreater;
				}
				
				return x.ID.CompareTo(y.ID);
			}
		}
	}
}
