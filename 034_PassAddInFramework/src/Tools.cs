/*
 * Base for add-in tools: tool info, execution, layout optimising, tagging data, export target
 * data, export handling and bundle sync. Each default reports success with S_OK or PAI_OK, except
 * ToolGetExportTargetData, which returns false. The host calls through IPAINetTools; the explicit
 * members below forward to the public virtual methods, but ToolGetExportTargetData has no such
 * forwarder here. A subclass overrides only the tools it provides.
 */
using System.Collections.Generic;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Abstract base class forthe addition of extra 'tools' to the PASSOLO menus.
    /// </summary>
    public abstract class Tools : AddInComponentWithInstance, IPAINetTools
    {
        #region IPAINetTools Members

        /// <summary>
        /// toolInfo is passed by ref and left as given by default, so no tool info is filled in for
        /// nIndex.
        /// </summary>
        public virtual uint GetToolInfo(int nIndex, ref CPAIToolInfo toolInfo)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// The default runs nothing for nIndex and ignores apptools.
        /// </summary>
        public virtual uint ExecuteTool(int nIndex, CPAIApplicationTools apptools)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// No layout change is made to resource.
        /// </summary>
        public virtual uint ToolOptimizeLayout(int nIndex, CPAIResource resource, CPAIOptimizeLayout options)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// data stays as the caller passed it unless an override assigns it.
        /// </summary>
        public virtual uint GetTaggingData(int tagFormat, ref CPAITagging data)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// Return whether the plugin supports the corresponding export format.
        /// </summary>
        public virtual bool ToolGetExportTargetData(string format, CPAIExportTargetData data)
        {
            // false means the format is not supported, so data is left unfilled.
            return false;
        }

        /// <summary>
        /// Handles a file export (can start processes after export, for example).
        /// </summary>
        public virtual uint ToolHandleExport(string format, CPAIProject project, List<CPAIExportTargetFile> files)
        {
            // The default does nothing with files after the export.
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// Synchronizes a the current project's bundle.
        /// </summary>
        public virtual int ToolSynchronizeBundle(CPAIProject project, List<CPAIExportTargetFile> files, bool bSilent)
        {
            // This member returns an int PAI_OK, unlike the uint S_OK of the others here; bSilent
            // is ignored by default.
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// Forwarders pass ref toolInfo and data through so values set by an override reach the
        /// host.
        /// </summary>
        uint IPAINetTools.GetToolInfo(int nIndex, ref CPAIToolInfo toolInfo)
        {
            return GetToolInfo(nIndex, ref toolInfo);
        }

        uint IPAINetTools.ExecuteTool(int nIndex, CPAIApplicationTools apptools)
        {
            return ExecuteTool(nIndex, apptools);
        }

        uint IPAINetTools.ToolOptimizeLayout(int nIndex, CPAIResource resource, CPAIOptimizeLayout options)
        {
            return ToolOptimizeLayout(nIndex, resource, options);
        }

        uint IPAINetTools.GetTaggingData(int tagFormat, ref CPAITagging data)
        {
            return GetTaggingData(tagFormat, ref data);
        }

        uint IPAINetTools.ToolHandleExport(string format, CPAIProject project, List<CPAIExportTargetFile> files)
        {
            return ToolHandleExport(format, project, files);
        }

        /// <summary>
        /// files is forwarded as the same list, so changes an override makes to it are visible to
        /// the caller.
        /// </summary>
        int IPAINetTools.ToolSynchronizeBundle(CPAIProject project, List<CPAIExportTargetFile> files, bool bSilent)
        {
            return ToolSynchronizeBundle(project, files, bSilent);
        }

        #endregion
    }
}
