/*
 * Catches key-down messages before dispatch while the design surface's view has focus. It turns
 * arrow, Escape, Enter and Delete combinations into designer menu commands run through the host's
 * menu command service. Every key-down in that state is consumed, matched or not. Other messages,
 * and all messages when no surface is held, pass through. Delete does nothing unless the owner
 * sets AllowDeleteKey.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TelneRo.Editor.WFEditor
{
    class KeystrokeMessageFilter : IMessageFilter
    {
        DesignSurface _designSurface;
        /// <summary>
        /// Resolved once at construction. The menu command service itself is fetched from it on
        /// each keystroke.
        /// </summary>
        IDesignerHost _designerHost;

        /// <summary>
        /// Defaults to false, so Delete is consumed without deleting until the owner sets this.
        /// </summary>
        public bool AllowDeleteKey;

        public KeystrokeMessageFilter(DesignSurface designSurface)
        {
            _designSurface = designSurface;
            _designerHost = (IDesignerHost)_designSurface.GetService(typeof(IDesignerHost));
        }

        public bool PreFilterMessage(ref Message m)
        {
            // With no surface there is no view to test for focus, so the message is left for
            // normal dispatch.
            if (_designSurface == null)
            {
                return false;
            }

            // Check to see if a key is being pressed.
            if ((m.Msg == 0x100) && ((Control)_designSurface.View).Focused) // WM_KEYDOWN
            {
                // The virtual key from WParam is OR'd with the modifier state read at filter time.
                // For example, Left with Ctrl held becomes Keys.Left|Keys.Control, which maps to
                // KeyNudgeLeft. A combination that includes Alt matches no case.
                Keys keyCode = (Keys)(int)m.WParam | Control.ModifierKeys;
                IMenuCommandService _menuCommandService = _designerHost.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
                // Check to see if this is a keystroke we care about.
                switch (keyCode)
                {
                    // Plain arrows move the selection, Ctrl+arrow nudges, Shift+arrow resizes, and
                    // Ctrl+Shift+arrow nudges the size.
                    case Keys.Up:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyMoveUp);
                        break;

                    case Keys.Down:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyMoveDown);
                        break;

                    case Keys.Right:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyMoveRight);
                        break;

                    case Keys.Left:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyMoveLeft);
                        break;

                    case Keys.Up | Keys.Control:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyNudgeUp);
                        break;

                    case Keys.Down | Keys.Control:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyNudgeDown);
                        break;

                    case Keys.Right | Keys.Control:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyNudgeRight);
                        break;

                    case Keys.Left | Keys.Control:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyNudgeLeft);
                        break;

                    case Keys.Up | Keys.Shift:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeySizeHeightIncrease);
                        break;

                    case Keys.Down | Keys.Shift:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeySizeHeightDecrease);
                        break;

                    case Keys.Right | Keys.Shift:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeySizeWidthIncrease);
                        break;

                    case Keys.Left | Keys.Shift:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeySizeWidthDecrease);
                        break;

                    case Keys.Up | Keys.Control | Keys.Shift:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyNudgeHeightIncrease);
                        break;

                    case Keys.Down | Keys.Control | Keys.Shift:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyNudgeHeightDecrease);
                        break;

                    case Keys.Right | Keys.Control | Keys.Shift:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyNudgeWidthIncrease);
                        break;

                    case Keys.Left | Keys.Control | Keys.Shift:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyNudgeWidthDecrease);
                        break;

                    // Escape cancels the current action and Shift+Escape runs the reverse cancel.
                    case Keys.Escape:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyCancel);
                        break;

                    case Keys.Escape | Keys.Shift:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyReverseCancel);
                        break;

                    case Keys.Enter:
                        _menuCommandService.GlobalInvoke(MenuCommands.KeyDefaultAction);
                        break;

                    case Keys.Delete:

                        // Delete is forwarded as the standard delete command only when the owner
                        // allows it.
                        if (AllowDeleteKey)
                        {
                            _menuCommandService.GlobalInvoke(StandardCommands.Delete);
                        }

                        break;

                    default:
                        break;
                }

                // Returning true stops the key from reaching the focused view, including keys that
                // fell to the default case.
                return true;
            }

            // We didn't handle this one, so let it go through.
            return false;
        }
    }
}
