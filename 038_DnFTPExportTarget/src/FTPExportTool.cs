/*
 * Plugs the FTP transfer into the host's add-in framework as an export target. It registers a
 * single export-target tool and offers itself only for the translation bundle format while a
 * project is open. Export and bundle synchronisation both point the settings profile at
 * settings.dat in the add-in data folder. Each then shows FileTransferForm and turns the dialog
 * result into the return code the host expects.
 */
using System;
using System.Collections.Generic;
using Pass;
using System.Windows.Forms;

namespace DnFTPExportTarget
{
    internal class FTPExportTool : Pass.AddIn.Framework.Tools
    {
        /// <summary>
        /// Only index 0 describes a tool, which tells the host there is exactly one; every other
        /// index returns 1.
        /// </summary>
        public override uint GetToolInfo(int nIndex, ref Pass.AddIn.Core.CPAIToolInfo toolInfo)
        {
            if (nIndex == 0)
            {
                toolInfo.Type = Pass.AddIn.Core.ToolTypes.ttExportTargetFunction;
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Returns false when the project state property is 0 or the format is anything but the
        /// translation bundle. Otherwise it fills in the target data: export and import support,
        /// single-file selection, and the display name FTP.
        /// </summary>
        public override bool ToolGetExportTargetData(string format, Pass.AddIn.Core.CPAIExportTargetData data)
        {
            if ((int)ApplicationTools.GetProperty(PlcProperties.atProjectState) == 0)
            {
                return false;
            }

            if (format != "PASSOLO translation bundle")
            {
                return false;
            }

            data.Flags = Pass.AddIn.Core.ExpImpFlags.ttSupportsExport | Pass.AddIn.Core.ExpImpFlags.ttSupportsImport;
            data.MultiFileMode = Pass.AddIn.Core.enmMultiFileMode.mfmSingleSelect;
            data.TargetInfo = format;
            data.TargetName = "FTP";
            return true;
            
        }

        public override uint ExecuteTool(int nIndex, Pass.AddIn.Core.CPAIApplicationTools apptools)
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 only when the transfer dialog closes with OK; any other result, cancel
        /// included, gives 1.
        /// </summary>
        public override uint ToolHandleExport(string format, Pass.AddIn.Core.CPAIProject project, List<Pass.AddIn.Core.CPAIExportTargetFile> files)
        {
            // The profile name has to be set before the form is built, so the form reads and
            // writes settings.dat in the add-in data folder.
            PassLib.PlProfile.SetProfileName(AddInComponent.AddIn.GetDataFolder() + "\\settings.dat", PassLib.PlProfile.ProfileType.PtBinary);
            using (FileTransferForm frm = new FileTransferForm(project, files, false))
            {
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// bSilent is passed through to the form. OK maps to 0, Abort to one error code, and every
        /// other dialog result to a second one.
        /// </summary>
        public override int ToolSynchronizeBundle(Pass.AddIn.Core.CPAIProject project, List<Pass.AddIn.Core.CPAIExportTargetFile> files, bool bSilent)
        {
            PassLib.PlProfile.SetProfileName(AddInComponent.AddIn.GetDataFolder() + "\\settings.dat", PassLib.PlProfile.ProfileType.PtBinary);
            using (FileTransferForm frm = new FileTransferForm(project, files, bSilent))
            {
                switch (frm.ShowDialog())
                {
                    case DialogResult.OK:
                        return 0;
                    case DialogResult.Abort:
                        // unchecked keeps the 32-bit pattern of the code, so the returned int is
                        // negative.
                        return unchecked((int)0x8004006A);
                    default:
                        return unchecked((int)0x80040064);
                }
            }
        }
    }
}
