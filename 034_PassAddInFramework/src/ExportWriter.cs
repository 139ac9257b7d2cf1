/*
 * Base for export writers that report PAI_OK from Open, Write, Close and Destroy until a subclass
 * overrides them. The host calls through IPAINetExportWriter, whose explicit members forward to
 * the public virtual methods. As a MarshalByRefObject, a writer returned from
 * ExportImport.GetExportWriter crosses AppDomains as a proxy.
 */
using System;

using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Add-in export functionality provider interface.
    /// </summary>
    public abstract class ExportWriter : MarshalByRefObject,
                                         IPAINetExportWriter
    {
        /// <summary>
        /// stringlist and expoptions are passed through untouched by the default, so nothing is
        /// written to filename.
        /// </summary>
        public virtual int Write(string filename, CPAIStringList stringlist, CPAIExportOptions expoptions)
        {
            return PAIExitCode.PAI_OK;
        }

        public virtual int Open(string filename)
        {
            return PAIExitCode.PAI_OK;
        }

        public virtual int Close(string filename)
        {
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// The default releases nothing and reports PAI_OK.
        /// </summary>
        public virtual int Destroy()
        {
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// Each forwarder passes its arguments unchanged to the same-named virtual method.
        /// </summary>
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
    }
}
