/*
 * Writes each host string list to its own .sdlxliff file and, when one export produces several
 * files, merges them on Close. DoWrite records each output path in MergeFiles and requires every
 * list to use the first list's source and target languages. It sets the metadata that ExportReader
 * checks and runs a MultiFileConverter whose extractor is a PassoloDocumentWriter feeding an
 * XliffFileWriter. The filter value comes from project automation data if present, otherwise from
 * saved settings. The expected order is several Write calls followed by one Close, which merges
 * and then resets the shared merge state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Resources;

using Pass.AddIn.Core;
using Pass.AddIn.Framework;

using Garletor.FileTypeSupport.Framework.BilingualApi;
using Garletor.FileTypeSupport.Framework.NativeApi;
using Garletor.FileTypeSupport.Framework.IntegrationApi;
using Garletor.FileTypeSupport.Framework.Integration;
using Garletor.FileTypeSupport.Framework.Core.Utilities;
using Garletor.FileTypeSupport.Bilingual.GarletorXliff;
using Garletor.Core.Globalization;
using Garletor.FileTypeSupport.Framework.Bilingual;
using DnGroupShareExportTool;

namespace AlvoTec
{
	class ExportWriter : Pass.AddIn.Core.IPAINetExportWriter
	{
		CPAIApplicationTools appTools;
		/// <summary>
		/// A language mismatch in DoWrite sets this flag, and nothing here clears it. Once set,
		/// Close returns 1 without merging or clearing the merge lists.
		/// </summary>
		bool AbortExport = false;

		public ExportWriter(CPAIApplicationTools apptools)
		{
			appTools = apptools;
		}

		int IPAINetExportWriter.Write(string filename, CPAIStringList stringlist, CPAIExportOptions expoptions)
		{
			return Write(filename, stringlist, expoptions);
		}
		int IPAINetExportWriter.Open(string filename)
		{
			return Open(filename);
		}
		int IPAINetExportWriter.Close(string filename)
		{
			return Close(filename);
		}
		int IPAINetExportWriter.Destroy()
		{
			return Destroy();
		}

		public int Close(string filename)
		{
			if (AbortExport)
			{
				return 1;
			}
			int ret = 0;
			// With only one file, the written output already is the result, so no merge runs.
			if (MergeFiles.Count > 1)
			{
				ret = merge_files();
			}
			MergeFiles.Clear();
			MergeUniqueNames.Clear();
			MergeFilesSrcLng = "";
			MergeFilesTrgLng = "";
			return ret;
		}

		public int Destroy()
		{
			return 0;
		}
		public int Open(string filename)
		{
			return 0;
		}

		private Language get_language(string lng)
		{
			try
			{
				Language lang = new Language(CultureInfo.CreateSpecificCulture(lng).Name);
				return lang;
			}
			catch (Exception e)
			{
				appTools.WriteLog(e.Message, ATLogType.eERROR);
				return new Language();
			}
		}

		/// <summary>
		/// MergeFiles holds the written paths in order, and MergeUniqueNames holds the file names
		/// already used as OriginalFilePath. The two language codes stay empty until the first
		/// Write fixes them.
		/// </summary>
		List<String> MergeFiles = new List<String>();
		List<String> MergeUniqueNames = new List<String>();
		string MergeFilesSrcLng = "";
		string MergeFilesTrgLng = "";

		int merge_files()
		{
			try
			{
				// Example: C:\out\p.sdlxliff is renamed to C:\out\p~0.sdlxliff, which frees the
				// original path for the merged result. After the merge, every listed file is
				// deleted, including the renamed first one.
				string fn = MergeFiles[0];
				string fn1 = get_temp_file_name(fn, 0);
				File.Move(fn, fn1);
				MergeFiles[0] = fn1;

				string[] files = MergeFiles.ToArray();
				CultureInfo src = CultureInfo.CreateSpecificCulture(MergeFilesSrcLng);

				PocoFilterManager filterManager = new PocoFilterManager(true);
				filterManager.AddFileTypeDefinition(new GarletorXliffFilterComponentBuilder());

				// All collected files are converted into one bilingual document written to fn,
				// using the source culture. Converter messages are discarded by the empty handler.
				filterManager.GetConverterToDefaultBilingual(files, fn, src, null,
					delegate(object source, MessageEventArgs e)
					{
                    }
					).Parse();

				foreach (string file in MergeFiles)
				{
					File.Delete(file);
				}
			}
			catch (Exception ex)
			{
				// On failure the input files are left in place, including the renamed first file,
				// and 1 is returned.
				appTools.WriteLog(ex.Message, ATLogType.eERROR);
				return 1;  // no error but export not correctly finished
			}
			return 0;
		}
		string get_temp_file_name(string file, int idx)
		{
			// Example: ("C:\out\a.sdlxliff", 2) gives "C:\out\a~2.sdlxliff". The new extension is
			// always .sdlxliff, whatever the input extension was.
			return Path.GetDirectoryName(file) + "\\" + Path.GetFileNameWithoutExtension(file) +
				"~" + idx.ToString() + ".sdlxliff";
		}

		string get_unique_file_name(string orig_file)
		{
			// Example: if "res.rc" is already taken, the loop tries "res-1.rc", then "res-2.rc",
			// and returns the full path with the first free name. That name is recorded, so later
			// calls skip it as well.
			int cnt = 0;
			string fn = Path.GetFileName(orig_file);
			string ret = orig_file;
			while (MergeUniqueNames.Contains(fn))
			{
				++cnt;
				fn = Path.GetFileNameWithoutExtension(orig_file);
				fn += "-" + cnt.ToString();
				fn += Path.GetExtension(orig_file);
				ret = Path.GetDirectoryName(orig_file) + "\\";
				ret += fn;
			}
			MergeUniqueNames.Add(fn);
			return ret;

		}
		public int Write(string output_file, CPAIStringList stringlist, CPAIExportOptions expoptions)
		{
			try
			{
				return DoWrite(output_file, stringlist, expoptions);
			}
			catch (Exception ex)
			{
				appTools.WriteLog("export failed: " + ex.Message + "\r\n" + ex.StackTrace.ToString(), ATLogType.eERROR);
			}
			// Exceptions give 1, the same result as the other unfinished-export paths.
			return 1;  // no error but export not correctly finished
		}

		public class CloudExportAutomationBasicData
		{
			/// <summary>
			/// This stays 0 when the data is empty or has no filtered_strings line.
			/// </summary>
			public int FilteredStrings;
			public CloudExportAutomationBasicData(string data)
			{
				if (data == "")
				{
					return;
				}

				// Example: "x=5\nfiltered_strings=2" sets FilteredStrings to 2. Lines without '='
				// are skipped, and a non-integer value throws from int.Parse.
				foreach (string line in data.Split('\n'))
				{
					int sep_pos = line.IndexOf('=');
					if (sep_pos < 0)
					{
						continue;
					}
					string name = line.Substring(0, sep_pos);
					string val = line.Substring(sep_pos + 1);

					if (name == "filtered_strings")
					{
						FilteredStrings = int.Parse(val);
						continue;
					}
				}
			}
		}

		int DoWrite(string output_file, CPAIStringList stringlist, CPAIExportOptions expoptions)
		{
			// Writing the same path twice in one export sends the later list to a numbered file.
			// For example, with one entry recorded, a.sdlxliff becomes a~1.sdlxliff, which cannot
			// clash with the ~0 name used later in merge_files.
			if (MergeFiles.Contains(output_file))
			{
				output_file = get_temp_file_name(output_file, MergeFiles.Count);
			}
			MergeFiles.Add(output_file);

			object prop_fileid = stringlist.GetFileOptions().GetProperty("garletorExportedFileID");
			string original_fileid = (prop_fileid != null) ? prop_fileid.ToString() : null;           // when exporting to split destination files, this is the file id of the first exported part

			string src_lng_id = appTools.GetLangCode(stringlist.GetListInfo().Lang1, LanguageCodeTypes.eLANGCODE_MICROSOFT);
			string trg_lng_id = appTools.GetLangCode(stringlist.GetListInfo().Lang2, LanguageCodeTypes.eLANGCODE_MICROSOFT);
			string orig_input_file = stringlist.GetProperty(StringListProperties.eSLIST_FILENAME).ToString();
			int listID = stringlist.GetListInfo().ID;
			String project_name = stringlist.GetFileOptions().GetProject().GetProperty(ProjectProperties.eLPUName).ToString();          // LPU
			String sub_project_name = stringlist.GetFileOptions().GetProject().GetProperty(ProjectProperties.eProjectName).ToString();  // LP (subproject)
			String source_file = stringlist.GetFileOptions().GetProperty(CustFileProperty.eFP_SourceFile).ToString();
			// The target language code is appended in parentheses to form the passoloTitle
			// metadata.
			source_file += " (" + trg_lng_id + ")";

            // The first list fixes both languages. A later mismatch logs an error, sets
            // AbortExport and returns 1, after its path has already been added to MergeFiles.
            if (MergeFilesSrcLng == "")
			{
				MergeFilesSrcLng = src_lng_id;
				MergeFilesTrgLng = trg_lng_id;
            }
			else
			{
				if ((MergeFilesTrgLng != trg_lng_id) || (MergeFilesSrcLng != src_lng_id))
				{
					appTools.WriteLog(Resources.errorDiffLang, ATLogType.eERROR);
					AbortExport = true;
					return 1;
				}
            }
			orig_input_file = get_unique_file_name(orig_input_file);

			DocumentItemFactory fact = new DocumentItemFactory();

			PassoloDocument docPassolo = new PassoloDocument();
			
			IDocumentProperties props = fact.CreateDocumentProperties();
			IFileProperties fileProps = fact.CreateFileProperties();
			fileProps.FileConversionProperties.FileTypeDefinitionId = new FileTypeDefinitionId("Passolo Export 1.0.0");
			fileProps.FileConversionProperties.SourceLanguage = get_language(src_lng_id);
			fileProps.FileConversionProperties.TargetLanguage = get_language(trg_lng_id);
			fileProps.FileConversionProperties.OriginalFilePath = orig_input_file;
			fileProps.FileConversionProperties.SetMetaData("passoloListID", listID.ToString());
			// ExportReader rejects any file whose passoloExportVer is not exactly "1".
			fileProps.FileConversionProperties.SetMetaData("passoloExportVer", "1");
			// The value is stored as subproject\project. ExportReader only checks that it is
			// present.
			fileProps.FileConversionProperties.SetMetaData("passoloLPU", sub_project_name + "\\" + project_name);
			fileProps.FileConversionProperties.SetMetaData("passoloTitle", source_file);

			string id = fileProps.FileConversionProperties.FileId.Id;
		
			// tell Passolo of which file the following strinlist are exported ... for automation
			stringlist.GetFileOptions().SetProperty("garletorExportedFileID", id);
			
			docPassolo.Initialize(props);
			docPassolo.SetFileProperties(fileProps);

			IMultiFileConverter conv = new MultiFileConverter();
			var dg = new BilingualDocumentGenerator();
			dg.Writer = new XliffFileWriter(output_file);
			conv.BilingualDocumentGenerator = dg;
			// Both providers force the output path to output_file, whatever the converter
			// suggests.
			var outputPropertiesProvider = new OutputPropertiesProvider((properties, conversionProperties, info) =>
			{
				properties.OutputFilePath = output_file;
				properties.ContentRestriction = ContentRestriction.Normal;
			});
			var bilingualPropertiesProvider = new BilingualDocumentOutputPropertiesProvider((outputProperties, DocumentInfo, suggestedOutputFileInfo) =>
			{
				outputProperties.OutputFilePath = output_file;
				suggestedOutputFileInfo.Filename = output_file;
			});
			conv.OutputPropertiesProvider = outputPropertiesProvider;
			conv.BilingualDocumentOutputPropertiesProvider = bilingualPropertiesProvider;

			// check for Send via GroupShare support. If so will export the filtered information for future merge scenario
			object prop_ps_auto_data = stringlist.GetFileOptions().GetProject().GetProperty("GARLETOR_GroupShare_AutoData");
			string ps_auto_data = prop_ps_auto_data as string;

			object prop_cloud_auto_data = stringlist.GetFileOptions().GetProject().GetProperty("Passolo_CloudExport_AutoData");
			string cloud_auto_data = prop_cloud_auto_data as string;

			AddInSettings settings = new AddInSettings();
			settings.Load();
            int filtered_strings;
			// Priority is GroupShareExportAutomation data, then cloud export data, then the saved
			// FilterTranslated. Only string-typed properties count, because as string yields null
			// for any other type.
			if (ps_auto_data != null)
			{
				filtered_strings = new GroupShareExportAutomation(ps_auto_data).FilteredStrings;
            }
			else if (cloud_auto_data != null)
			{
				filtered_strings = new CloudExportAutomationBasicData(cloud_auto_data).FilteredStrings;
            }
			else
            {
				filtered_strings = settings.FilterTranslated;
            }

			IFileExtractor extractor = new FileExtractor();
			// Exp100MatchAsConfirmed also comes from the settings loaded just above.
			extractor.BilingualParser = new PassoloDocumentWriter(docPassolo, stringlist, appTools, expoptions, filtered_strings, settings.Exp100MatchAsConfirmed);
			conv.AddExtractor(extractor);
			int ret = 0;
			try
			{
				conv.Parse();
			}
			catch (Exception ex)
			{
				appTools.WriteLog("export failed: " + ex.Message + "\r\n" + ex.StackTrace.ToString(), ATLogType.eERROR);
				ret = 1;  // no error but export not correctly finished
			}
			// The converter is disposed on both the success and the exception path of Parse.
			conv.Dispose();
			return ret;
		}
	}
}
