/*
 * Prepares the tag-types XML file for editing at a given scope. For system scope it returns the
 * most specific standard language file, which is then edited in place. For other scopes it copies
 * the standard file to a temp file and merges the user's tag-type entries into it. It then sorts
 * the result with an embedded XSLT stylesheet and returns that second temp file. GetFile records
 * the scope and temporary path, which CleanUp depends on, so it must run first. After a successful
 * edit, CleanUp clears all change marks for system scope or removes unchanged entries otherwise,
 * and then runs the base cleanup.
 */
using System.IO;
using System.Reflection;
using CalnoVia.Properties;
using CalnoVia.Utility;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy
{
	public class TagFilePreparer : ExternalPropertyFilePreparer
	{
		private const string kTagTypesFileNameFormat = "{0}-tag-types.xml";
		
		private readonly string _basePath;
		private ExternalPropertyFileScope _scope;
		
		public TagFilePreparer(PropertiesContext propertiesContext, string language, string basePath,
		                       string localFolderPath)
			: base(propertiesContext, language)
		{
			_basePath = basePath;
			_fileNameFormat = kTagTypesFileNameFormat;
			_localFolderPath = localFolderPath;
		}
		
		public override string GetFile(ExternalPropertyFileScope scope)
		{
			_scope = scope;
			
			string standard = GetMostSpecificSystemLanguageFile(_basePath);
			if (scope == ExternalPropertyFileScope.System)
			{
				// The standard tag types file can be used; no merging with user-specific data is required.
				OriginalFilePath = standard;
				// The standard file is edited in place; CleanUp clears its change marks.
				temporaryFilePath = standard;
				// The flag is recorded as false because the returned path is the standard file
				// itself, not a temporary copy.
				_usingTemporaryFile = false;
				return standard;
			}
			OriginalFilePath = GetUserPropertyFilePath(scope);
			temporaryFilePath = Path.GetTempFileName();
			// overwrite is needed because GetTempFileName has already created an empty file at
			// that path.
			File.Copy(standard, temporaryFilePath, overwrite: true);
			ExternalPropertyFileMerger merger = new ExternalPropertyFileMerger(
				temporaryFilePath, OriginalFilePath, "tag-type");
			merger.Merge();

			string tempFile2 = Path.GetTempFileName();
			XmlTransform transform = new XmlTransform();
			var assembly = Assembly.GetExecutingAssembly();
			// The stylesheet is looked up as the executing assembly's name followed by
			// ".tag-types-sort.xsl".
			using (Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".tag-types-sort.xsl"))
			{
				if (stream != null)
				{
					using (StreamReader reader = new StreamReader(stream))
					{
						transform.Transform(temporaryFilePath, tempFile2, reader, "tag-types-sort.xsl");
					}
				}
			}
			// The merged but unsorted copy is deleted, and the sorted output becomes the tracked
			// temporary file.
			File.Delete(temporaryFilePath);
			temporaryFilePath = tempFile2;
			_usingTemporaryFile = true;

			return temporaryFilePath;
		}
		
		public override void CleanUp(bool success)
		{
			// Filtering runs only after a successful edit; the base cleanup runs in either case.
			if (success)
			{
				if (temporaryFilePath == null)
				{
					throw new InitializationException(nameof(temporaryFilePath));
				}
				
				ExternalPropertyFileFilter filter = new ExternalPropertyFileFilter(temporaryFilePath);
				if (_scope == ExternalPropertyFileScope.System)
				{
					filter.SetAllUnchanged();
				}
				else
				{
					filter.RemoveUnchanged();
				}
			}
			base.CleanUp(success);
		}
	}
}
