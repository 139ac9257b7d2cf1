/*
 * Provides a do-nothing base for resource-editor custom controls: each int member returns PAI_OK
 * and each void member does nothing, so a subclass overrides only the callbacks it cares about.
 * The host calls through IPAINetCustomControls, whose explicit members below forward to the public
 * virtual methods, so an override runs whichever way the call arrives. Deriving from
 * MarshalByRefObject means the instance is handed across an AppDomain boundary as a proxy, not as
 * a copy, so the host and the add-in work on the same object.
 */
using System;
using System.Drawing;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Custom controls provider for resource editors.
    /// </summary>
    public abstract class CustomControls : MarshalByRefObject, IPAINetCustomControls
    {
        public virtual int Destroy() { return PAIExitCode.PAI_OK; }
        /// <summary>
        /// The default never assigns rect, so the caller gets back the rectangle it passed in,
        /// together with PAI_OK.
        /// </summary>
        public virtual int GetCtrlRect(int inx, ref Rectangle rect, enmCtrlRectQueryType type) { return PAIExitCode.PAI_OK; }
        /// <summary>
        /// flags is a ref parameter left untouched here; only an override that assigns it changes
        /// what the caller sees.
        /// </summary>
        public virtual int GetEditFlags(int inx, ref enmCtrlEditFlags flags) { return PAIExitCode.PAI_OK; }
        public virtual int GetInfoData(ref CPAICCInfo info) { return PAIExitCode.PAI_OK; }
        /// <summary>
        /// isRightToLeft keeps the caller's value unless an override sets it.
        /// </summary>
        public virtual int IsRightToLeft(int inx, ref bool isRightToLeft) { return PAIExitCode.PAI_OK; }
        public virtual int MapDialogRect(ref Rectangle rect, bool DLUToPixels) { return PAIExitCode.PAI_OK; }
        /// <summary>
        /// redraw stays as passed in by default, so this base asks for no extra repaint on its own.
        /// </summary>
        public virtual int OnSelChange(CPAITokenSelection tokensel, ref bool redraw) { return PAIExitCode.PAI_OK; }
        public virtual int OnTextInput(CPAITokenSelection toksel, string text) { return PAIExitCode.PAI_OK; }
        /// <summary>
        /// cancel is not written by the default, so it keeps whatever value the caller set before
        /// the call.
        /// </summary>
        public virtual int OnWindowMessage(int msg, IntPtr lparam, IntPtr wparam, ref bool cancel) { return PAIExitCode.PAI_OK; }
        public virtual int UpdateCtrl(int inx, UpdateCtrlFlags flags) { return PAIExitCode.PAI_OK; }
        public virtual int UpdateVisibility() { return PAIExitCode.PAI_OK; }
        /// <summary>
        /// display is returned unchanged, so the default neither hides nor shows a token.
        /// </summary>
        public virtual int OnFilterToken(int inx, ref bool display) { return PAIExitCode.PAI_OK; }
        /// <summary>
        /// FlushData and OnClose return nothing and, unlike the members above, have no explicit
        /// interface forwarder in this class.
        /// </summary>
        public virtual void FlushData() { }
        public virtual void OnClose() { }

        #region IPAINetCustomControls Member

        /// <summary>
        /// Each explicit member only forwards to the public virtual method of the same name,
        /// passing ref arguments straight through so values set by an override reach the host.
        /// </summary>
        int IPAINetCustomControls.Destroy() { return Destroy(); }
        int IPAINetCustomControls.MapDialogRect(ref Rectangle rect, bool DLUToPixels) { return MapDialogRect(ref rect, DLUToPixels); }
        int IPAINetCustomControls.GetCtrlRect(int inx, ref Rectangle rect, enmCtrlRectQueryType type) { return GetCtrlRect(inx, ref rect, type); }
        int IPAINetCustomControls.GetEditFlags(int inx, ref enmCtrlEditFlags flags) { return GetEditFlags(inx, ref flags); }
        int IPAINetCustomControls.UpdateCtrl(int inx, UpdateCtrlFlags flags) { return UpdateCtrl(inx, flags); }
        int IPAINetCustomControls.GetInfoData(ref CPAICCInfo info) { return GetInfoData(ref info); }
        int IPAINetCustomControls.OnWindowMessage(int msg, IntPtr lparam, IntPtr wparam, ref bool cancel) { return OnWindowMessage(msg, lparam, wparam, ref cancel); }
        int IPAINetCustomControls.UpdateVisibility() { return UpdateVisibility(); }
        int IPAINetCustomControls.OnSelChange(CPAITokenSelection tokensel, ref bool redraw) { return OnSelChange(tokensel, ref redraw); }
        int IPAINetCustomControls.IsRightToLeft(int inx, ref bool isRightToLeft) { return IsRightToLeft(inx, ref isRightToLeft); }
        int IPAINetCustomControls.OnTextInput(CPAITokenSelection toksel, string text) { return OnTextInput(toksel, text); }
        int IPAINetCustomControls.OnFilterToken(int inx, ref bool display) { return OnFilterToken(inx, ref display); }

        #endregion
    }
}
