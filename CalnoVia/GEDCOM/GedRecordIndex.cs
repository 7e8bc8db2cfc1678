/*
 * Indexes GEDCOM records by XRef with case-sensitive ordinal keys, and logs rather than throws for
 * missing or duplicate XRefs and for failed lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

public class GedRecordIndex<T>
	: Dictionary <string, T> where T : GedElement

{
	private const string kMissingXRef = "Line {0}: Missing or invalid XREF for {1} tag '{2}'";
	private const string kDuplicateXRef = "Line {0}: Duplicate XREF '{2}'";

	public GedRecordIndex() : base(StringComparer.Ordinal)
	{
	}

	public void AddRecord(T element)
	{
		try
		{
			if (element.XRef.Length > 0)
			{
				base.Add (element.XRef, element);
			}
			else
			{
				log.Error (kMissingXRef, element.LineNumber.ToString ("N0"), element.Tag, element.XRef);
			}
		}
		catch (ArgumentException)
		{
			log.Error(kDuplicateXRef, element.LineNumber.ToString ("N0"), element.Tag, element.XRef);
		}
	}

	public T GetRecord(string XRef)
	{
		// Returns null when the XRef is absent.
		TryGetValue(XRef, out T element);
		return element;
	}

	public T GetRecord(GedElement referer)
	{
		// A missing record is logged and the referer's Value is blanked, which drops the dangling
		// pointer; null is returned.
		if (!TryGetValue(referer.GetPointerFromValue(), out T element))
		{
			log.Error($"Line {referer.LineNumber:N0}: {referer.Tag} record {referer.Value} not found");
			referer.Value = string.Empty;
		}

		return element;
	}

	public string GetExampleKey()
	{
		var enumerator = GetEnumerator();
		enumerator.MoveNext();
		return enumerator.Current.Key;
	}

	public string GetCommonPrefix()
	{
		if (Count == 0)
		{
			return string.Empty;
		}

		ReadOnlySpan<char> prefixSpan = this.First().Key.AsSpan();

		// Shrinks the prefix to what each key shares, e.g. the keys I10, I12 and I2 give I1 and
		// then I. Key order does not change the result, and any key that shares nothing returns
		// empty at once.
		foreach (string key in Keys)
		{
			int i = 0;
			for (; i < prefixSpan.Length && i < key.Length && prefixSpan [i] == key [i]; i++) { }

			if (i == 0)
			{
				return string.Empty;
			}

			if (i < prefixSpan.Length)
			{
				prefixSpan = prefixSpan[..i];
			}
		}

		return prefixSpan.ToString();
	}

	private static readonly ILogger log = LogManager.GetLogger("GEDCOM.File");
}
