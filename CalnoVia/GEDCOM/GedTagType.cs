/*
 * Describes a tag type by name, group and display label, where the label defaults to the name.
 * These three are fixed at construction, while Count and LineNumber can be changed afterwards.
 */
using System.Diagnostics;

namespace CalnoVia.GEDCOM
{
	public sealed class GedTagType
	{
		public const string kGroupOther = "Other";

		public GedTagType(string name, string group) : this (name, group, name) {}

		public GedTagType(string name, string group, string label)
		{
			_name = name;
			_group = group;
			_label = label;
		}

		public int Count
		{
			[DebuggerStepThrough]
			get => _count;
			set => _count = value;
		}

		public string Group
		{
			[DebuggerStepThrough]
			get => _group;
		}

		public string Label
		{
			[DebuggerStepThrough]
			get => _label;
		}

		public string Name
		{
			[DebuggerStepThrough]
			get => _name;
		}

		public int LineNumber
		{
			[DebuggerStepThrough]
			get => _lineNumber;
			set => _lineNumber = value;
		}

		public override string ToString()
		{
			return "T=" + Name + " G=" + Group;
		}

		private int _count;

		private readonly string _group;
		private readonly string _label;
		private readonly string _name;

		private int _lineNumber;
	}
}
