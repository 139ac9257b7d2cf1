using System;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// The main add-in class which is the entry point for all PASSOLO add-in components.
    /// </summary>
    /// <remarks>
    /// Note that you must not call any PASSOLO API functions in the static initializer of managed add-ins because
    /// the <see cref="PAIAddIn"/> and <see cref="ApplicationTools"/> properties are likely not yet initialized.
    /// Instead, you can do your initialization in the <see cref="Initialize"/> method.
    /// </remarks>
    public abstract class AddIn : AddInComponent, IPAINetAddInBase
    {
        /// <summary>
        /// This function is supposed to be passed to the application tools object so pending processes
        /// (time consuming ones) can be interrupted.
        /// </summary>
        /// <param name="cookie">parameter of a former <see cref="CPAIApplicationTools.BeginWaitCursor"/> call.</param>
        /// <returns>
        /// Return a non-zero value if the add-in should abort the running task.
        /// </returns>
        public virtual int AbortFunction(int cookie)
        {
            // The default always returns PAI_OK, which is zero, so a long-running task is never
            // asked to abort unless a derived class overrides this.
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// Will be used in the near feature for version control. Not supported yet.
        /// </summary>
        /// <returns>Return 0 for success, otherwise error code.</returns>
        public virtual int Exit()
        {
            // Does nothing and reports success, so leaving it unoverridden never blocks the host
            // from going on.
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// This function is supposed to get a printable text from a previously passed error code.
        /// </summary>
        /// <param name="err">specific error code.</param>
        /// <param name="text">output parameter. Set the message string in this parameter.</param>
        /// <returns>
        /// Return 0 for success, otherwise error code.
        /// </returns>
        public virtual int GetErrorText(long err, ref string text)
        {
            // The default leaves text as the caller passed it, so the host receives no message for
            // any error code.
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// This function is responsible for add-in initializations.
        /// </summary>
        /// <param name="init">Contains general information about the hosting tool.</param>
        /// <param name="apptools">Contains the definition of pre-defined functions with which a plugin can load
        ///     and store external files and interact with application data (like name and path of the
        ///     current passoloproject).</param>
        /// <param name="addin">Contains the definitions of application interface functions for which the plugin
        ///     should provide implementations.</param>
        /// <returns>
        /// Return 0 for success, otherwise error code.
        /// </returns>
        public virtual int Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            // The host hands its init, application tools and add-in objects in here. This is the
            // first point at which the host API may be used, because static initializers run
            // before those objects are set.
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// This function gets the add-in loaded. Use it to initialize your plugin.
        /// </summary>
        /// <returns>
        /// Return 0 for success, otherwise error code.
        /// </returns>
        public virtual int LoadAddIn()
        {
            // Returning a non-zero value reports a failed load. The default always reports
            // success.
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// Will be called once if users choose from the main menu to setup the application.
        /// </summary>
        /// <returns>
        /// Return 0 for success, otherwise error code.
        /// </returns>
        public virtual int Setup()
        {
            // Called from the host's setup menu. The default shows nothing and reports success.
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// This function is supposed to allow plugins to export extra settings to a folder.
        /// </summary>
        /// <param name="path">Path where to export the addin settings.</param>
        /// <param name="reason">Import or Export reason</param>
        public virtual int ExportSettings(string path, enmExpSettingsReasons reason)
        {
            // The same reason enum is used for both export and import, so an override can tell why
            // the host is saving settings.
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// This function is supposed to allow plugins to import extra settings from a folder.
        /// </summary>
        /// <param name="path">Path of settings.</param>
        /// <param name="reason">Import or Export reason</param>
        public virtual int ImportSettings(string path, enmExpSettingsReasons reason)
        {
            // Counterpart of ExportSettings. The default reads nothing from path and reports
            // success.
            return PAIExitCode.PAI_OK;
        }

        /// <summary>
        /// This function gets the icon handle for parameters that get passed to the
        /// plugin (e.g. for custom resource editors, tools, ...). If the plugin has no
        /// own icon for these things then it may return null.
        /// </summary>
        /// <param name="id">Identifies the icon for which to get the handle</param>
        /// <param name="bLarge">Tells the size of the (standard) icon</param>
        public virtual IntPtr GetIconHandle(string id, bool bLarge)
        {
            // IntPtr.Zero means the add-in has no icon of its own for this id, so the host uses
            // its own.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Will be called for automation events.
        /// </summary>
        /// <param name="command">Key string value</param>
        /// <param name="lPar">Integer parameter</param>
        /// <param name="strPar">String parameter same as the string parameter of SetString.</param>
        public virtual int OnMacroMessage(string command, int lPar, string strPar)
        {
            // The default ignores every command and reports success.
            return PAIExitCode.PAI_OK;
        }

        #region IPAINetAddInBase Member

        /// <summary>
        /// The explicit interface members below only forward to the virtual methods. This way the
        /// host's calls always reach whatever a derived class overrides.
        /// </summary>
        int IPAINetAddInBase.LoadAddIn()
        {
            return LoadAddIn();
        }

        int IPAINetAddInBase.Initialize(CPAIInit init, CPAIApplicationTools apptools, CPAIAddIn addin)
        {
            return Initialize(init, apptools, addin);
        }

        int IPAINetAddInBase.Setup()
        {
            return Setup();
        }

        int IPAINetAddInBase.Exit()
        {
            return Exit();
        }

        int IPAINetAddInBase.GetErrorText(long err, ref string text)
        {
            return GetErrorText(err, ref text);
        }

        int IPAINetAddInBase.AbortFunction(int cookie)
        {
            return AbortFunction(cookie);
        }

        int IPAINetAddInBase.ExportSettings(string filepath, enmExpSettingsReasons reason)
        {
            return ExportSettings(filepath, reason);
        }

        int IPAINetAddInBase.ImportSettings(string filepath, enmExpSettingsReasons reason)
        {
            return ImportSettings(filepath, reason);
        }

        #endregion
    }
}
