/*
 * Formats a place source element, which is a comma-separated list of place names. ParsePlace runs
 * first: with no options it returns the place as entered. Otherwise it trims the text, splits it
 * at commas into parts and returns empty text. The option transforms ignore the text passed to
 * them and build their result from parts, so a later option replaces, rather than extends, the
 * output of an earlier one.
 */
using System;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy.SourceElements {

	// <place />         = as entered
	// <place: full />   = as entered
	// <place: first />  = first from left
	// <place: last />   = first from right
	// <place: reverse />       = elements delimited by a period
	// <place: reversecomma />  = elements delimited by a comma

	class Place : ITransformedSourceElement {

		private const char kComma = ',';
		private const string kOptionFirst = "FIRST";
		private const string kOptionLast = "LAST";
		private const string kOptionFull = "FULL";
		private const string kOptionReverse = "REVERSE";
		private const string kOptionReverseComma = "REVERSECOMMA";

		private string? currentPlace;
		private string[] parts;
		private int parameterCount;

		public Place(StringTransforms transforms) {
			this.parameterCount = 0;
			this.currentPlace = string.Empty;
			this.parts = Array.Empty<string>();
			transforms.AddAtStart(this.ParsePlace);
		}

		/// <summary>
		/// FIRST, LAST, REVERSE and REVERSECOMMA add transforms and count toward parameterCount.
		/// FULL is accepted with no effect, and an unknown option returns false.
		/// </summary>
		public bool AddParameter(StringTransforms transforms, string? parameter) {
			bool handled = true;
			switch (parameter) {
				case Place.kOptionFirst: {
						transforms.Add(this.AddPartFirst);
						this.parameterCount++;
						break;
					}
				case Place.kOptionLast: {
						transforms.Add(this.AddPartLast);
						this.parameterCount++;
						break;
					}
				case Place.kOptionReverse: {
						transforms.Add(this.AddReverse);
						this.parameterCount++;
						break;
					}
				case Place.kOptionReverseComma: {
						transforms.Add(this.AddReverseComma);
						this.parameterCount++;
						break;
					}
				case Place.kOptionFull: {
						break;
					}
				default: {
						handled = false;
						break;
					}
			}
			return handled;
		}

		private string AddReverse(string? value) {
			return this.ReversePlace('.');
		}

		private string AddReverseComma(string? value) {
			return this.ReversePlace(Place.kComma);
		}

		/// <summary>
		/// With fewer than two parts, the trimmed place is returned whole. Otherwise the trimmed
		/// parts are joined from last to first, so "Boston, Suffolk, Massachusetts" becomes
		/// "Massachusetts. Suffolk. Boston" with a period delimiter.
		/// </summary>
		private string ReversePlace(char delimiter) {
			if (this.parts.Length < 2)
				return this.currentPlace!;
			StringBuilder sb = StringBuilderPool.Get();
			try {
				int index = this.parts.Length;
				while (index > 0) {
					index--;
					if (sb.Length > 0)
						sb.Append(delimiter).Append(' ');
					sb.Append(this.parts[index].Trim());
				}
				return sb.ToString();
			} finally {
				StringBuilderPool.Return(sb);
			}
		}

		/// <summary>
		/// Split always yields at least one element, so parts[0] and parts[^1] exist once
		/// ParsePlace has run with an option.
		/// </summary>
		private string AddPartFirst(string? value) {
			return this.parts[0].Trim();
		}

		private string AddPartLast(string? value) {
			return this.parts[^1].Trim();
		}

		private string ParsePlace(string? place) {
			if (this.parameterCount == 0)
				return place!;
			this.currentPlace = place!.Trim();
			this.parts = this.currentPlace.Split(Place.kComma);
			return string.Empty;
		}
	}
}
