/*
 * A source record that keeps a value which is not a pointer as a named part, and registers itself
 * in the root's source index when it has an XRef.
 */
using System;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
	[System.Diagnostics.DebuggerDisplay("GedElementSource {Tag,nq} {val,nq}")]
	public class GedElementSource : GedElementRecord, IHasNamedParts
	{
		private readonly NamedParts _parts = new NamedParts();

		public INamedParts Parts => _parts;

		public override void Loaded()
		{
			base.Loaded();

			if (val.Length > 0 && !this.ValueIsPointer())
			{
				_parts[SourValuePartName] = val;
			}

			if (XRef.Length > 0)
			{
				// While source IDs are still taken from XRefs, an ID below 0 or above 50000 sets
				// the flag, and later sources then skip parsing their own IDs.
				if (Root.AssignmentsNeeded[SourceElement] == false)
				{
					ID = ParseIdFromXRef (XRef.AsSpan(), "Ss");
					if ((ID < 0) || (ID > 50000))
					{
						Root.AssignmentsNeeded[SourceElement] = true;
					}
				}

				Root.SourceIndex.AddRecord (this);
			}
		}

		protected override void WriteListingEntry(System.Text.StringBuilder sb, int depth)
		{
			base.WriteListingEntry(sb, depth);
			if (_parts.Count > 0)
			{
				_parts.Show(sb).AppendLine();
			}
		}
	}
}
