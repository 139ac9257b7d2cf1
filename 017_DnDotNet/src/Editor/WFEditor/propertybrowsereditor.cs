/*
 * Declares two event-handler delegate types for the Windows Forms editor, both taking the usual
 * sender and EventArgs pair.
 */
namespace DnDotNet.Editor.WFEditor {
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using DnDotNet.ReflectionHelper;
    public delegate void ShowComponentSizeAndLocationEventHandler(object sender, EventArgs e);
    public delegate void SetTSControlsEnableStateEventHandler(object sender, EventArgs e);
}
