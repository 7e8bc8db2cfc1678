/*
 * Formats a name source element through a chain of text transforms. ParseName runs first and
 * decodes the incoming JSON field text into the named parts held in parts. With no options it
 * returns the full name; otherwise it returns empty text that the option transforms then extend.
 * Each part option appends its part to the running text in the order the options were added, so
 * GIVEN then SURNAME gives the given name, a space, then the surname.
 */
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy.SourceElements {

	class Name : ITransformedSourceElement {

		private const string kOptionFull = "FULL";
		private const string kOptionReverse = "REVERSE";
		private const string kPartCasual = "CASUAL";
		private const string kPartNickname = "NICKNAME";
		private const string kPartPrefix = "PREFIX";
		private const string kPartGiven = "GIVEN";
		private const string kPartSurname = "SURNAME";
		private const string kPartSuffix = "SUFFIX";

		private INamedParts? parts;
		private int parameterCount;

		public Name(StringTransforms transforms) {
			this.parameterCount = 0;

			transforms.AddAtStart(this.ParseName);
		}

		/// <summary>
		/// GIVEN, SURNAME, SUFFIX, FULL and REVERSE add transforms and count toward parameterCount.
		/// CASUAL, PREFIX and NICKNAME are accepted and do nothing, and an unknown option returns
		/// false.
		/// </summary>
		public bool AddParameter(StringTransforms transforms, string? parameter) {
			bool handled = true;
			switch (parameter) {
				case Name.kPartGiven: {
						transforms.Add(this.AddPartGiven);
						this.parameterCount++;
						break;
					}
				case Name.kPartSurname: {
						transforms.Add(this.AddPartSurname);
						this.parameterCount++;
						break;
					}
				case Name.kPartSuffix: {
						transforms.Add(this.AddPartSuffix);
						this.parameterCount++;
						break;
					}
				case Name.kOptionFull: {
						transforms.Add(this.AddFullName);
						this.parameterCount++;
						break;
					}
				case Name.kOptionReverse: {
						transforms.Add(this.AddReverse);
						this.parameterCount++;
						break;
					}
				case Name.kPartCasual: {
						break;
					}
				case Name.kPartPrefix: {
						break;
					}
				case Name.kPartNickname: {
						break;
					}
				default: {
						handled = false;
						break;
					}
			}
			return handled;
		}

		/// <summary>
		/// Ignores the text passed in and builds given name, surname and suffix from an empty
		/// start.
		/// </summary>
		private string AddFullName(string? value) {
			string part = this.AddPartGiven(string.Empty);
			part = this.AddPartSurname(part);
			return this.AddPartSuffix(part);
		}

		/// <summary>
		/// Surname "Smith" and given name "John" give "Smith, John". With no given name or suffix,
		/// the trailing comma is removed, leaving "Smith". With no surname, no comma is added.
		/// </summary>
		private string AddReverse(string? value) {
			string part = this.AddPartSurname(string.Empty);
			if (part.Length > 0)
				part += ',';
			part = this.AddPartGiven(part);
			part = this.AddPartSuffix(part);
			if (part.Length > 0 && part[part.Length - 1] == ',')
				return part[..^1];
			return part;
		}

		private string AddPartGiven(string? value) {
			return this.AddPartByName(value, Name.kPartGiven, " ");
		}

		private string AddPartSurname(string? value) {
			return this.AddPartByName(value, Name.kPartSurname, " ");
		}

		private string AddPartSuffix(string? value) {
			return this.AddPartByName(value, Name.kPartSuffix, string.Empty);
		}

		/// <summary>
		/// An empty part leaves the text unchanged. Otherwise the part is joined on with the
		/// delimiter, or returned alone when the text is empty. The suffix has no delimiter, so
		/// "Smith" plus "Jr" gives "SmithJr".
		/// </summary>
		private string AddPartByName(string? value, string partName, string? delimiter) {
			if (string.IsNullOrEmpty(this.parts![partName]))
				return value!;
			if (value!.Length > 0)
				return value + delimiter + this.parts![partName];
			return this.parts![partName]!;
		}

		private string ParseName(string? name) {
			StringBuilder sb = StringBuilderPool.Get(name!.Length);
			try {
				sb.Append(name);
				this.parts = sb.JsonFieldsDecode();
				return this.parameterCount == 0 ? this.AddFullName(name) : string.Empty;
			} finally {
				StringBuilderPool.Return(sb);
			}
		}
	}
}
