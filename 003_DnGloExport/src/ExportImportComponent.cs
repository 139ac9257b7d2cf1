/*
 * Declares a single-file export with the .glo extension and gives the host a new CExportWriter,
 * bound to its application tools, on each call.
 */
using Pass.AddIn.Framework;
using Pass.AddIn.Core;

namespace DnGloExport
{
    public class ExportImportComponent : ExportImport
    {
        public override int GetExpImpData(CExpImpData eximpdata)
        {
            eximpdata.MultiFileMode = enmMultiFileMode.MFM_DISABLED;
            eximpdata.Extension = "glo";

            return 0;
        }

        public override IPAINetExportWriter GetExportWriter()
        {
            return new CExportWriter(base.ApplicationTools);
        }
    }
}
