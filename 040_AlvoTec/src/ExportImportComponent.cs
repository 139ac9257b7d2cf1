using System;

using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using System.Windows.Forms;

namespace AlvoTec
{
	/// <summary>
	/// Forwards every call to one ExportWriter, so that writer's merge state lasts from Open to
	/// Close of a single export run.
	/// </summary>
	internal class XLIFFExportWriterEx : ExportWriterEx
	{
		CPAIApplicationTools _ApplicationTools;
		ExportWriter _ExportWriter;

		public XLIFFExportWriterEx(CPAIApplicationTools app)
		{
			_ApplicationTools = app;
			_ExportWriter = new ExportWriter(_ApplicationTools);
		}
		public override object InitializeLifetimeService()
		{
			return null;
		}
		/// <summary>
		/// Closes the export file.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public override int Close(string filename)
		{
			return _ExportWriter.Close(filename);
		}

		/// <summary>
		/// Destroys the export component.
		/// </summary>
		/// <returns></returns>
		public override int Destroy()
		{
			return _ExportWriter.Destroy();
		}
		/// <summary>
		/// Opens an export file that should be exported to.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public override int Open(string filename)
		{
			return _ExportWriter.Open(filename);
		}
		/// <summary>
		/// Writes the content of a stringlist to an export file.
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="stringlist"></param>
		/// <param name="expoptions"></param>
		/// <returns></returns>
		public override int Write(string filename, CPAIStringList stringlist, CPAIExportOptions expoptions)
		{
			return _ExportWriter.Write(filename, stringlist, expoptions);
		}
	}

	internal class ExportImportComponent : ExportImport
	{
		/// <summary>
		/// Returns the export and import data for the necessary dialog.
        /// </summary>
        /// <param name="eximpdata"></param>
        /// <returns></returns>
        public override int GetExpImpData(CExpImpData eximpdata)
        {
			// Base values are kept. Only the extension and the multi-file mode are overridden.
			int err = base.GetExpImpData(eximpdata);

			eximpdata.Extension = "sdlxliff";
			eximpdata.MultiFileMode = enmMultiFileMode.eMFMVirtual | enmMultiFileMode.eMFMDescending;

			return err;
        }
		public override object InitializeLifetimeService()
		{
			return null;
		}
		/// <summary>
		/// The simple export writer is not provided, the extended one is used instead.
		/// </summary>
		/// <returns></returns>
		public override IPAINetExportWriter GetExportWriter()
		{
			return null;
		}
		/// <summary>
		///  For .Net export filters only. This is a combination of IPAINetExportWriter and Export approach. 
		///  It provides the same functions as IPAINetExportWriter, but works with a new data class.
		/// </summary>
		/// <returns></returns>
		public override ExportWriterEx GetExportWriterEx()
		{
			// A fresh writer for each call, so merge lists from an earlier export never carry
			// over.
			return new XLIFFExportWriterEx(this.ApplicationTools);
		}
		/// <summary>
		/// Imports the data in the given import file (which is temporarily saved by Passolo in its own format before).
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="import"></param>
		/// <returns></returns>
		public override int Import(string filename, CPAIImport import)
		{
			ExportReader reader = new ExportReader(this.ApplicationTools);
			// The name may carry a second line with the selected string list IDs, as "path\nIDs".
			// Only an exact two-part split is taken apart. Otherwise the whole string is used as
			// the file name and the IDs stay empty.
			String[] filenames = filename.Split('\n');
			String selectedStringListIDs = "";

			if (filenames.Length == 2)
			{
				filename = filenames[0];
				selectedStringListIDs = filenames[1];
			}
			// Read returns false after any logged failure. That maps to the host's "not correctly
			// finished" code rather than an error.
			if (!reader.Read(filename, import, selectedStringListIDs))
			{
				return -2147221204;  // no error but import not correctly finished
            }
			return 0x0;
		}
	}
}
