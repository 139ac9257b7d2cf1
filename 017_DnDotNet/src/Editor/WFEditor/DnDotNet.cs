/*
 * Windows Forms designer helpers that keep live controls and their tokens in step.
 * EvenDownSpaceHelper reads a component's Top and Height by reflection. It writes a new Top to
 * both the control and its token, using the token lookup and position-flag check from
 * BaseEvenSpaceHelper. FlipFormOrUserControl mirrors a form or user control: it toggles each
 * token's flipped flag and inverts RightToLeft settings, and for nested controls it also mirrors
 * Dock, Anchor and X position inside the parent's client width. InheritedControlInfos snapshots a
 * component's serialized position and size. MenuCommandServiceImpl stores commands and verbs and
 * builds the designer context menu, adding MCSParentMenuItem entries that select ancestors of the
 * selected controls.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Drawing;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using DnDotNet.ReflectionHelper;
using DnDotNet.WFControlModel;
using DnDotNet.Tools;
using Pass.AddIn.Core;
using Pass.AddIn.Framework;
using TelneRo.Editor.WFEditor;
using MenuEventArgs = TelneRo.Editor.WFEditor.MenuEventArgs;
using DotNetCoreSupport.Common;
using DotNetCoreSupport.Common.Editor;

namespace DnDotNet.Editor.WFEditor
{
    /// <summary>
    /// Vertical variant of the even-spacing helper: PropLeftOrTop holds the component's Top and
    /// PropWidthOrHeight holds its Height.
    /// </summary>
    public class EvenDownSpaceHelper : BaseEvenSpaceHelper
    {
        /// <summary>
        /// The base constructor sets nothing, so both fields must be assigned here before
        /// GetPropertyValues reads EdtComponent.
        /// </summary>
        public EvenDownSpaceHelper(QuarovioEditorControler editorControler, IComponent component)
            : base()
        {
            this._editorControler = editorControler;
            this.EdtComponent = component;

            GetPropertyValues();
        }

        /// <summary>
        /// A property missing on the runtime type leaves its value at 0. Any exception, such as a
        /// failed int cast, is swallowed, so Top may be read while Height stays 0.
        /// </summary>
        protected override void GetPropertyValues()
        {
            try
            {
                Type cmptType = this.EdtComponent.GetType();

                PropertyInfo pi_Top = cmptType.GetProperty(nameof(WFProperties.Top));
                if (pi_Top != null)
                    this.PropLeftOrTop = (int)pi_Top.GetValue(this.EdtComponent, null);

                // The same PropertyInfo variable is reused to read Height.
                pi_Top = cmptType.GetProperty(nameof(WFProperties.Height));
                if (pi_Top != null)
                    this.PropWidthOrHeight = (int)pi_Top.GetValue(this.EdtComponent, null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The token is looked up by componentName, not by EdtComponent's own name. If
        /// GetComponentToken throws for a missing token, the catch below skips the whole update
        /// without any message.
        /// </summary>
        public override void SetComponentValue(string componentName, int propLeftOrTop)
        {
            try
            {
                PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(this.EdtComponent, _propertyAttributes).Find(
                    nameof(WFProperties.Top), false);
                if (propertyDescriptor != null)
                {
                    CPAIToken2 token = this.GetComponentToken(componentName);

                    // Top is written to the control and the token only when the token's
                    // HasPosition flag is set.
                    if (this.IsComponentHasPosition(token))
                    {
                        propertyDescriptor.SetValue(this.EdtComponent, propLeftOrTop);
                        token.SetProperty((enmTokenProperties)WFProperties.Top, propLeftOrTop);
                    }

                    // Update runs whenever the Top descriptor exists, even if the position was not
                    // written.
                    token.Update((uint)(PAITokenFilter.ProcessInclusion | PAITokenFilter.ModelProperties));
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Mirrors a designed form or user control by walking its control tree. Each control's token is
    /// fetched from _resourceE by component name.
    /// </summary>
    internal class FlipFormOrUserControl
    {
        private PAIResourceE _resourceE;

        /// <summary>
        /// Filters TypeDescriptor results to properties not marked design-only.
        /// </summary>
        private static readonly Attribute[] _propertyAttributes = new Attribute[] {
                        DesignOnlyAttribute.No
                    };

        public FlipFormOrUserControl(PAIResourceE resourceE)
        {
            _resourceE = resourceE;
        }

        /// <summary>
        /// The root is handled under the name "$this", which bypasses the flipped-state match in
        /// ChangeProperties and is never moved. The flip state comes from the root token before the
        /// root's own toggle. If the root token lists RightToLeftLayout, direct children keep their
        /// location and only deeper controls are moved; otherwise direct children are also mirrored
        /// within the root's client width.
        /// </summary>
        public void FlipComponent(IComponent basecomponent, CPAIToken2 token, WFDesignSurface designSurface = null)
        {
            bool controlisflipped = token.GetControlIsFlipped();
            // Checks whether the token lists the property, not whether the control has it.
            bool hasrtlproperty = (token.GetProperty("RightToLeftLayout") != null);

            Control ctl = basecomponent as Control;
            ChangeProperties(ctl, controlisflipped, false, 0, "$this");

            foreach (Control subctl in ctl.Controls)
            {
                if (hasrtlproperty)
                {
                    ParseFlip1(subctl, controlisflipped);
                }
                else
                {
                    ParseFlip2(subctl, controlisflipped, ctl.ClientSize.Width);
                }

                // Only direct children have their new Location pushed to the design surface here,
                // and the size/location display is refreshed after each one.
                if (designSurface != null)
                {
                    // update flipped child control location
                    designSurface.SetValueToPassolo(subctl.Name, NameofProperty.Location, subctl.Location, subctl);
                    designSurface.ShowComponentSizeAndLocationValue();
                }
            }
        }

        /// <summary>
        /// Toggles the control's right-to-left settings without moving it, then mirrors each child
        /// inside this control's client width.
        /// </summary>
        private void ParseFlip1(Control ctl, bool formisflipped)
        {
            ChangeProperties(ctl, formisflipped, false, 0, null);
            foreach (Control subctl in ctl.Controls)
            {
                ParseFlip2(subctl, formisflipped, ctl.ClientSize.Width);
            }
        }

        /// <summary>
        /// Recursive step: every descendant is moved within the ClientSize.Width of its immediate
        /// parent, not the root.
        /// </summary>
        private void ParseFlip2(Control ctl, bool formisflipped, int parentwidth)
        {
            ChangeProperties(ctl, formisflipped, true, parentwidth, null);

            foreach (Control subctl in ctl.Controls)
            {
                ParseFlip2(subctl, formisflipped, ctl.ClientSize.Width);
            }
        }

        /// <summary>
        /// Core toggle for one control. Unnamed controls and controls without a token are left
        /// alone; their children are still visited by the callers' loops.
        /// </summary>
        private void ChangeProperties(Control ctl, bool formisflipped, bool changelocation, int parentwidth, string ctlname)
        {
            if (ctl.Name == null || ctl.Name == "") return;

            if (ctlname == null)
            {
                ctlname = WFDesignSurface.GetComponentName(ctl);
            }

            // "$this" is the name used for the root component.
            bool isdollarthis = ctlname.Equals("$this");
            CPAIToken2 token = _resourceE[ctlname];
            if (token == null) return;

            bool controlisflipped = token.GetControlIsFlipped();

            // Non-root controls change only when their flipped flag matches the form's. Example:
            // form flag false, control flag already true, so the control is skipped, which keeps
            // it from being flipped twice.
            if (formisflipped != controlisflipped && ! isdollarthis)
            {
                return;
            }

            // The flag is toggled and committed before any property edit, so it changes even if
            // the property sets below fail.
            token.SetProperty(enmDotNetTokenProperties.ControlIsFlipped, !controlisflipped);
            token.Update((uint)(PAITokenFilter.ProcessInclusion | PAITokenFilter.ModelProperties));

            // A property is changed only when the token lists its name, so properties the token
            // does not carry are left as they are.
            string[] properties = token.GetPropertyNames();
            PropertyDescriptorCollection actuals = TypeDescriptor.GetProperties(ctl, _propertyAttributes);

            string propname = null;
            PropertyDescriptor pi;

            DockStyle dock;
            object value;
            try
            {
                propname = NameofProperty.RightToLeftLayout;
                pi = actuals.Find(propname, true);
                if (pi != null && properties.Contains(propname))
                {
                    // RightToLeftLayout is a bool and is simply inverted.
                    bool v1 = (bool)pi.GetValue(ctl);
                    pi.SetValue(ctl, !v1);
                }
            }
            catch (Exception ex)
            {
                WFDesignSurface.LogPropertySettingError(propname, ctl.Name, ex);
            }

            try
            {
                propname = "RightToLeft";
                pi = actuals.Find(propname, true);
                if (pi != null && properties.Contains(propname))
                {
                    RightToLeft ov = (RightToLeft)pi.GetValue(ctl);
                    // Yes becomes No; No and Inherit both become Yes.
                    RightToLeft v = ov == RightToLeft.Yes ? RightToLeft.No : RightToLeft.Yes;
                    pi.SetValue(ctl, v);
                }
            }
            catch (Exception ex)
            {
                WFDesignSurface.LogPropertySettingError(propname, ctl.Name, ex);
            }

            // The root and controls handled by ParseFlip1 stop here, keeping their Dock, Anchor
            // and location.
            if (!changelocation) return;



            // Reset so that a control without a tracked Dock falls through to the Anchor and
            // location steps.
            dock = DockStyle.None;

            // Dock
            try
            {
                propname = NameofProperty.Dock;
                pi = actuals.Find(propname, true);
                if (pi != null && properties.Contains(propname))
                {
                    dock = (DockStyle)pi.GetValue(ctl);
                    DockStyle ov = dock;
                    // Only Left and Right swap; Top, Bottom, Fill and None stay unchanged.
                    switch (dock)
                    {
                        case DockStyle.Left:
                            ov = DockStyle.Right;
                            break;
                        case DockStyle.Right:
                            ov = DockStyle.Left;
                            break;
                    }

                    if (ov != dock)
                    {
                        pi.SetValue(ctl, ov);
                    }
                }
            }
            catch (Exception ex)
            {
                WFDesignSurface.LogPropertySettingError(propname, ctl.Name, ex);
            }

            // dock가 Fill이면, Location, Anchor 세팅하지 않는다.
            if (dock == DockStyle.Fill) return;

            // Anchor
            propname = NameofProperty.Anchor;
            pi = actuals.Find(propname, true);
            if (pi != null && properties.Contains(propname))
            {
                AnchorStyles av = (AnchorStyles)pi.GetValue(ctl);
                AnchorStyles v = av;

                // Only a single horizontal anchor is swapped; Left together with Right stays as it
                // is. Top and Bottom bits are kept.
                if ((av & (AnchorStyles.Left | AnchorStyles.Right)) == AnchorStyles.Left)
                {
                    v = v & ~AnchorStyles.Left;
                    v |= AnchorStyles.Right;
                }
                else if ((av & (AnchorStyles.Left | AnchorStyles.Right)) == AnchorStyles.Right)
                {
                    v = v & ~AnchorStyles.Right;
                    v |= AnchorStyles.Left;
                }

                // Failure to set Anchor is ignored silently, whereas the other properties log
                // their errors.
                if (v != av)
                {
                    try
                    {
                        pi.SetValue(ctl, v);
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            // Location
            ctl.Location = new Point(parentwidth - ctl.Location.X - ctl.Width, ctl.Location.Y);

            // The X mirror was applied just above. Example: parent width 300, X 20, width 100
            // gives new X 180, so the 20-pixel gap moves to the right edge. The control moves even
            // when its token lacks Location; the descriptor set only runs when the token tracks
            // it.
            propname = NameofProperty.Location;
            value = ctl.Location;
            pi = actuals.Find(propname, true);
            if (pi != null && properties.Contains(propname))
            {
                pi.SetValue(ctl, value);
            }
        }

        /// <summary>
        /// Swaps the horizontal side of a ContentAlignment value (TopLeft to TopRight, and so on);
        /// centered values stay unchanged. The control and the token are written only when the
        /// value changes.
        /// </summary>
        private void HandleContentAllignment(Control ctl, PropertyInfo pi, string propname, CPAIToken2 token)
        {
            ContentAlignment av = (ContentAlignment)pi.GetValue(ctl, null);
            ContentAlignment v = av;
            switch (av)
            {
                case ContentAlignment.BottomLeft:
                    v = ContentAlignment.BottomRight;
                    break;
                case ContentAlignment.BottomRight:
                    v = ContentAlignment.BottomLeft;
                    break;
                case ContentAlignment.MiddleLeft:
                    v = ContentAlignment.MiddleRight;
                    break;
                case ContentAlignment.MiddleRight:
                    v = ContentAlignment.MiddleLeft;
                    break;
                case ContentAlignment.TopLeft:
                    v = ContentAlignment.TopRight;
                    break;
                case ContentAlignment.TopRight:
                    v = ContentAlignment.TopLeft;
                    break;
            }

            if (v != av)
            {
                pi.SetValue(ctl, v, null);
                token.SetProperty(propname, v, true);
            }
        }
    }

    /// <summary>
    /// Subclasses must assign _editorControler and EdtComponent themselves before calling
    /// GetPropertyValues, because this constructor sets nothing.
    /// </summary>
    public abstract class BaseEvenSpaceHelper
    {
        protected QuarovioEditorControler _editorControler;

        protected static readonly Attribute[] _propertyAttributes = new Attribute[] {
                        DesignOnlyAttribute.No
                    };

        protected BaseEvenSpaceHelper()
        {
        }

        /// <summary>
        /// The component being edited; its Left/Top and Width/Height values are cached in the two
        /// properties below.
        /// </summary>
        public IComponent EdtComponent { get; protected set; }
        public int PropLeftOrTop { get; protected set; }
        public int PropWidthOrHeight { get; protected set; }

        protected abstract void GetPropertyValues();
        public abstract void SetComponentValue(string componentName, int propLeftOrTop);

        /// <summary>
        /// Throws instead of returning null, so callers can use the token without a null check. The
        /// message carries the method name and the component name.
        /// </summary>
        protected CPAIToken2 GetComponentToken(string componentName)
        {
            CPAIToken2 token = this._editorControler.GetTokenForUpdate(componentName);

            if (token == null)
            {
                throw new Exception(string.Format(Messages.ErrMsgNullComponentToken, "GetComponentToken", componentName));
            }

            return token;
        }

        protected bool IsComponentHasPosition(CPAIToken2 token)
        {
            // Reads the token's local Flags and tests the HasPosition bit.
            return (((TokenFlags)token.GetProperty(enmTokenProperties.Flags, PropSelectionType.Local) & TokenFlags.HasPosition) != 0);
        }
    }

    /// <summary>
    /// Snapshots the Left, Top, Width and Height that a component would serialize. Fields for
    /// values that are not serialized stay 0.
    /// </summary>
    public class InheritedControlInfos
    {
        private static readonly Attribute[] propertyAttributes = new Attribute[] {
                        DesignOnlyAttribute.No
                    };

        public InheritedControlInfos(IComponent component)
        {
            Initialize(component);
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        void Initialize(IComponent component)
        {
            // Later descriptors overwrite earlier ones, so Location and Left/X both set Left; the
            // outcome depends on descriptor order.
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(component, propertyAttributes))
            {
                if (descriptor.IsReadOnly) continue;
                // Read-only properties and values that would not be serialized (for example, still
                // at default) are skipped.
                if (!descriptor.ShouldSerializeValue(component)) continue;

                object val = null;
                // A getter that throws just skips that property.
                try { val = descriptor.GetValue(component); }
                catch { continue; }

                switch (descriptor.Name)
                {
                    case NameofProperty.Width:
                        this.Width = (int)val;
                        break;
                    case NameofProperty.Height:
                        this.Height = (int)val;
                        break;
                    case NameofProperty.X:
                    case NameofProperty.Left:
                        this.Left = (int)val;
                        break;
                    case NameofProperty.Y:
                    case NameofProperty.Top:
                        this.Top = (int)val;
                        break;
                    case NameofProperty.Location:
                        Point p = (Point)val;
                        this.Left = p.X;
                        this.Top = p.Y;
                        break;
                    case NameofProperty.Size:
                        Size size = (Size)val;
                        this.Width = size.Width;
                        this.Height = size.Height;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Menu entry labelled with the parent control's name; clicking it replaces the selection with
    /// that single control.
    /// </summary>
    internal class MCSParentMenuItem : ToolStripMenuItem
    {
        private ISelectionService _selectionService;

        public MCSParentMenuItem(ISelectionService selectionService, Control parent)
            : base("Select '" + parent.Name + "'")
        {
            _selectionService = selectionService;
            // The parent control is captured by the handler and handed over through MenuEventArgs.
            this.Click += delegate (object sender, EventArgs e)
            {
                InvokeCommand(new MenuEventArgs(parent));
            };
        }

        private void InvokeCommand(MenuEventArgs e)
        {
            try
            {
                var list = new List<IComponent>(1);
                list.Add(e.Parent);
                // Selection errors are written to the trace instead of being thrown to the menu.
                _selectionService.SetSelectedComponents(list, SelectionTypes.Click);
            }
            catch (Exception ex)
            {
                Trace.Write("MenuCommandServiceImpl: " + ex.ToString());
            }
        }
    }

    /// <summary>
    /// Commands live in a Hashtable keyed by CommandID. Each verb is kept in the verb collection,
    /// mapped to its own menu item, and added to one context menu strip that is reused on every
    /// showing.
    /// </summary>
    internal class MenuCommandServiceImpl : IMenuCommandService
    {
        private IDesignerHost _host;
        private IDictionary _commands;
        private DesignerVerbCollection _globalVerbs;
        private IDictionary _menuItemVerb;
        private ContextMenuStrip _contextMenuStrip;

        public MenuCommandServiceImpl(IDesignerHost host)
        {
            _host = host;
            _commands = new Hashtable();
            _globalVerbs = new DesignerVerbCollection();
            _menuItemVerb = new Hashtable();
            _contextMenuStrip = new ContextMenuStrip();
        }

        public DesignerVerbCollection Verbs
        {
            get
            {
                return _globalVerbs;
            }
        }

        public void AddCommand(MenuCommand command)
        {
            if (command == null)
            {
                throw new ArgumentException("AddCommand: MenuCommand is null");
            }

            // A second command with an existing CommandID is ignored silently, and the first one
            // is kept.
            if (FindCommand(command.CommandID) == null)
            {
                _commands.Add(command.CommandID, command);
            }
        }

        public MenuCommand FindCommand(CommandID commandID)
        {
            // The Hashtable indexer yields null for an unknown ID, so this returns null rather
            // than throwing.
            return _commands[commandID] as MenuCommand;
        }

        public void RemoveCommand(MenuCommand command)
        {
            if (command == null)
            {
                throw new ArgumentException("RemoveCommand: MenuCommand is null");
            }

            _commands.Remove(command.CommandID);
        }

        public void AddVerb(DesignerVerb verb)
        {
            if (verb == null)
            {
                throw new ArgumentException("AddVerb: DesignerVerb is null");
            }

            _globalVerbs.Add(verb);

            // A new menu item is made on every call, so adding the same verb twice gives two
            // items.
            MCSVerbMenuItem ctlVerbMenuItem = new MCSVerbMenuItem(verb);
            _menuItemVerb.Add(ctlVerbMenuItem, verb);
            _contextMenuStrip.Items.Add(ctlVerbMenuItem);
        }

        public void RemoveVerb(DesignerVerb verb)
        {
            if (verb == null)
            {
                throw new ArgumentException("verb");
            }

            _globalVerbs.Remove(verb);

            MCSVerbMenuItem curItem = null;

            // Finds the first menu item mapped to this verb by reference, then removes it from
            // both the map and the strip.
            foreach (DictionaryEntry entry in _menuItemVerb)
            {
                if (entry.Value == verb)
                {
                    curItem = entry.Key as MCSVerbMenuItem;
                    break;
                }
            }

            if (curItem != null)
            {
                _menuItemVerb.Remove(curItem);
                _contextMenuStrip.Items.Remove(curItem);
            }
        }

        /// <summary>
        /// Returns true only when the command was found; exceptions from Invoke reach the caller.
        /// </summary>
        public bool GlobalInvoke(CommandID commandID)
        {
            bool commandInvoked = false;

            MenuCommand Command = FindCommand(commandID);
            if (Command != null)
            {
                Command.Invoke();
                commandInvoked = true;
            }

            return commandInvoked;
        }

        /// <summary>
        /// Exact type match only, so subclasses of UserControl are not treated as root.
        /// </summary>
        private bool IsRootComponent(Type componentType)
        {
            return (componentType == typeof(QUAROVIOForm)
                       || componentType == typeof(UserControl));
        }

        /// <summary>
        /// Matches by verb text and disables only the first match. ShowContextMenu re-enables all
        /// verb items before disabling any.
        /// </summary>
        private void DisableMenuItem(string key)
        {
            foreach (DictionaryEntry entry in _menuItemVerb)
            {
                if ((entry.Value as DesignerVerb).Text.Equals(key))
                {
                    (entry.Key as MCSVerbMenuItem).Enabled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Converts the screen point to coordinates relative to the primary selection. Example:
        /// control origin at screen x 500, click at 620 gives loc.X 120. For a root with
        /// RightToLeft Yes, X becomes pt.X - x, giving -120. Nothing is shown when the primary
        /// selection is not a Control.
        /// </summary>
        public void ShowContextMenu(CommandID menuID, int x, int y)
        {
            ISelectionService selectionService =
                _host.GetService(typeof(ISelectionService)) as ISelectionService;

            IComponent component = selectionService.PrimarySelection as IComponent;

            if (component is Control)
            {
                Control ctl = component as Control;
                Point pt = ctl.PointToScreen(new Point(0, 0));
                Point loc = new Point(x - pt.X, y - pt.Y);

                Type componentType = ctl.GetType();

                if (IsRootComponent(componentType))
                {
                    PropertyInfo pi = componentType.GetProperty(nameof(WFProperties.RightToLeft));

                    if (pi != null)
                    {
                        RightToLeft rtl = (RightToLeft)pi.GetValue(ctl, null);

                        if (rtl == RightToLeft.Yes)
                        {
                            loc.X = (pt.X - x);
                        }
                    }
                }

                // Walking backwards keeps indexes valid during RemoveAt. Verb items are
                // re-enabled, while separators and ancestor items from the previous showing are
                // removed.
                for (int idx = _contextMenuStrip.Items.Count - 1; idx >= 0; idx--)
                {
                    MCSVerbMenuItem mcsMenuItem = _contextMenuStrip.Items[idx] as MCSVerbMenuItem;

                    if (mcsMenuItem != null)
                    {
                        _contextMenuStrip.Items[idx].Enabled = true;
                    }
                    else
                    {
                        _contextMenuStrip.Items.RemoveAt(idx);
                    }
                }
                // For a non-panel control the control-exception item is disabled; for a panel the
                // inheritance and size-to-content items are disabled.
                if (component is __QUAROVIOPanel == false)
                {
                    DisableMenuItem(Messages.MenuControlException);
                }
                else {
                    DisableMenuItem(Messages.MenuShowInheritance);
                    DisableMenuItem(Messages.MenuSizeToContent);
                }

                var cols = selectionService.GetSelectedComponents();
                // With several components selected, the inheritance item is always disabled.
                if (cols.Count > 1)
                {
                    DisableMenuItem(Messages.MenuShowInheritance);
                }


                // MCS : Add menu item
                var controlList = new Dictionary<string, Control>();
                // For each selected control that is neither a panel nor a root type, walks up its
                // ancestors and collects each one by Name, stopping after the first root type,
                // which is itself included. Shared ancestors appear only once; ancestors with
                // equal names collapse to the first one found.
                foreach (IComponent cmpt in cols)
                {
                    if (cmpt is __QUAROVIOPanel) continue;

                    Control c = cmpt as Control;
                    if (c == null) continue;

                    if (IsRootComponent(c.GetType())) continue;

                    while (c.Parent != null)
                    {
                        c = c.Parent;

                        if (!controlList.ContainsKey(c.Name))
                        {
                            controlList.Add(c.Name, c);
                        }

                        if (IsRootComponent(c.GetType())) break;
                    }
                }

                // The separator is added only when there is at least one ancestor entry after it.
                if (controlList.Count() > 0)
                {
                    _contextMenuStrip.Items.Add(new ToolStripSeparator());

                    foreach (Control temp in controlList.Values)
                    {
                        MCSParentMenuItem mcs = new MCSParentMenuItem(selectionService, temp);
                        _contextMenuStrip.Items.Add(mcs);
                    }
                }

                // The location is relative to the selected control, matching the conversion done
                // above.
                _contextMenuStrip.Show(ctl, loc);
            }
        }
    }
}
