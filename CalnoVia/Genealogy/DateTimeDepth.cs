/*
 * Pairs a DateTime with how precisely it is known. ToString shows only the fields that precision
 * covers.
 */
using System;

using CalnoVia.Text;

namespace CalnoVia.Genealogy
{
	public sealed class DateTimeDepth(DateTime dateTime, DateDepth depth)
	{
		private readonly DateTime dateTime = dateTime;
		private readonly DateDepth depth = depth;

		public DateTime DateTime => this.dateTime;
		public DateDepth Depth => this.depth;

		public override string ToString()
		{
			string format = string.Empty;
			// Any depth other than Day, Time or TimeFraction leaves the format empty, and an empty
			// string is returned. "MMM" uses the current culture's month abbreviation.
			switch (depth)
			{
				case DateDepth.Day:
					format = "dd MMM yyyy";
					break;
				case DateDepth.Time:
					format = "dd MMM yyyy HH:mm:ss";
					break;
				case DateDepth.TimeFraction:
					format = "dd MMM yyyy HH:mm:ss.ff";
					break;
			}

			if (!format.IsNullOrEmpty())
			{
				return DateTime.ToString(format);
			}
			return string.Empty;
		}
	}
}
