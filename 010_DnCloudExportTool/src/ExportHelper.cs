/*
 * Converts the host's export files into ExportedSourceFile descriptors by reading each file's
 * language pair from its XLIFF header. It also derives the distinct language directions for
 * project creation, appends a created cloud project to the records stored in the host project, and
 * reads the user's string list selection.
 */
using CloudAccess;
using DnCloudExportTool.Api;
using Pass.AddIn.Core;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace DnCloudExportTool
{
	public class ExportedSourceFile
	{
		public string FullPath;
		public string SrcLang;
		public string TrgLang;

		public string StringListIDs;
        public string ExportedId;


        public string DisplayName { get { return System.IO.Path.GetFileName(FullPath); } }

		public ExportedSourceFile(string stringListIDs, string path, string srcLang, string trgLang)
		{
			StringListIDs = stringListIDs;
			FullPath = path;
			SrcLang = srcLang;
			TrgLang = trgLang;
		}
	}

	class ExportHelper
	{
		/// <summary>
		/// Each path is loaded as XML with character checking off. The languages come from the
		/// first file element under the root xliff element, in the document's default namespace.
		/// </summary>
		public static List<ExportedSourceFile> GetExportedFiles(List<CPAIExportTargetFile> files)
		{
			List<ExportedSourceFile> export_files = new List<ExportedSourceFile>();
			foreach(CPAIExportTargetFile file in files) {
				string path = file.Path;

				XmlReaderSettings settings = new XmlReaderSettings();
				settings.CheckCharacters = false;

				XDocument doc;
				using(XmlReader reader = XmlReader.Create(path, settings)) {
					doc = XDocument.Load(reader);
				}

				XNamespace ns = doc.Root.GetDefaultNamespace();
				var xliff = doc.Element(ns + "xliff").Element(ns + "file");

				string srcLang = xliff.Attribute("source-language").Value;
				string trgLang = xliff.Attribute("target-language").Value;

				export_files.Add(new ExportedSourceFile(file.StringListIDs, file.Path, srcLang, trgLang));
			}

			return export_files;
		}

		internal static LCLanguageDirectionProjectCreate[] GetLanguageDirections(List<ExportedSourceFile> files)
		{
			List<LCLanguageDirectionProjectCreate> directions = new List<LCLanguageDirectionProjectCreate>();
			foreach(ExportedSourceFile file in files) {
				LCLanguageDirectionProjectCreate lang = new LCLanguageDirectionProjectCreate() {
					sourceLanguage = new LCLanguage(file.SrcLang),
					targetLanguage = new LCLanguage(file.TrgLang),
				};

				// A direction already in the list by its Equals is not added again.
				if(directions.Find(item => item.Equals(lang)) == null)
					directions.Add(lang);
			}

			return directions.ToArray();
		}

		internal static void AddExportedProjectToPassolo(CPAIProject PAIProject, LCProject exportedProject, List<ExportedSourceFile> exportedFiles)
		{
			// Loading before adding keeps the stored records; saving without the load would
			// replace them with the new one alone.
			ProjectDataStorage ed = new ProjectDataStorage(PAIProject);
			ed.LoadProjectsFromPassolo();
			ed.AddProject(new LanguageCloudExportedProject(exportedProject, exportedFiles));
			ed.SaveProjectsToPassolo();
		}

		/// <summary>
		/// Returns null when the property is missing or empty, an empty list for "none", and
		/// otherwise the comma-separated IDs; for example, "2,5" gives "2" and "5".
		/// </summary>
		internal static List<string> GetSelectedStringLists(CPAIProject project)
		{
			string strings = project.GetProperty("Cloud_SelectedStrings") as string;
			if(strings == null || strings == "") {
				return null;
			}

			if(strings.Equals("none")) {
				return new List<string>();
			}

			return strings.Split(',').ToList();
		}
	}
}
