/*
 * Keeps the list of exported cloud projects in one string property of the host project. Each
 * LanguageCloudExportedProject encodes as seven tab-separated fields, and ProjectDataStorage joins
 * records with a double tab. SaveProjectsToPassolo writes only what its instance holds, so a
 * record survives a save only if it was loaded or added first. Each record also expands its
 * comma-joined ID lists into per-file entries that SelectFiles marks for synchronization.
 */
using DnCloudExportTool.Api;
using Pass.AddIn.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DnCloudExportTool
{
	public class ExportedFileSync
	{
		public string StringListID;
		public string ExportedID;
		public bool IsSelected = true;
		public List<string> SelectedStringListID = new List<string>();
	}

	public class LanguageCloudExportedProject
	{
		public string ProjectID;
		public string ProjectName;
		public string URL;
		public bool IsCompleted;
		public string LCAccountID;
		string StringListIDs;
		string ExportedIDs;

		const string Separator = "\t";

		internal LanguageCloudExportedProject(string data)
		{
			DecodeData(data);
		}

		internal LanguageCloudExportedProject(LCProject exportedProject, List<ExportedSourceFile> exportedFiles)
		{
			ProjectID = exportedProject.id;
			ProjectName = exportedProject.name;
			LCAccountID = exportedProject.LCAccountId;
			URL = exportedProject.GetProjectUrl();
			IsCompleted = false;
			// File i's string list IDs and exported ID sit at position i of two comma-joined
			// lists, which GetFiles splits back in step.
			StringListIDs = string.Join(",", exportedFiles.Select(item => item.StringListIDs));
			ExportedIDs = string.Join(",", exportedFiles.Select(item => item.ExportedId));
		}

		internal class EncodeSettings
		{
			StringBuilder Builder = new StringBuilder();

			public void Add(string text)
			{
				if(Builder.Length > 0)
					Builder.Append(LanguageCloudExportedProject.Separator);

				// Tabs inside a value become spaces, so no value can add a field or shift the
				// record layout.
				text = text.Replace(LanguageCloudExportedProject.Separator, " ");

				Builder.Append(text);
			}

			public string GetString()
			{
				return Builder.ToString();
			}
		}

		public string EncodeData()
		{
			EncodeSettings s = new EncodeSettings();

			s.Add(ProjectID);
			s.Add(ProjectName);
			s.Add(LCAccountID);
			s.Add(URL);
			s.Add(IsCompleted ? "1" : "0");
			s.Add(StringListIDs);
			s.Add(ExportedIDs);

			return s.GetString();
		}

		/// <summary>
		/// Expects at least seven tab-split fields in EncodeData's order; with fewer it returns
		/// false and leaves the fields unset.
		/// </summary>
		private bool DecodeData(string data)
		{
			var buff = data.Split(Separator[0]);
			if(buff.Length < 7)
				return false;

			ProjectID = buff[0];
			ProjectName = buff[1];
			LCAccountID = buff[2];
			URL = buff[3];
			IsCompleted = buff[4].Equals("1");
			StringListIDs = buff[5];
			ExportedIDs = buff[6];

			return true;
		}

		List<ExportedFileSync> Files = null;
		/// <summary>
		/// Builds the per-file list once and caches it, so later selections act on the same
		/// objects.
		/// </summary>
		internal List<ExportedFileSync> GetFiles()
		{
			if(Files == null) {
				Files = new List<ExportedFileSync>();
				string[] stringListIds = StringListIDs?.Split(',') ?? new string[0];
				string[] exportedIds = ExportedIDs?.Split(',') ?? new string[0];

				for(int i = 0; i < stringListIds.Length; ++i) {
					ExportedFileSync sync = new ExportedFileSync() {
						StringListID = stringListIds[i],
						ExportedID = exportedIds[i],
					};

					Files.Add(sync);
				}
			}

			return Files;
		}

		/// <summary>
		/// With a null selection every file is selected. Otherwise a file's StringListID is split
		/// on '-', and the file is selected when any selected ID is among the parts; each match is
		/// appended to SelectedStringListID. For example, "3-7" with selection "7" and "9" is
		/// selected with "7". Returns whether any file is selected.
		/// </summary>
		internal bool SelectFiles(List<string> selectedStringsListIds)
		{
			var files = GetFiles();
			int syncCount = 0;
			foreach (ExportedFileSync f in files)
			{
				if (selectedStringsListIds == null)
				{
					f.IsSelected = true;
				}
				else
				{
					f.IsSelected = false;
					string[] ids = f.StringListID.Split('-');
					foreach (string stringsListId in selectedStringsListIds)
					{
						if (ids.Contains(stringsListId))
						{
							f.IsSelected = true;
							f.SelectedStringListID.Add(stringsListId);
						}
					}
				}

				if (f.IsSelected)
					++syncCount;
			}

			return syncCount > 0;
		}
	}

	class ProjectDataStorage
	{
		CPAIProject PAIProject;
		const string PropertyName = "LanguageCloudExported";

		List<LanguageCloudExportedProject> Projects = new List<LanguageCloudExportedProject>();

		public ProjectDataStorage(CPAIProject project)
		{
			PAIProject = project;
		}

		const string ProjectSeparator = "\t\t";
		internal List<LanguageCloudExportedProject> LoadProjectsFromPassolo()
		{
			string data = PAIProject.GetProperty(PropertyName) as string;
			if(!String.IsNullOrEmpty(data)) {
				// Each record is seven fields and the separator adds one empty field after it, so records
				// are cut by field count: an empty value also stands between two tabs. With no stored
				// data, Projects stays as it was.
				var fields = data.Split(ProjectSeparator[0]);
				// For example, two records give 7 + 1 + 7 = 15 fields; (15 + 1) / 8 = 2, and the
				// second record is fields 8 to 14.
				Projects = Enumerable.Range(0, (fields.Length + 1) / 8).Select(i => new LanguageCloudExportedProject(string.Join(ProjectSeparator[0].ToString(), fields, i * 8, 7))).ToList();
			}

			return Projects;
		}

		internal List<LanguageCloudExportedProject> SelectProjects(List<string> selectedStringLists)
		{
			List<LanguageCloudExportedProject> output = new List<LanguageCloudExportedProject>();
			foreach(var project in Projects) {
				if(project.SelectFiles(selectedStringLists))
					output.Add(project);
			}

			return output;
		}

		internal void SaveProjectsToPassolo()
		{
			// Writes every record this instance holds, replacing the whole stored property.
			string data = string.Join(ProjectSeparator, Projects.Select(item => item.EncodeData()));
			PAIProject.SetProperty(PropertyName, data);
		}

		internal void AddProject(LanguageCloudExportedProject languageCloudExportedProject)
		{
			Projects.Add(languageCloudExportedProject);
		}
	}
}
