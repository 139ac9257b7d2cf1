/*
 * Loads a Windows Forms design surface and writes it back when the designer flushes. On load, the
 * root component is created through the loader host, then filled by replaying the designer code of
 * each base editor before the editor's own. If an editor has no code container, string-list
 * loading is used for that level instead. Load errors are recorded as messages rather than thrown,
 * so the dialog reset and EndLoad always follow. OnPerformLoad sets Root and CurrentDisplayType,
 * which the load helpers and OnPerformFlush read afterwards.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using DnDotNet.ReflectionHelper;
using DotNetCoreSupport.Common;
using DotNetSetup;
using Mono.Cecil;
using ReflectionHelper;
using ReflectionHelper.Assembly;
using TargetBuildLib;
using Pass.AddIn.Core;
using DnDotNet.WFControlModel;
using DraviRia;


namespace DnDotNet.Editor.WFEditor
{
    [System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.Assert, Unrestricted = true)]
    class WFDesignerLoader: IDotNetBasicDesignerLoaderVirt
    {
        public IDotNetBasicDesignerLoader Loader;
        WFDesignSurface Surface;

        QuarovioEditorControler _editorControler;
        bool RootComponentIsForm;
        IDotNetComponent Root;
        PropSelectionType CurrentDisplayType;

        /// <summary>
        /// The basic loader is created with this instance as its callback target, so its load and
        /// flush callbacks arrive in OnPerformLoad and OnPerformFlush. It is marked modified right
        /// after creation.
        /// </summary>
        public WFDesignerLoader(QuarovioEditorControler editorControler, WFDesignSurface surface, WinFormBaseType baseType)
        {
            _editorControler = editorControler;
            Surface = surface;
            RootComponentIsForm = (baseType == WinFormBaseType.Form);
            Loader = DotNetHelper.CreateDotNetBasicDesignerLoader(this);
            Loader.SetModified(true);
        }

        public void Flush()
        {
            Loader.Flush();
        }

        public void Dispose()
        {
            Loader.Dispose();
        }

        /// <summary>
        /// Returns false only when the editor has no code data container. Execution errors do not
        /// count as failure: they are written to the log and true is still returned, so the
        /// string-list fallback is skipped.
        /// </summary>
        bool TryPerfomLoadByCode(bool baseClassHandling)
        {
            DesignerCodeExecutionVisitor eval = new DesignerCodeExecutionVisitor(
                Root, Loader.GetLoaderHost(), _editorControler, baseClassHandling);
            var codeContainer = _editorControler.GetCodeDataContainer();
            if (codeContainer == null)
                return false;

            eval.Execute(codeContainer.Block, codeContainer.MetadataTokenContainer);
            foreach (var err in eval.Errors)
                GlobalParseData.Singleton().AppTools.WriteLog(err, ATLogType.Error);
            return true;
        }

        bool TryPerformLoadByStringlist()
        {
            WinFormLoaderFromStringlist stringListLoader = new WinFormLoaderFromStringlist();
            return stringListLoader.Run(Root, Loader.GetLoaderHost(), _editorControler);
        }

        /// <summary>
        /// Base levels load first. _editorControler is swapped to the base controller so the inner
        /// calls read the base's data, and the finally block restores it even if loading throws.
        /// The inner call uses the default true, so only the outermost level runs with base-class
        /// handling off. For example, with form, then base form, then no base: the base form loads
        /// with true and the form with false.
        /// </summary>
        void RecursivePerformLoad(bool baseClassHandling = true)
        {
            var baseControler = _editorControler.GetBaseEditorControler();
            if (baseControler != null)
            {
                QuarovioEditorControler dnEditorControlerOri = _editorControler;
                _editorControler = baseControler;
                try
                {
                    RecursivePerformLoad();
                }
                finally
                {
                    _editorControler = dnEditorControlerOri;
                }
            }

            if (TryPerfomLoadByCode(baseClassHandling))
                return;

            TryPerformLoadByStringlist();
        }

        /// <summary>
        /// Returns true only when at least one of the two settings is Error and CheckControls
        /// returns non-empty text. In every other case message is left unchanged.
        /// </summary>
        bool UnresolvedControlsIssue(ref string message)
        {
            ProjectSettings prs = GlobalParseData.Singleton().ProjectSettings;

            bool containersIssue = (prs.IssueMissingContainerControl == ProjectSettings.IssueAction.Error);
            bool controlsIssue = (prs.IssueMissingControl == ProjectSettings.IssueAction.Error);
            if (!containersIssue && !controlsIssue)
                return false;

            message = Loader.CheckControls(Root, controlsIssue, containersIssue);
            if (string.IsNullOrEmpty(message))
                return false;
            return true;
        }

        /// <summary>
        /// A null host throws before the try block, so that case is not turned into a message like
        /// the errors inside it.
        /// </summary>
        public void OnPerformLoad(IDotNetDesignerSerializationManager serializationManager)
        {
            IDotNetDesignerLoaderHost loaderHost = Loader.GetLoaderHost();
            if (loaderHost == null)
                throw new ArgumentNullException("BasicHostLoader.BeginLoad: Invalid designerLoaderHost.");

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                CurrentDisplayType = _editorControler.GetCurrentDisplay();

                // Root must exist before RecursivePerformLoad, because both loaders and
                // CheckControls act on it.
                Root = loaderHost.CreateRootComponent(RootComponentIsForm);
                if (GlobalParseData.Singleton().ProjectSettings.IssueMissingBaseForm == ProjectSettings.IssueAction.Error &&
                    _editorControler.IsUnresolvedBaseForm())
                {
                    if (this.RootComponentIsForm)
                        throw new Exception(string.Format(Messages.ErrMsgBaseFormUnresolved, "form"));
                    throw new Exception(string.Format(Messages.ErrMsgBaseFormUnresolved, "user control"));
                }

                RecursivePerformLoad(false);

                string errStr = string.Empty;
                if (UnresolvedControlsIssue(ref errStr))
                    throw new Exception(string.Format(Messages.ErrMsgControlUnresolved, errStr));
            }
            catch (Exception ex)
            {
                DotNetAssemblyManager.Instance.GetMessages.AddError(DotNetLog.GetExceptionMessage(ex));
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            // This also runs after a caught error, so the surface is reset and EndLoad is called
            // even when the load stopped early.
            Surface.ResetDialog(CurrentDisplayType);

            loaderHost.EndLoad(_editorControler.ResourceName);
        }

        public void OnPerformFlush(IDotNetDesignerSerializationManager serializationManager)
        {
            // Only the Quarovio display writes designer changes back through the surface.
            if (CurrentDisplayType == PropSelectionType.Quarovio)
                Surface.PerformFlush();
        }
 
    }
}
