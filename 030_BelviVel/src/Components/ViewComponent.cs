using BelviVel.AndroidDesigner;
using Pass.AddIn.Core;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelviVel.Components
{
    /// <summary>
    /// Class that displays android xml layout file properties in PE.
    /// </summary>
    public class ViewComponent : IPAINetCustomEditor
    {
        /// <summary>
        /// Stays null when the resource kind is zero, so every member that touches it must check
        /// for null first.
        /// </summary>
        private ArcWelderLauncher _androidVisualizer = null;
        private CPAIResourceEditor _editor;
        private CPAIResource _resource;
        private CPAIAddIn _cPAIAddIn;
        private bool _initialized;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="editor">Passolo resource editor</param>
        /// <param name="resource">Resource associated to this editor</param>
        /// <param name="cPAIAddIn">Passolo addin</param>
        public ViewComponent(
            CPAIResourceEditor editor,
            CPAIResource resource,
            Pass.AddIn.Core.CPAIAddIn cPAIAddIn)
        {
            _editor = editor;
            _resource = resource;
            _cPAIAddIn = cPAIAddIn;

            // automatic simulated target creation
            if ((int)resource.GetProperty((Pass.AddIn.Core.enmDefaultResourceProperties)enmResourceProperties.rpKind) == 0)
                return;
            CreateDesigner();
        }
        
        /// <summary>
        /// Create a new android visualizer.
        /// </summary>        
        private void CreateDesigner()
        {
            // The visualizer is built from the absolute file name of the string list that owns
            // this resource.
            _androidVisualizer = new ArcWelderLauncher(_editor.GetStringList().GetFileOptions().GetProperty((CustFileProperty)(enmCustomFilePropertiesPassWin.cfpFilenameAbs)) as string, _resource, _cPAIAddIn, _editor);
            // Embeds the visualizer as the editor's child window; it becomes visible only on the
            // first OnSize.
            _editor.SetChild(_androidVisualizer, false);
        }              

        /// <summary>
        /// Destroys the custom editor. 
        /// This function is no longer supported and should not be used.
        /// </summary>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        public int Destroy()
        {
            // Only disposes the visualizer; the editor and resource references are left alone.
            if (_androidVisualizer != null)
                _androidVisualizer.Dispose();
            return 0;
        }
        

        /// <summary>
        /// Draws the client area of the custom editor. 
        /// This function is no longer supported and should not be used.
        /// </summary>
        /// <param name="hdc">
        /// Input, handle to the device context of the custom editor.
        /// </param>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        public int Paint(int hdc)
        {
            return 0;
        }
        

        /// <summary>
        /// The method updates all modified edit controls with that 
        /// data. The function should flush the data if FLAG_CI_MODIFIED 
        /// is set in the info flags.
        /// </summary>
        public void FlushData()
        {
        }
        
        /// <summary>
        /// Returns static information about the editor control. 
        /// This method is called after the Custom Editor has been instantiated.
        /// </summary>
        /// <param name="info">
        /// Output, informations about this Custom Editor.
        /// </param>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        public int GetInfoData(ref CPAICEInfo info)
        {
            // Size adjust mode lets the host resize the area, which reaches OnSize and then the
            // visualizer.
            info.SizeMode = enmCustomEditorSizeMode.CESizeAdjust;
            // Arrow and Return keys are left to the host so token navigation keeps working.
            info.Flags = enmCustomControlFlags.controlIgnoresArrowKeys | enmCustomControlFlags.controlIgnoresReturnKey;
            
            return 0;
        }
        
        /// <summary>
        /// The GetSize method returns the size of the client area 
        /// required by the custom editor instance. This function is no longer supported.
        /// </summary>
        /// <returns>
        /// The Size method returns an instance of a Size structure.
        /// At positive height, the height of drawing. At negative height, the height 
        /// of the region below the drawing used for special controls at the drawing.
        /// </returns>
        public System.Drawing.Size GetSize()
        {
            return new System.Drawing.Size(0, 0);
        }
        
        /// <summary>
        /// The OnClose function occurs before the control's window is destroyed. 
        /// Use it to do special processing such as saving data. 
        /// This function is no longer supported and should not be used.
        /// </summary>
        public void OnClose()
        {
        }
        
        /// <summary>
        /// The method should determine if the specified token should be 
        /// displayed. When setting Display to FALSE the token will simply be 
        /// skipped while displaying within Passolo. If Display is TRUE you 
        /// can set the LEF_FLT_DISPLAY flag on test for your custom display.
        /// </summary>
        /// <param name="inx">
        /// Token index to check.
        /// </param>
        /// <param name="display">When set to FALSE the token will be skipped.</param>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        public int OnFilterToken(int inx, ref bool display)
        {
            return 0;
        }
        
        /// <summary>
        /// This method is called when another token is selected. You should 
        /// save changes when the current resource is modified and display 
        /// information corresponding to the newly focused token. This method 
        /// is called even when a source or new resource is loaded to the editor.
        /// </summary>
        /// <param name="tokensel">
        /// Token selection instance of newly focused token.
        /// </param>
        /// <param name="redraw">
        /// When set to TRUE the drawing of the custom editor may be affected 
        /// by the this change event and thus the custom editor should be redrawn.
        /// </param>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        public int OnSelChange(CPAITokenSelection tokensel, ref bool redraw)
        {
            return 0;
        }
        
        /// <summary>
        /// The OnSize method occurs when the custom editor containing window has been resized. 
        /// </summary>
        /// <param name="size">
        /// Size of the client area of the editor.
        /// </param>
        /// <returns>HRESULT indicating success or failure.</returns>
        public int OnSize(System.Drawing.Size size)
        {
            // Resources with no visualizer ignore resizing.
            if (_androidVisualizer == null)
                return 0;
            // The visualizer is sized before it is shown so it never appears at a stale size.
            _androidVisualizer.ClientSize = size;            
            if(!_androidVisualizer.Visible)
                _androidVisualizer.Show();
            return 0;
        }
        
        /// <summary>
        /// The method is called when a resource token is modified. 
        /// Instead of directly writing the data to the token, the function 
        /// should make use of the GetResource().SetPendingText() method.
        /// </summary>
        /// <param name="toksel">
        /// Token selection instance of modified token.
        /// </param>
        /// <param name="text">New text.</param>
        /// <returns>HRESULT indicating success or failure.</returns>
        public int OnTextInput(CPAITokenSelection toksel, string text)
        {
            return 0;
        }
        
        /// <summary>
        /// The method is called for each window messages occurring at your 
        /// custom editor control excepting WM_PAINT. This function is no longer supported.
        /// </summary>
        /// <param name="msg">Message identifier.</param>
        /// <param name="lparam">First message parameter.</param>
        /// <param name="wparam">Second message parameter.</param>
        /// <param name="cancel">If set to TRUE it stops processing of this message.</param>
        /// <returns>HRESULT indicating success or failure.</returns>
        public int OnWindowMessage(int msg, IntPtr lparam, IntPtr wparam, ref bool cancel)
        {
            return 0;
        }
        
        /// <summary>
        /// Passolo asks the addin for update of attached editor.
        /// </summary>
        /// <param name="inx">Token index.</param>
        /// <param name="flags">Update flags.</param>
        /// <returns>HRESULT indicating success or failure.</returns>
        public int UpdateCtrl(int inx, UpdateCtrlFlags flags)
        {
            return 0;
        }

        #region Prefixed methods

        /// <summary>
        /// Destroys the custom editor. 
        /// This function is no longer supported and should not be used.
        /// </summary>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        int IPAINetCustomEditor.Destroy()
        {
            // The explicit interface members only forward to the public methods, so behaviour
            // changes belong there.
            return Destroy();
        }
        /// <summary>
        /// Returns static information about the editor control. 
        /// This method is called after the Custom Editor has been instantiated.
        /// </summary>
        /// <param name="info">
        /// Output, informations about this Custom Editor.
        /// </param>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        int IPAINetCustomEditor.GetInfoData(ref CPAICEInfo info)
        {
            return GetInfoData(ref info);
        }
        /// <summary>
        /// This method is called when another token is selected. You should 
        /// save changes when the current resource is modified and display 
        /// information corresponding to the newly focused token. This method 
        /// is called even when a source or new resource is loaded to the editor.
        /// </summary>
        /// <param name="tokensel">
        /// Token selection instance of newly focused token.
        /// </param>
        /// <param name="redraw">
        /// When set to TRUE the drawing of the custom editor may be affected 
        /// by the this change event and thus the custom editor should be redrawn.
        /// </param>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        int IPAINetCustomEditor.OnSelChange(CPAITokenSelection tokensel, ref bool redraw)
        {
            return OnSelChange(tokensel, ref redraw);
        }
        /// <summary>
        /// The method is called for each window messages occuring at your 
        /// custom editor control excepting WM_PAINT. This function is no longer supported.
        /// </summary>
        /// <param name="msg">Message identifier.</param>
        /// <param name="lparam">First message parameter.</param>
        /// <param name="wparam">Second message parameter.</param>
        /// <param name="cancel">If set to TRUE it stops processing of this message.</param>
        /// <returns>HRESULT indicating success or failure.</returns>
        int IPAINetCustomEditor.OnWindowMessage(int msg, IntPtr lparam, IntPtr wparam, ref bool cancel)
        {
            return OnWindowMessage(msg, lparam, wparam, ref cancel);
        }
        /// <summary>
        /// Draws the client area of the custom editor. 
        /// This function is no longer supported and should not be used.
        /// </summary>
        /// <param name="hdc">
        /// Input, handle to the device context of the custom editor.
        /// </param>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        int IPAINetCustomEditor.Paint(int hdc)
        {
            return Paint(hdc);
        }
        /// <summary>
        /// The OnSize method occurs when the custom editor containing window has been resized. 
        /// </summary>
        /// <param name="size">
        /// Size of the client area of the editor.
        /// </param> 
        /// <returns>HRESULT indicating success or failure.</returns>
        int IPAINetCustomEditor.OnSize(System.Drawing.Size size)
        {
            return OnSize(size);
        }
        /// <summary>
        /// Passolo asks the addin for update of attached editor.
        /// </summary>
        /// <param name="inx">Token index.</param>
        /// <param name="flags">Update flags.</param>
        /// <returns>HRESULT indicating success or failure.</returns>
        int IPAINetCustomEditor.UpdateCtrl(int inx, UpdateCtrlFlags flags)
        {
            return UpdateCtrl(inx, flags);
        }
        /// <summary>
        /// The method is called when a resource token is modified. 
        /// Instead of directly writing the data to the token, the function 
        /// should make use of the GetResource().SetPendingText() method.
        /// </summary>
        /// <param name="toksel">
        /// Token selection instance of modified token.
        /// </param>
        /// <param name="text">New text.</param>
        /// <returns>HRESULT indicating success or failure.</returns>
        int IPAINetCustomEditor.OnTextInput(CPAITokenSelection toksel, string text)
        {
            return OnTextInput(toksel, text);
        }
        /// <summary>
        /// The method should determine if the specified token should be 
        /// displayed. When setting Display to FALSE the token will simply be 
        /// skipped while displaying within Passolo. If Display is TRUE you 
        /// can set the LEF_FLT_DISPLAY flag on test for your custom display.
        /// </summary>
        /// <param name="inx">
        /// Token index to check.
        /// </param>
        /// <param name="display">When set to FALSE the token will be skipped.</param>
        /// <returns>
        /// HRESULT indicating success or failure.
        /// </returns>
        int IPAINetCustomEditor.OnFilterToken(int inx, ref bool display)
        {
            return OnFilterToken(inx, ref display);
        }
        #endregion
    }
}
