/*
 * Holds one loader rule built from an XML element's attributes: the element path and the class
 * used to build GEDCOM elements for it. When no class attribute is given, a rule with a map
 * attribute uses "Default", and any other rule derives its class from the path with dots turned
 * into underscores, e.g. INDI.BIRT becomes INDI_BIRT. The parameterless constructor leaves the
 * path and class empty.
 */
using CalnoVia.Text;
using CalnoVia.Utility;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace CalnoVia.GEDCOM
{
	public sealed class GedcomLoaderRule
	{
		public NamedParts Attributes { get; private set; }
		public string Path { get; private set; }
		public string ElementClass { get; private set; }

		#region Construction, related

		public GedcomLoaderRule(XmlElement element)
		{
			Attributes = new NamedParts();
			foreach (XmlAttribute attribute in element.Attributes)
			{
				Attributes[attribute.Name] = attribute.Value;
			}
			InitializeFromAttributes();
		}

		public GedcomLoaderRule()
		{
			Attributes = new NamedParts();
			Path = string.Empty;
			ElementClass = string.Empty;
		}

		[MemberNotNull(nameof(Path), nameof(ElementClass))]
		private void InitializeFromAttributes()
		{
			Path = Attributes["path"];
			ElementClass = Attributes[GedcomLoaderRules.kClassAttribute];
			if (Attributes[GedcomLoaderRules.kMapAttribute].Length > 0 && ElementClass.Length == 0)
			{
				ElementClass = "Default";
			}
			if (ElementClass.Length == 0)
			{
				ElementClass = Path.Replace('.', '_');
			}
		}

		/// <summary>
		/// Event and Name classes are always tag-type rules; any other rule needs its is-tag-type
		/// attribute to be "true" in any case.
		/// </summary>
		public bool IsTagTypeRule()
		{
			if (ElementClass.Equals("Event") || ElementClass.Equals("Name"))
			{
				return true;
			}
			return Attributes[GedcomLoaderRules.kIsTagTypeAttribute].EqualsIgnoreCase("true");
		}

		#endregion
	}
}
