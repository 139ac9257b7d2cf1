/*
 * Serves designer menu commands and builds the design surface's context menu. Commands are kept by
 * CommandID, and each verb gets a menu item that invokes it when clicked. Verbs added with an
 * action are also kept by that action, so DisableMenuItem can turn them off. ShowContextMenu works
 * from the primary selection. It re-enables verb items, drops the items of the previous showing,
 * lets the surface disable items, and then adds one "Select" item for each ancestor of the
 * selected controls up to the root form. Clicking such an item makes that control the only
 * selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;

namespace DotNetCoreSupport.Common.Editor
{
    /// <summary>
    /// Holds the control that a parent menu item selects when clicked.
    /// </summary>
    public class MenuEventArgs : EventArgs
    {
        public Control Parent { get; private set; }

        public MenuEventArgs(Control parent)
        {
            this.Parent = parent;
        }
    }

    internal class DotNetMCSParentMenuItem : ToolStripMenuItem
    {
        private ISelectionService _selectionService;

        /// <summary>
        /// The click handler captures parent, so each item selects the control it was built for,
        /// and its text uses that control's Name.
        /// </summary>
        public DotNetMCSParentMenuItem(ISelectionService selectionService, Control parent) : base("Select '" + parent.Name + "'")
        {
            _selectionService = selectionService;

            this.Click += delegate (object sender, EventArgs e)
            {
                InvokeCommand(new MenuEventArgs(parent));
            };
        }

        private void InvokeCommand(MenuEventArgs e)
        {
            try
            {
                List<IComponent> components = new List<IComponent>(1);
                components.Add(e.Parent);

                // Replaces the whole selection with this one control.
                _selectionService.SetSelectedComponents(components, SelectionTypes.Click);
            }
            catch (Exception ex)
            {
                // Errors go to trace output and are not rethrown into the menu's click handling.
                Trace.Write("MenuCommandServiceImpl: " + ex.ToString());
            }
        }
    }

    internal class DotNetMCSVerbMenuItem : ToolStripMenuItem
    {
        DesignerVerb verb;

        public DotNetMCSVerbMenuItem(DesignerVerb verb) : base(verb.Text)
        {
            this.verb = verb;
            // Enabled is copied once here, but ShowContextMenu sets it back to true every time the
            // menu opens.
            this.Enabled = verb.Enabled;

            this.Click += InvokeCommand;
        }

        private void InvokeCommand(object sender, EventArgs e)
        {
            try
            {
                verb.Invoke();
            }
            catch (Exception ex)
            {
                Trace.Write("MenuCommandServiceImpl: " + ex.ToString());

            }
        }
    }

    internal class DotNetMenuCommandServiceImpl : IMenuCommandService
    {
        IDesignerHost _host;

        /// <summary>
        /// A Hashtable indexer returns null for a missing key, so FindCommand returns null instead
        /// of throwing.
        /// </summary>
        IDictionary _commands;

        DesignerVerbCollection _globalVerbs;

        /// <summary>
        /// Maps each verb menu item to its verb, so RemoveVerb can find the item.
        /// </summary>
        IDictionary _menuItemVerb;

        ContextMenuStrip _contextMenuStrip;

        private DotNetDesignSurface Surface;

        /// <summary>
        /// Holds only verbs added through the internal overload that takes an action.
        /// </summary>
        private Dictionary<EDotNetFormMenuAction, DotNetMCSVerbMenuItem> MenuActions;

        public DotNetMenuCommandServiceImpl(IDesignerHost host, DotNetDesignSurface surface)
        {
            _host = host;
            Surface = surface;
            _commands = new Hashtable();
            _globalVerbs = new DesignerVerbCollection();
            _menuItemVerb = new Hashtable();
            _contextMenuStrip = new ContextMenuStrip();
            MenuActions = new Dictionary<EDotNetFormMenuAction, DotNetMCSVerbMenuItem>();
        }

        public DesignerVerbCollection Verbs { get { return _globalVerbs; } }

        // called by DesignSurface to add commands (wrapped actions) provided by the designer API
        public void AddCommand(MenuCommand command)
        {
            if (command == null)
            {
                throw new ArgumentException("AddCommand: MenuCommand is null");
            }

            // A second command with the same CommandID is ignored, and the first one stays
            // registered.
            if (FindCommand(command.CommandID) == null)
            {
                _commands.Add(command.CommandID, command);
            }
        }

        public MenuCommand FindCommand(CommandID commandID)
        {
            return _commands[commandID] as MenuCommand;
        }

        public void RemoveCommand(MenuCommand command)
        {
            if (command == null)
            {
                throw new ArgumentException("RemoveCommand: MenuCommand is null");
            }

            // Removes whatever command is stored under this ID, even if it is another instance.
            _commands.Remove(command.CommandID);
        }

        public void AddVerb(DesignerVerb verb)
        {
            AddMenuItem(verb);
        }

        private DotNetMCSVerbMenuItem AddMenuItem(DesignerVerb verb)
        {
            if (verb == null)
            {
                throw new ArgumentException("AddVerb: DesignerVerb is null");
            }

            _globalVerbs.Add(verb);

            DotNetMCSVerbMenuItem menuItem = new DotNetMCSVerbMenuItem(verb);

            // Each call builds a new menu item, so adding the same verb twice gives two menu
            // entries.
            _menuItemVerb.Add(menuItem, verb);
            _contextMenuStrip.Items.Add(menuItem);

            return menuItem;
        }

        internal void AddMenuItem(EDotNetFormMenuAction action, DesignerVerb verb)
        {
            DotNetMCSVerbMenuItem menuItem = AddMenuItem(verb);

            // A later item for the same action replaces the earlier one here, while the earlier
            // one stays in the menu.
            MenuActions[action] = menuItem;
        }

        public void DisableMenuItem(EDotNetFormMenuAction action)
        {
            if(MenuActions.ContainsKey(action))
            {
                MenuActions[action].Enabled = false;
            }
        }

        public void RemoveVerb(DesignerVerb verb)
        {
            if (verb == null)
            {
                throw new ArgumentException("verb");
            }

            _globalVerbs.Remove(verb);

            DotNetMCSVerbMenuItem menuItem = null;

            // Values are compared by reference, and only the first item found for the verb is
            // removed.
            foreach (DictionaryEntry e in _menuItemVerb)
            {
                if (e.Value == verb)
                {
                    menuItem = e.Key as DotNetMCSVerbMenuItem;
                    break;
                }
            }

            if (menuItem != null)
            {
                _menuItemVerb.Remove(menuItem);
                _contextMenuStrip.Items.Remove(menuItem);
            }
        }

        public bool GlobalInvoke(CommandID commandID)
        {
            bool invoked = false;

            MenuCommand command = FindCommand(commandID);

            if (command != null)
            {
                // The result is true whenever a command is registered under the ID.
                command.Invoke();
                invoked = true;
            }

            return invoked;
        }

        private bool IsRootComponent(Type componentType)
        {
            return componentType == typeof(QUAROVIOForm)
                || componentType == typeof(UserControl);
        }

        public void ShowContextMenu(CommandID menuID, int x, int y)
        {
            IComponent baseComponent = null;
            Point position;
            Point screenPosition;

            ISelectionService selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;

            baseComponent = (selectionService.PrimarySelection as IComponent);

            // Nothing is shown unless the primary selection is a Control.
            if (baseComponent is Control)
            {
                Control component = baseComponent as Control;

                screenPosition = component.PointToScreen(new Point(0, 0));

                // Turns screen coordinates into coordinates relative to the control. With the
                // control at (100,50) and a click at (130,70), the position is (30,20).
                position = new Point(x - screenPosition.X, y - screenPosition.Y);

                Type t = component.GetType();

                if (IsRootComponent(t))
                {
                    // Adjust the position if the Form is a right-to-left Form.
                    PropertyInfo pInfo = t.GetProperty("RightToLeft");
                    if (pInfo != null)
                    {
                        RightToLeft form = (RightToLeft)pInfo.GetValue(component, null);

                        if (form == RightToLeft.Yes)
                        {
                            // For a right-to-left root, X is mirrored. With the numbers above it
                            // becomes 100 - 130 = -30.
                            position.X = screenPosition.X - x;
                        }
                    }
                }

                // The loop runs backwards so RemoveAt does not shift items not yet visited, and it
                // removes the separator and parent items left from the last showing.
                for (int i = _contextMenuStrip.Items.Count - 1; i >= 0; i--)
                {
                    if (_contextMenuStrip.Items[i] is DotNetMCSVerbMenuItem)
                    {
                        _contextMenuStrip.Items[i].Enabled = true;
                    }
                    else
                    {
                        _contextMenuStrip.Items.RemoveAt(i);
                    }
                }

                bool isPPanel = baseComponent is __QUAROVIOPanel;

                var selectedComps = selectionService.GetSelectedComponents();

                bool isMultiSelection = selectedComps.Count > 1;

                // This runs after the re-enabling, so the items the surface disables stay disabled
                // only until the next showing.
                Surface.OnDisableMenuItems(isPPanel, isMultiSelection);

                // Keyed by Name, so ancestors that share a name, empty names included, show up
                // once, and the first one found is kept.
                Dictionary<string, Control> parents = new Dictionary<string, Control>();

                foreach (IComponent c in selectedComps)
                {
                    // A selected __QUAROVIOPanel adds no parent entries.
                    if (c is __QUAROVIOPanel)
                    {
                        continue;
                    }

                    Control parent = c as Control;

                    // Walks up from each selected control. A selected root adds nothing, and a
                    // root reached as a parent is added and then ends the walk. A Button in a
                    // Panel on a form adds the Panel and the form.
                    while (parent != null && parent.Parent != null)
                    {
                        if (IsRootComponent(parent.GetType()))
                        {
                            break;
                        }

                        parent = parent.Parent;

                        if (!parents.ContainsKey(parent.Name))
                        {
                            parents.Add(parent.Name, parent);
                        }

                        if (IsRootComponent(parent.GetType()))
                        {
                            break;
                        }
                    }
                }

                if (parents.Count > 0)
                {
                    // A separator goes first, then one item per ancestor in dictionary order.
                    _contextMenuStrip.Items.Add(new ToolStripSeparator());

                    foreach (Control c in parents.Values)
                    {
                        DotNetMCSParentMenuItem mcs = new DotNetMCSParentMenuItem(selectionService, c);
                        _contextMenuStrip.Items.Add(mcs);
                    }
                }

                _contextMenuStrip.Show(component, position);
            }
        }
    }
}
