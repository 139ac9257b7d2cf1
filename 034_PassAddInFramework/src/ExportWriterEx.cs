/*
 * Gives the extended writer the same four members as ExportWriter, but as overrides of the
 * IExportWriterEx base class rather than explicit interface forwarders; each reports PAI_OK.
 */
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Add-in export functionality provider interface.
    /// </summary>
    public abstract class ExportWriterEx : IExportWriterEx
    {
        public override int Close(string filename)
        {
            return PAIExitCode.PAI_OK;
        }

        public override int Destroy()
        {
            return PAIExitCode.PAI_OK;
        }

        public override int Open(string filename)
        {
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// The default writes nothing from stringlist to filename.
        /// </summary>
        public override int Write(string filename, CPAIStringList stringlist, CPAIExportOptions expoptions)
        {
            return PAIExitCode.PAI_OK;
        }
    }
}
