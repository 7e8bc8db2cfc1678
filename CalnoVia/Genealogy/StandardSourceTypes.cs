/*
 * Loads source templates for one application from XML files, one per culture, and registers a
 * formatter for each template. Add normalizes the application name. For each culture it then looks
 * for a matching file under the runtime configuration path and skips any file that is not there.
 * LoadTypes reads every source-template element of a file. LoadType takes each element's name,
 * label, three template strings and field aliases and passes them to the SourceTemplateMaker. All
 * cultures register into the same dictionary, so a template name that appears in two loaded files
 * raises a duplicate-name error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy
{
	class StandardSourceTypes
	{
		private readonly SourceTemplateMaker _templateMaker;
		
		public StandardSourceTypes(IParser parser, IVariableDispatcher variableDispatcher)
		{
			_templateMaker = new SourceTemplateMaker(parser, variableDispatcher);
		}
		
		public void Add(RuntimeConfigurationPath rtPath, List<string> cultures, string sourceApplication,
		                Dictionary<string, IPartsFormat> formatters)
		{
			// Example: "My App" becomes "myapp", so for culture "en" the file looked for is
			// Languages/en-myapp-source-templates.xml.
			sourceApplication = sourceApplication.ToLower().Replace(" ", "");
			foreach (string culture in cultures)
			{
				string path = Path.Combine("Languages", $"{culture}-{sourceApplication}-source-templates.xml");
				string absPath = rtPath.GetPath(path);
				if (File.Exists(absPath))
				{
					LoadTypes(absPath, formatters);
				}
			}
		}
		
		private void LoadTypes(string filepath, Dictionary<string, IPartsFormat> formatters)
		{
			XmlDocument xdoc = new XmlDocument();
			
			try
			{
				// Any failure while loading or registering, including a duplicate template name,
				// is wrapped in an ArgumentException that keeps the original exception as
				// InnerException.
				xdoc.Load(filepath);
				if (xdoc.DocumentElement == null)
				{
					throw new XmlException("No DocumentElement in " + filepath);
				}
				// Matches only p elements with k="source-template" that are children of a p
				// element directly under the root.
				XmlNodeList elements = xdoc.DocumentElement.GetNodeList("p/p[@k=\"source-template\"]");
				foreach (XmlElement element in elements)
				{
					LoadType(element, formatters);
				}
			}
			catch (Exception ex)
			{
				throw new ArgumentException("Error loading application-specific source formats: " + ex.Message, ex);
			}
		}

		/// <summary>
		/// Missing child values come back as empty strings, so a template with no footnote still
		/// produces a formatter.
		/// </summary>
		private void LoadType(XmlElement element, Dictionary<string, IPartsFormat> formatters)
		{
			string key = GetChildAttribute(element, "name");
			string name = GetChildAttribute(element, "label");
			string footnote = GetChildAttribute(element, "footnote");
			string footnoteShortForm = GetChildAttribute(element, "shortfootnote");
			string bibliography = GetChildAttribute(element, "bibliography");
			NameAlias aliases = GetAliases(element);
			FormatSourceWithTemplate sourceTemplate = _templateMaker.GetFormatter(aliases,
				                                                                  footnote,
				                                                                  footnoteShortForm,
				                                                                  bibliography,
				                                                                  name);
			_templateMaker.AddFormatter(formatters, key, sourceTemplate);
		}
		
		/// <summary>
		/// Each field with a non-empty name maps that name to "name:type"; for example, a field
		/// Author of type Person maps Author to "Author:Person". Fields without a name are skipped.
		/// </summary>
		private static NameAlias GetAliases(XmlElement parent)
		{
			NameAlias elementAliases = new NameAlias();
			XmlNodeList elements = parent.GetNodeList("p[@k=\"field\"]");
			foreach (XmlElement element in elements)
			{
				string name = element.GetAttributeOrElementText("name");
				if (!String.IsNullOrEmpty(name))
				{
					string typeStr = element.GetAttributeOrElementText("type");
					elementAliases.AddName(name, name + ":" + typeStr);
				}
			}
			return elementAliases;
		}
		
		private static string GetChildAttribute(XmlElement element, string key)
		{
			// The key is placed inside single quotes in the XPath predicate.
			XmlElement child = element.GetChild("p[@k='" + key + "']");
			string value = child?.GetAttributeOrElementText("v");
			// Whether the child element or its v value is missing, the result is an empty string,
			// not null.
			return value ?? string.Empty;
		}
	}
}
