/*
 * Chooses at construction how a name suffix is treated for commas: add a leading ", ", leave it as
 * it is, or strip a leading comma. Callers run the chosen method through the GetValue delegate.
 */
using System;
using CalnoVia.Text;

namespace CalnoVia.Genealogy
{
	public sealed class SuffixValue
	{
		public SuffixValue(SuffixComma suffixComma)
		{
			SuffixComma = suffixComma;
			switch(suffixComma)
			{
				case SuffixComma.Insert:
					GetValue = InsertComma;
					break;
				case SuffixComma.AsIs:
					GetValue = AsIs;
					break;
				case SuffixComma.Remove:
					GetValue = RemoveComma;
					break;
				default:
					// Any value other than the three handled cases is rejected, so a constructed
					// instance always has GetValue set.
					throw new ArgumentException("Unexpected SuffixComma value");
			}
		}
		
		public SuffixComma SuffixComma { get; }
		public delegate string SuffixMethod(string suffix);
		public SuffixMethod GetValue;
		
		private const string kCommaSpace = ", ";
		private const char kSpace = ' ';
		
		private string AsIs(string suffix)
		{
			return suffix;
		}
		
		private string InsertComma(string suffix)
		{
			if (string.IsNullOrEmpty(suffix))
			{
				return suffix;
			}
			
			// A suffix whose first non-space character is a comma is left alone; otherwise "Jr."
			// becomes ", Jr.".
			if (suffix.GetFirstNonSpace() == ',')
			{
				return suffix;
			}
			
			return kCommaSpace + suffix;
		}

		private string RemoveComma(string suffix)
		{
			if(string.IsNullOrEmpty(suffix))
			{
				return suffix;
			}
			
			// Example: " , Jr." is trimmed to ", Jr.", and the steps below drop the comma and trim
			// again, giving "Jr.".
			if(suffix[0] == kSpace)
			{
				suffix = suffix.Trim();
			}

			if(suffix.GetFirstNonSpace() == ',')
			{
				// At this point the first non-space character is at index 0, because of the trim
				// above or because the suffix did not start with a space, so Substring(1) removes
				// exactly the comma.
				suffix = suffix.Substring(1).Trim();
			}

			return suffix;
		}
	}
}
