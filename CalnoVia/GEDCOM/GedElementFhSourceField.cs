/*
 * Turns a source field element into a named part, where the value holds a two-letter type code,
 * one separator character and a field name; e.g. DT:Year gives code DT and name Year. The code
 * picks which child supplies the new value: date, enum, name, place, repository, text or URL.
 * Values shorter than four characters return early without the base load. When the child value is
 * non-empty, the field name becomes the part name and that value replaces the element's own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
	[DebuggerDisplay("GedElementFhSourceField {Tag,nq} {val,nq}")]
	public sealed class GedElementFhSourceField : GedElementPart
	{
		public override void Loaded()
		{
			if (Value.Length < 4)
			{
				return;
			}
			string aux = string.Empty;
			string name = Value.Substring(3);
			switch (Value.Substring(0, 2))
			{
			case "DT": //Date
				aux = GetSingleChildValue("DATE", true);
				break;
			case "EN":
				aux = GetSingleChildValue("ENUM", true);
				break;
			case "NM": //Name
				aux = GetNameValue();
				break;
			case "PL": //Place
				aux = GetSingleChildValue(PlaceElement, true);
				break;
			case "RP": //Repository
				aux = GetSingleChildValue(RepositoryElement, true);
				aux = aux.RemoveQuotes('@');
				// After the @ quotes are stripped, a leading R or r is dropped from the repository
				// reference.
				if (aux.Length > 0 && "Rr".IndexOf(aux[0]) != -1)
				{
					aux = aux.Substring(1);
				}
				break;
			case "TX": //Note
				aux = GetSingleChildValue("TEXT", true);
				break;
			case "UL": //URL
				aux = GetSingleChildValue("URL", true);
				break;
			}
			if (aux.Length > 0)
			{
				_name = name;
				val = aux;
			}
			base.Loaded();
		}

		private string GetNameValue()
		{
			GedElementName name = GetSingleChild("NAME") as GedElementName;
			if (name == null)
			{
				return string.Empty;
			}
			System.Text.StringBuilder sb = CalnoVia.Text.StringBuilderPool.Get();
			try
			{
				sb.Append('{');
				foreach (KeyValuePair<string, string> part in name.NameParts)
				{
					sb.JsonFieldEncode(part.Key, part.Value);
					sb.Append(',');
				}
				// Drops the trailing comma; with no name parts the result is {}.
				if (sb.Length > 1)
					sb.Length--;
				sb.Append('}');
				return sb.ToString();
			}
			finally
			{
				CalnoVia.Text.StringBuilderPool.Return(sb);
			}
		}
	}
}
