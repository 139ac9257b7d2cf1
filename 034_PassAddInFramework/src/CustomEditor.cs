/*
 * Supplies a base for a custom resource editor whose members report success or return empty values
 * by default. The host calls through IPAINetCustomEditor; the explicit members below forward to
 * the public virtual methods, so a subclass override is what runs. As a MarshalByRefObject it is
 * used through a proxy across AppDomains.
 */
using System;
using Pass.AddIn.Core;
using System.Drawing;
using System.Windows.Forms;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// Interface for a common gui provider.
    /// </summary>
    public abstract class CustomEditor : MarshalByRefObject, IPAINetCustomEditor
    {
        public virtual int Destroy() { return PAIExitCode.PAI_OK; }
        public virtual int GetInfoData(ref CPAICEInfo info) { return PAIExitCode.PAI_OK; }
        /// <summary>
        /// Size.Empty is 0 by 0, the value a subclass gets unless it reports its own size.
        /// </summary>
        public virtual Size GetSize() { return Size.Empty; }
        public virtual int OnSelChange(CPAITokenSelection tokensel, ref bool redraw) { return PAIExitCode.PAI_OK; }
        public virtual int OnSize(Size size) { return PAIExitCode.PAI_OK; }
        public virtual int OnTextInput(CPAITokenSelection toksel, string text) { return PAIExitCode.PAI_OK; }
        public virtual int OnWindowMessage(int msg, IntPtr lparam, IntPtr wparam, ref bool cancel) { return PAIExitCode.PAI_OK; }
        /// <summary>
        /// The default paints nothing and reports PAI_OK.
        /// </summary>
        public virtual int Paint(int hdc) { return PAIExitCode.PAI_OK; }
        public virtual int UpdateCtrl(int inx, UpdateCtrlFlags flags) { return PAIExitCode.PAI_OK; }
        public virtual int OnFilterToken(int inx, ref bool display) { return PAIExitCode.PAI_OK; }
        public virtual void FlushData() { }
        /// <summary>
        /// GetSize, FlushData and OnClose have no explicit forwarder among the interface members
        /// below.
        /// </summary>
        public virtual void OnClose() { } 

        #region IPAINetCustomEditor Member

        /// <summary>
        /// Forwarders keep parameter order and ref passing intact, so overrides of the public
        /// methods see exactly what the host sent.
        /// </summary>
        int IPAINetCustomEditor.Destroy() { return Destroy(); }
        int IPAINetCustomEditor.GetInfoData(ref CPAICEInfo info) { return GetInfoData(ref info); }
        int IPAINetCustomEditor.OnSelChange(CPAITokenSelection tokensel, ref bool redraw) { return OnSelChange(tokensel, ref redraw); }
        int IPAINetCustomEditor.OnWindowMessage(int msg, IntPtr lparam, IntPtr wparam, ref bool cancel) { return OnWindowMessage(msg, lparam, wparam, ref cancel); }
        int IPAINetCustomEditor.Paint(int hdc) { return Paint(hdc); }
        int IPAINetCustomEditor.OnSize(Size size) { return OnSize(size); }
        int IPAINetCustomEditor.UpdateCtrl(int inx, UpdateCtrlFlags flags) { return UpdateCtrl(inx, flags); }
        int IPAINetCustomEditor.OnTextInput(CPAITokenSelection toksel, string text) { return OnTextInput(toksel, text); }
        int IPAINetCustomEditor.OnFilterToken(int inx, ref bool display) { return OnFilterToken(inx, ref display); }

        #endregion
    }
}
