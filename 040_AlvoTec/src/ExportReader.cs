/*
 * Imports an .sdlxliff file back into the host. DoRead parses the file through a
 * MultiFileConverter into a PassoloDocument, which buffers the paragraph units. It then checks the
 * metadata that ExportWriter stored and passes the buffered units, the list ID and the saved
 * settings to PassoloDocumentReader. Each error is logged and clears one flag. Each later stage
 * runs only while that flag is still set, and the flag is what Read returns.
 */
using System;

using Pass.AddIn.Core;
using Pass.AddIn.Framework;

using Garletor.FileTypeSupport.Framework.BilingualApi;
using Garletor.FileTypeSupport.Framework.NativeApi;
using Garletor.FileTypeSupport.Framework.IntegrationApi;
using Garletor.FileTypeSupport.Framework.Integration;
using Garletor.FileTypeSupport.Framework.Core.Utilities;
using Garletor.FileTypeSupport.Bilingual.GarletorXliff;

namespace AlvoTec
{
	class ExportReader
	{
		CPAIApplicationTools appTools;
		/// <summary>
		/// Only set_error changes this flag, and nothing sets it back to true, so each instance
		/// serves one read.
		/// </summary>
		bool no_error = true;

		public ExportReader(CPAIApplicationTools apptools)
		{
			appTools = apptools;
		}

		void set_error(string err)
		{
			appTools.WriteLog(err, ATLogType.eERROR); 
			no_error = false;
		}

		public bool Read(string filename, CPAIImport import, string selectedStringListIDs)
		{
			try
			{
				return DoRead(filename, import, selectedStringListIDs);
			}
			catch (Exception ex)
			{
				// Exceptions outside DoRead's own try blocks end up here, for example a
				// non-numeric passoloListID in Convert.ToInt32. Read then returns false.
				appTools.WriteLog("import failed: " + ex.Message + "\r\n" + ex.StackTrace.ToString(), ATLogType.eERROR);
			}
			return false;
		}
		bool DoRead(string filename, CPAIImport import, string selectedStringListIDs)
		{
			PassoloDocument docPassolo;
			IMultiFileConverter iConverter;
			FileExtractor extractor = new FileExtractor();
			int listID;
			string title;

			docPassolo = new PassoloDocument();
			iConverter = new MultiFileConverter();
			extractor.BilingualParser = new XliffFileReader(filename);
			iConverter.AddExtractor(extractor);
			iConverter.AddBilingualProcessor(docPassolo);

			try
			{
				iConverter.Parse();
			}
			catch (Exception ex)
			{
				set_error("load file failed:" + ex.Message + "\r\n" + ex.StackTrace.ToString());
			}
			listID = 0;
			title = "";

			if (no_error == true)
			{
				string lpu = docPassolo.FileProperties.FileConversionProperties.GetMetaData("passoloLPU");
				title = docPassolo.FileProperties.FileConversionProperties.GetMetaData("passoloTitle");
				string str_listID = docPassolo.FileProperties.FileConversionProperties.GetMetaData("passoloListID");
				string exp_ver = docPassolo.FileProperties.FileConversionProperties.GetMetaData("passoloExportVer");
				// All four values must be present, and passoloExportVer must be exactly "1", the
				// value ExportWriter writes. Of these, only listID is passed on to the reader.
				if ((lpu == null) || (title == null) || (str_listID == null) || (exp_ver == null))
				{
					set_error("invalid SDLXLIFF file: missing metadata");
				}
				else if (!exp_ver.Equals("1"))
				{
					set_error("invalid SDLXLIFF file: incorrect version");
				}
				else
				{
					listID = Convert.ToInt32(str_listID);
				}
			}

			if (no_error == true)
			{
				// Settings are read fresh from disk on every import, so changes made in Setup
				// apply to the next read.
				AddInSettings settings = new AddInSettings();
				settings.Load();
				PassoloDocumentReader reader = new PassoloDocumentReader(import, appTools, listID, settings);
				try
				{
					reader.ReadFrom(docPassolo.PUBuffer, selectedStringListIDs);
				}
				catch (Exception ex)
				{
					set_error("import failed: " + ex.Message + "\r\n" + ex.StackTrace.ToString());
                }
			}
			// The converter is disposed whether or not an error was flagged, unless an exception
			// escaped to Read.
			iConverter.Dispose();
			return no_error;
		}
	}
}
