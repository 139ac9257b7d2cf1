/*
 * Base for a connection to an external project: connect, info, file open, store, check-in and
 * close all report S_OK until a subclass overrides them. The host calls through IPAINetExtProject,
 * and the explicit members below forward to the public virtual methods with their arguments
 * unchanged. As a MarshalByRefObject, the instance handed out by ExternalTools.ToolOpenExtProject
 * is used by the host through a proxy rather than copied.
 */
using System;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Interface for an external tool callback.
    /// </summary>
    public abstract class ExtProject : MarshalByRefObject, IPAINetExtProject
    {
        #region IPAINetExtProject Interface

        /// <summary>
        /// The default checks in nothing for fileid.
        /// </summary>
        public virtual uint CheckInFile(string fileid)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// Reports S_OK without releasing anything.
        /// </summary>
        public virtual uint Close()
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// The default keeps no reference to project.
        /// </summary>
        public virtual uint Connect(CPAIProject project)
        {
            return PAIExitCode.S_OK;
        }

        public virtual uint GetInfo(CPAIExtProject data)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// checkout, targetFolder and cookie are ignored by the default, so no files are placed
        /// anywhere.
        /// </summary>
        public virtual uint OpenFiles(string fileId, bool checkout, string targetFolder, int cookie)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// Storing reports S_OK without writing any file.
        /// </summary>
        public virtual uint StoreFiles(string fileid, bool checkout, string folder, int cookie)
        {
            return PAIExitCode.S_OK;
        }

        /// <summary>
        /// Forwarders pass each argument through unchanged.
        /// </summary>
        uint IPAINetExtProject.Connect(CPAIProject project)
        {
            return Connect(project);
        }

        uint IPAINetExtProject.GetInfo(CPAIExtProject data)
        {
            return GetInfo(data);
        }

        uint IPAINetExtProject.OpenFiles(string fileId, bool checkout, string targetFolder, int cookie)
        {
            return OpenFiles(fileId, checkout, targetFolder, cookie);
        }

        uint IPAINetExtProject.Close()
        {
            return Close();
        }

        uint IPAINetExtProject.StoreFiles(string fileid, bool checkout, string folder, int cookie)
        {
            return StoreFiles(fileid, checkout, folder, cookie);
        }

        uint IPAINetExtProject.CheckInFile(string fileid)
        {
            return CheckInFile(fileid);
        }

        #endregion
    }
}
