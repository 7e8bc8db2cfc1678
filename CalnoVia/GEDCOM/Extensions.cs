/*
 * Splits a string into chunk lengths of at most maxChunkLength, moving each cut back so no space
 * sits beside it; e.g. "ab cd" with 3 gives 1, 3, 1.
 */
using System.Collections.Generic;

namespace CalnoVia.GEDCOM
{
	public static class Extensions
	{
		public static List<int> Chunkify(this string s, int maxChunkLength)
		{
			var list = new List<int>(s.Length / maxChunkLength + 2);
			int baseInx = 0;
			for (;;)
			{
				int inx = maxChunkLength;
				if (baseInx + inx >= s.Length)
				{
					list.Add(s.Length - baseInx);
					break;
				}
				baseInx += maxChunkLength;
				for (; inx > 0 && (s[baseInx - 1] == ' ' || s[baseInx] == ' '); baseInx--, inx--) { }
				if (inx == 0)
				{
					inx = maxChunkLength;
					baseInx += maxChunkLength;
				}
				list.Add(inx);
			}
			return list;
		}
	}
}
