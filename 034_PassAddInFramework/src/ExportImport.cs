/*
 * Provides export and import hooks: the data query and import report PAI_OK, and both writer
 * factories return null unless a subclass supplies a writer. Only GetExpImpData and Import are
 * forwarded through explicit interface members.
 */
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Add-in export functionality provider interface.
    /// </summary>
    public abstract class ExportImport : AddInComponentWithInstance, IPAINetExportImport
    {
        public virtual int GetExpImpData(CExpImpData eximpdata)
        {
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// Returns an IPAINetExportWriter, which an ExportWriter subclass can supply.
        /// </summary>
        public virtual IPAINetExportWriter GetExportWriter()
        {
            return null;
        }

        /// <summary>
        /// The extended writer factory returns the ExportWriterEx base type; the default returns
        /// null.
        /// </summary>
        public virtual ExportWriterEx GetExportWriterEx()
        {
            return null;
        }

        public virtual int Import(string filename, CPAIImport import)
        {
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// Forwards to the public virtual method so a subclass override runs.
        /// </summary>
        int IPAINetExportImport.GetExpImpData(CExpImpData eximpdata)
        {
            return GetExpImpData(eximpdata);
        }

        int IPAINetExportImport.Import(string filename, CPAIImport import)
        {
            return Import(filename, import);
        }
    }
}
