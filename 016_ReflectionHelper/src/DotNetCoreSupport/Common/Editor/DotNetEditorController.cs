/*
 * Applies token property values to designer components through reflection and supplies the
 * design-surface services that work with them. DotNetEditorController takes a list of property
 * names and, for each one, asks its parent for a token value. It resolves external references
 * through the same parent and writes a value only when it differs from the current one, then
 * corrects a Splitter's size. The file's other classes read and write control positions, cache
 * inheritance attributes per component, and collect a control's serialized bounds. The menu
 * command service keeps commands, verbs and one reused context menu, and rebuilds that menu's
 * parent-selection entries on every showing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;

namespace DotNetCoreSupport.Common.Editor
{
    public class DotNetEditorController : IDotNetEditorController
    {
        /// <summary>
        /// Callback object set once in the constructor. It supplies token values and external
        /// references, and it is also handed to every form checker this controller creates.
        /// </summary>
        private IDotNetEditorControllerVirt Parent;

        public DotNetEditorController(IDotNetEditorControllerVirt parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Each name is looked up as a public property on the component's runtime type, and its
        /// token value is requested by property name and assembly-qualified type name. The value is
        /// then converted, reference-resolved and written if it is writable and changed. A property
        /// that is missing, a value the parent refuses, or any exception skips only that property,
        /// silently. AdjustControl runs afterwards even when nothing was set.
        /// </summary>
        public void ApplyResources(IDotNetComponent valueObj, string[] propertyNames)
        {
            // Reflection reads and writes the object returned here, not valueObj itself.
            object component = DotNetType.GetObject(valueObj);
            Type type = component.GetType();
            // This is an exact type match, so a subclass of QUAROVIOForm is not treated as the
            // root form and does take Location.
            bool isQUAROVIOForm = (type == typeof(QUAROVIOForm));

            foreach (string prop in propertyNames)
            {
                // The root QUAROVIOForm never takes Location from the token values. Every other
                // component, and every other property of the form, does.
                if (!isQUAROVIOForm || !prop.Equals("Location"))
                {
                    try
                    {
                        // Type.GetProperty(string) is case-sensitive. An ambiguous name throws
                        // AmbiguousMatchException, which the catch below swallows, so that
                        // property is skipped.
                        PropertyInfo propInfo = type.GetProperty(prop);
                        if (propInfo == null)
                            continue;

                        // A fresh value is created for each property so that nothing filled in for
                        // an earlier property carries into this request.
                        DotNetObjectValue value = new DotNetObjectValue();
                        if (!Parent.GetTokenPropertyValue(propInfo.Name, propInfo.PropertyType.AssemblyQualifiedName, ref value))
                            continue;

                        object resourceObj = DotNetCoreFrameworkCommon.GetValueObject(value);
                        // resolvedObj is the same object as resourceObj unless resourceObj is a
                        // binary reference that the parent can resolve.
                        object resolvedObj = AutoResolveProperty(resourceObj);

                        // resource was not loadable
                        if (resourceObj != null && resolvedObj == null)
                            continue;

                        // Properties without a public setter are left untouched even when a token
                        // value exists.
                        if (CanWriteProperty(propInfo))
                        {
                            object orgValue = propInfo.GetValue(component, null);
                            // The setter runs only when the value differs by Equals, or when the
                            // current value is null. With a null current value it runs even if
                            // resolvedObj is also null.
                            if (orgValue == null || !orgValue.Equals(resolvedObj))
                                propInfo.SetValue(component, resolvedObj, null);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // This call sits outside the per-property try, so an exception from it reaches the
            // caller.
            AdjustControl(type, component);
        }

        /// <summary>
        /// Only an exact Splitter is handled. The Size token is fetched again and applied directly
        /// from its X and Y fields when the token's ObjType is Size, with no equality check. For
        /// example, a token with X=3 and Y=200 sets Size to 3×200.
        /// </summary>
        private void AdjustControl(Type type, object value)
        {
            if (type == typeof(System.Windows.Forms.Splitter))
            {
                PropertyInfo propInfo2 = type.GetProperty("Size");
                if (propInfo2 != null)
                {
                    DotNetObjectValue value2 = new DotNetObjectValue();
                    if (Parent.GetTokenPropertyValue("Size", propInfo2.PropertyType.AssemblyQualifiedName, ref value2))
                    {
                        if (value2.ObjType == DotNetObjectValue.EType.Size)
                        {
                            Size size = new Size(value2.X, value2.Y);
                            propInfo2.SetValue(value, size, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the object behind an external reference when the parent resolves it to a
        /// DotNetObject. Otherwise the input comes back unchanged, including null and references
        /// the parent cannot resolve.
        /// </summary>
        public object AutoResolveProperty(object original)
        {
            // is a external reference?
            IDotNetFormBinaryReference reference = original as IDotNetFormBinaryReference;
            if (reference != null)
            {
                DotNetObject resObj = Parent.ExternalReference(reference.Reference) as DotNetObject;
                if (resObj != null)
                    return resObj.GetObject();
            }

            return original;
        }

        private bool CanWriteProperty(PropertyInfo propInfo)
        {
            // CanWrite alone is true for non-public setters too. GetSetMethod() with no arguments
            // returns only a public setter, so both checks together mean "publicly settable".
            return (propInfo.CanWrite && propInfo.GetSetMethod() != null);
        }

        public IDotNetCheckForm CreateFormChecker(ICheckOptions options, bool isTranslation)
        {
            // The checker shares this controller's Parent, so it sees the same token source.
            return new DotNetCheckForm(options, Parent);
        }

        public IDotNetObject GetResourceFromBinary(byte[] data, string resType)
        {
            // Deserialization is handed to DotNetSerializer with the resource type name unchanged.
            return DotNetSerializer.DeserializeResource(data, resType);
        }
    }

    /// <summary>
    /// Helper class for calculating even space between controls
    /// </summary>
    internal class DotNetEvenSpaceHelper
    {
        private IComponent Component;
        private bool IsHorizontal;

        /// <summary>
        /// Both values are captured once, in the constructor. Either one stays 0 if its property is
        /// missing or reading it fails.
        /// </summary>
        public int PropLeftOrTop { get; protected set; }
        public int PropWidthOrHeight { get; protected set; }

        public DotNetEvenSpaceHelper(IComponent component, bool isHorizontal)
        {
            Component = component;
            IsHorizontal = isHorizontal;

            GetPropertyValues();
        }

        /// <summary>
        /// A failed read or int cast on the first property jumps to the catch, so the second
        /// property is not read either. In that case both values keep 0.
        /// </summary>
        private void GetPropertyValues()
        {
            try
            {
                Type type = Component.GetType();
                PropertyInfo propInfo = type.GetProperty(IsHorizontal ? "Left" : "Top");
                if (propInfo != null)
                {
                    PropLeftOrTop = (int)propInfo.GetValue(Component, null);
                }
                propInfo = type.GetProperty(IsHorizontal ? "Width" : "Height");
                if (propInfo != null)
                {
                    PropWidthOrHeight = (int)propInfo.GetValue(Component, null);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This writes through a PropertyDescriptor rather than PropertyInfo. Errors are swallowed.
        /// PropLeftOrTop is not refreshed, so after SetComponentValue(120) on a horizontal helper,
        /// Left is 120 but PropLeftOrTop still holds the value read at construction.
        /// </summary>
        internal void SetComponentValue(int newValue)
        {
            try
            {
                PropertyDescriptor propDesc = DotNetComponent.GetProperties(Component).Find(IsHorizontal ? "Left" : "Top", false);
                if (propDesc != null)
                {
                    propDesc.SetValue(Component, newValue);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    internal class DotNetInheritanceServiceImpl : System.ComponentModel.Design.IInheritanceService, IDotNetInheritanceService
    {
        /// <summary>
        /// Filled only by GetInheritanceAttribute. The first attribute computed for a component is
        /// kept, and later calls never overwrite it.
        /// </summary>
        private Dictionary<IComponent, InheritanceAttribute> _inheritanceInfos;
        private ModifiableFlags _modifiableFlags = ModifiableFlags.BaseClassHandling;

        public DotNetInheritanceServiceImpl()
        {
            _inheritanceInfos = new Dictionary<IComponent, InheritanceAttribute>();
        }

        /// <summary>
        /// Sets the modifiable flags used to determine the inheritance
        /// </summary>
        /// <param name="modifiable"></param>
        public void SetModifiableFlag(int modifiable)
        {
            // The int is cast straight to the flags with no range check. Entries already in the
            // cache are not recomputed.
            _modifiableFlags = (ModifiableFlags)modifiable;
        }

        /// <summary>
        /// Returns the cached attribute if GetInheritanceAttribute has already run for this
        /// component. Otherwise it returns Default for an exact QUAROVIOForm or UserControl type
        /// and InheritedReadOnly for everything else, without caching. A null component makes
        /// Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public InheritanceAttribute PGetInheritanceAttribute(IComponent component)
        {
            InheritanceAttribute found = null;
            if (_inheritanceInfos.TryGetValue(component, out found))
            {
                return found;
            }

            var type = component.GetType();
            if (type == typeof(QUAROVIOForm) || type == typeof(UserControl))
            {
                return InheritanceAttribute.Default;
            }
            return InheritanceAttribute.InheritedReadOnly;
        }

        #region IInheritanceService Members
        /// <summary>
        /// No components are added to the container.
        /// </summary>
        public void AddInheritedComponents(IComponent component, IContainer container)
        {

        }

        /// <summary>
        /// The result depends only on the current flags, not on the component. With
        /// BaseClassHandling and PrivateDeclaration bits set it is InheritedReadOnly. With only
        /// BaseClassHandling bits set it is Inherited. Without BaseClassHandling bits it is
        /// NotInherited. The return value always reflects the current flags even when the cache
        /// holds an older value from different flags.
        /// </summary>
        public InheritanceAttribute GetInheritanceAttribute(IComponent component)
        {
            InheritanceAttribute inheritanceAttribute = null;

            if ((_modifiableFlags & ModifiableFlags.BaseClassHandling) != 0)
            {
                if ((_modifiableFlags & ModifiableFlags.PrivateDeclaration) != 0)
                {
                    inheritanceAttribute = InheritanceAttribute.InheritedReadOnly;
                }
                else
                {
                    inheritanceAttribute = InheritanceAttribute.Inherited;
                }
            }
            else
            {
                inheritanceAttribute = InheritanceAttribute.NotInherited;
            }

            if (!_inheritanceInfos.ContainsKey(component))
            {
                _inheritanceInfos.Add(component, inheritanceAttribute);
            }

            return inheritanceAttribute;
        }
        #endregion
    }

    /// <summary>
    /// Helper class to get some inherited properties of a control
    /// </summary>
    public class DotNetInheritedControlInfos
    {
        /// <summary>
        /// Excludes design-only properties, so only properties that exist at run time are examined.
        /// </summary>
        static readonly Attribute[] propertyAttributes =
        {
            DesignOnlyAttribute.No
        };

        /// <summary>
        /// Each bound keeps 0 when no matching serializable property is found.
        /// </summary>
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public DotNetInheritedControlInfos(IComponent component)
        {
            Initialize(component);
        }

        /// <summary>
        /// Only writable properties whose ShouldSerializeValue is true contribute, which usually
        /// means values that differ from their defaults. When both Location and Left/Top are
        /// present, whichever comes later in the descriptor collection wins.
        /// </summary>
        private void Initialize(IComponent component)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(component, propertyAttributes);
            foreach (PropertyDescriptor property in properties)
            {
                if (property.IsReadOnly || !property.ShouldSerializeValue(component))
                    continue;

                object value = null;
                try
                {
                    // A getter that throws skips only that property. A value of an unexpected type
                    // in the switch below throws an InvalidCastException that is not caught here.
                    value = property.GetValue(component);
                }
                catch
                {
                    continue;
                }

                switch (property.Name)
                {
                    case "Width":
                        Width = (int)value;
                        break;

                    case "Height":
                        Height = (int)value;
                        break;

                    case "Left":
                    case "X":
                        Left = (int)value;
                        break;

                    case "Top":
                    case "Y":
                        Top = (int)value;
                        break;

                    // For example, a Location of (10, 20) sets Left = 10 and Top = 20.
                    case "Location":
                        Point point = (Point)value;
                        Left = point.X;
                        Top = point.Y;
                        break;

                    case "Size":
                        Size size = (Size)value;
                        Width = size.Width;
                        Height = size.Height;
                        break;
                }
            }
        }
    }

    public class MenuEventArgs : EventArgs
    {
        public Control Parent { get; private set; }

        public MenuEventArgs(Control parent)
        {
            Parent = parent;
        }
    }

    internal class DotNetMCSParentMenuItem : ToolStripMenuItem
    {
        private System.ComponentModel.Design.ISelectionService _selectionService;

        /// <summary>
        /// The menu text embeds the control's Name, for example "Select 'panel1'". The anonymous
        /// handler captures parent, so each item always selects the control it was built for.
        /// </summary>
        public DotNetMCSParentMenuItem(System.ComponentModel.Design.ISelectionService selectionService, Control parent)
            : base("Select '" + parent.Name + "'")
        {
            _selectionService = selectionService;
            this.Click += delegate { InvokeCommand(new MenuEventArgs(parent)); };
        }

        private void InvokeCommand(MenuEventArgs e)
        {
            try
            {
                List<IComponent> components = new List<IComponent>(1);
                components.Add(e.Parent);

                // Replaces the whole selection with this single control.
                _selectionService.SetSelectedComponents(components, System.ComponentModel.Design.SelectionTypes.Click);
            }
            // Code from design time: System.Windows.Forms.Design.MenuCommandServiceImpl
            catch (Exception ex)
            {
                // Failures are only traced, and the click otherwise has no effect.
                System.Diagnostics.Trace.Write("MenuCommandServiceImpl: " + ex.ToString());
            }
        }
    }

    /// <summary>
    /// Menu item for system verbs. Code from design time: System.Windows.Forms.Design.DesignerVerbMenuItem
    /// </summary>
    internal class DotNetMCSVerbMenuItem : ToolStripMenuItem
    {
        private System.ComponentModel.Design.DesignerVerb verb;

        public DotNetMCSVerbMenuItem(System.ComponentModel.Design.DesignerVerb verb)
            : base(verb.Text)
        {
            this.verb = verb;
            // Enabled is copied once here. ShowContextMenu later re-enables every verb item
            // regardless of the verb's own state.
            this.Enabled = verb.Enabled;
            this.Click += new EventHandler(this.InvokeCommand);
        }

        private void InvokeCommand(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from the verb are traced and not rethrown, so a failing verb does not
                // close the designer.
                verb.Invoke();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write("MenuCommandServiceImpl: " + ex.ToString());
            }
        }
    }

    /// <summary>
    /// Provides context menu of elements and their parents
    /// </summary>
    internal class DotNetMenuCommandServiceImpl : System.ComponentModel.Design.IMenuCommandService
    {
        private System.ComponentModel.Design.IDesignerHost _host;

        /// <summary>
        /// Maps CommandID to MenuCommand. Hashtable lookups use the CommandID's Equals and
        /// GetHashCode.
        /// </summary>
        private System.Collections.IDictionary _commands;

        private System.ComponentModel.Design.DesignerVerbCollection _globalVerbs;
        /// <summary>
        /// Maps each verb menu item to its verb, so RemoveVerb can find the item to take out of the
        /// context menu.
        /// </summary>
        private System.Collections.IDictionary _menuItemVerb;

        /// <summary>
        /// A single strip is reused for every ShowContextMenu call. Verb items persist, and the
        /// other entries are rebuilt each time.
        /// </summary>
        private ContextMenuStrip _contextMenuStrip;

        private DotNetDesignSurface Surface;
        /// <summary>
        /// Lets DisableMenuItem reach a verb item by action. Only items added through the action
        /// overload of AddMenuItem appear here.
        /// </summary>
        private Dictionary<EDotNetFormMenuAction, DotNetMCSVerbMenuItem> MenuActions;

        public DotNetMenuCommandServiceImpl(System.ComponentModel.Design.IDesignerHost host, DotNetDesignSurface surface)
        {
            _host = host;
            Surface = surface;
            _commands = new System.Collections.Hashtable();

            _globalVerbs = new System.ComponentModel.Design.DesignerVerbCollection();
            _menuItemVerb = new System.Collections.Hashtable();

            _contextMenuStrip = new ContextMenuStrip();
            MenuActions = new Dictionary<EDotNetFormMenuAction, DotNetMCSVerbMenuItem>();
        }

        #region IMenuCommandService methods

        /// <summary>
        /// Gets the collection of global verbs in the service.
        /// </summary>
        public System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get { return _globalVerbs; }
        }

        /// <summary>
        /// Adds the MenuCommand given to the document.
        /// </summary>
        /// <param name="command">Must be non-null</param>
        public void AddCommand(System.ComponentModel.Design.MenuCommand command)
        {
            if (command == null)
            {
                throw new ArgumentException("AddCommand: MenuCommand is null");
            }
            // For a duplicate CommandID the first registered command stays, and the new one is
            // silently ignored.
            if (FindCommand(command.CommandID) == null)
            {
                _commands.Add(command.CommandID, command);
            }
        }

        /// <summary>
        /// Locates a command for a particular command ID.
        /// </summary>
        public System.ComponentModel.Design.MenuCommand FindCommand(System.ComponentModel.Design.CommandID commandID)
        {
            // Returns null for an unknown ID. A null commandID makes the Hashtable indexer throw
            // ArgumentNullException.
            return _commands[commandID] as System.ComponentModel.Design.MenuCommand;
        }

        /// <summary>
        /// Removes the given ManuCommand to the document.
        /// </summary>
        /// <param name="command">Must be non-null</param>
        public void RemoveCommand(System.ComponentModel.Design.MenuCommand command)
        {
            if (command == null)
            {
                throw new ArgumentException("RemoveCommand: MenuCommand is null");
            }
            _commands.Remove(command.CommandID);
        }

        /// <summary>
        /// Adds the global verb given to the document.
        /// </summary>
        /// <param name="verb">Must be non-null</param>
        public void AddVerb(System.ComponentModel.Design.DesignerVerb verb)
        {
            AddMenuItem(verb);
        }

        /// <summary>
        /// Adds menu entry, also to internal menu list
        /// </summary>
        /// <param name="verb">Menu entry</param>
        private DotNetMCSVerbMenuItem AddMenuItem(System.ComponentModel.Design.DesignerVerb verb)
        {
            if (verb == null)
            {
                throw new ArgumentException("AddVerb: DesignerVerb is null");
            }
            _globalVerbs.Add(verb);
            DotNetMCSVerbMenuItem item = new DotNetMCSVerbMenuItem(verb);
            _menuItemVerb.Add(item, verb);
            _contextMenuStrip.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Adds menu entry, also to internal menu action dictionary
        /// </summary>
        internal void AddMenuItem(EDotNetFormMenuAction action, System.ComponentModel.Design.DesignerVerb verb)
        {
            DotNetMCSVerbMenuItem item = AddMenuItem(verb);
            // A second registration for the same action replaces the mapping. The earlier item
            // stays in the menu but can no longer be disabled by action.
            MenuActions[action] = item;
        }

        /// <summary>
        /// Unknown actions are ignored. ShowContextMenu re-enables all verb items before calling
        /// Surface.OnDisableMenuItems, so this flag lasts only until the next showing unless that
        /// call disables the item again.
        /// </summary>
        public void DisableMenuItem(EDotNetFormMenuAction action)
        {
            if (MenuActions.ContainsKey(action))
            {
                MenuActions[action].Enabled = false;
            }
        }

        /// <summary>
        /// Removes the global verb given from the document. Currently
        /// served by DotNetMCSVerbMenuItem and VerbsCommandsBar control class.
        /// </summary>
        /// <param name="verb">Must be non-null</param>
        public void RemoveVerb(System.ComponentModel.Design.DesignerVerb verb)
        {
            if (verb == null)
            {
                throw new ArgumentException("verb");
            }
            _globalVerbs.Remove(verb);

            // Find global verb in menu items
            DotNetMCSVerbMenuItem _toRemove = null;
            // The match uses reference equality and stops at the first hit, so only one menu item
            // per call is removed.
            foreach (System.Collections.DictionaryEntry de in _menuItemVerb)
            {
                if (de.Value == verb)
                {
                    _toRemove = de.Key as DotNetMCSVerbMenuItem;
                    break;
                }
            }
            if (_toRemove != null)
            {
                _menuItemVerb.Remove(_toRemove);
                _contextMenuStrip.Items.Remove(_toRemove);
            }
        }

        /// <summary>
        /// Only commands registered through AddCommand are found. The return value tells whether a
        /// command was found, not whether it succeeded, and exceptions from Invoke reach the
        /// caller.
        /// </summary>
        public bool GlobalInvoke(System.ComponentModel.Design.CommandID commandID)
        {
            bool found = false;
            System.ComponentModel.Design.MenuCommand command = FindCommand(commandID);

            if (command != null)
            {
                command.Invoke(); 
                found = true;
            }

            return found;
        }

        /// <summary>
        /// Form or form like, at which AddInsController is the root object
        /// </summary>
        private bool IsRootComponent(Type componentType)
        {
            // This is an exact type match, so subclasses do not count as root components.
            return (componentType == typeof(QUAROVIOForm) || componentType == typeof(UserControl));
        }

        /// <summary>
        /// Nothing is shown unless the primary selection is a Control. Screen coordinates are
        /// turned into coordinates relative to that control. For example, a control at screen (100,
        /// 50) clicked at (130, 70) gives (30, 20).
        /// </summary>
        public void ShowContextMenu(System.ComponentModel.Design.CommandID menuID, int x, int y)
        {
            System.ComponentModel.Design.ISelectionService selSrv = _host.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;
            IComponent comp = selSrv.PrimarySelection as System.ComponentModel.IComponent;

            if (comp is Control)
            {
                Control selControl = comp as Control;
                Point screenPos = selControl.PointToScreen(new Point(0, 0));
                Point clientPos = new Point(x - screenPos.X, y - screenPos.Y);
                
                Type selType = selControl.GetType();
                if (IsRootComponent(selType))
                {
                    PropertyInfo propInfo = selType.GetProperty("RightToLeft");
                    // RightToLeft.Yes is 1 and Inherit is 2, so the test is true only for Yes. In
                    // that case X becomes screenPos.X - x, which gives -30 for the example above.
                    if (propInfo != null && (((RightToLeft)propInfo.GetValue(selControl, null)) & RightToLeft.Yes) != 0)
                    {
                        clientPos.X = screenPos.X - x;
                    }
                }

                // Enable verb items, remove all other items
                for (int idx = _contextMenuStrip.Items.Count - 1; idx >= 0; idx--)
                {
                    // The loop runs backwards so that RemoveAt does not shift items that are still
                    // to be visited. It clears the separator and parent items left over from the
                    // previous showing.
                    if (_contextMenuStrip.Items[idx] is DotNetMCSVerbMenuItem)
                    {
                        _contextMenuStrip.Items[idx].Enabled = true;
                    }
                    else
                    {
                        _contextMenuStrip.Items.RemoveAt(idx);
                    }
                }

                bool isDesignerForm = (comp is __QUAROVIOPanel);
                System.Collections.ICollection selectedComponents = selSrv.GetSelectedComponents();
                bool isMultiSelect = selectedComponents.Count > 1;
                // This is called after every verb item has been re-enabled, so the surface can
                // switch off the items that do not apply to a designer panel or to a
                // multi-selection.
                Surface.OnDisableMenuItems(isDesignerForm, isMultiSelect);

                // Parents are keyed by Name, so two different controls with the same name yield
                // only the first one found.
                Dictionary<string, Control> parentsList = new Dictionary<string, Control>();
                foreach (IComponent c in selectedComponents)
                {
                    if (c is __QUAROVIOPanel)
                        continue;

                    Control parent = c as Control;

                    // Form found: Stop searching
                    if (parent == null || IsRootComponent(parent.GetType()))
                        continue;

                    // Reach form window: Stop searching
                    while (parent.Parent != null)
                    {
                        // Get parent
                        parent = parent.Parent;

                        // The walk climbs from each selected non-root control through every
                        // ancestor. The root form itself is added before the loop stops. For
                        // example, a button in a panel on the form adds the panel and the form.
                        if (!parentsList.ContainsKey(parent.Name))
                        {
                            parentsList.Add(parent.Name, parent);
                        }

                        // Form window found: Stop searching
                        if (IsRootComponent(parent.GetType()))
                            break;
                    }
                }

                // Build context menu
                if (parentsList.Count > 0)
                {
                    // The separator and parent items are added only when at least one parent was
                    // collected, and they are removed again at the next showing.
                    _contextMenuStrip.Items.Add(new ToolStripSeparator());
                    foreach (Control parent in parentsList.Values)
                    {
                        DotNetMCSParentMenuItem item = new DotNetMCSParentMenuItem(selSrv, parent);
                        _contextMenuStrip.Items.Add(item);
                    }
                }

                // clientPos is relative to selControl, matching the conversion above.
                _contextMenuStrip.Show(selControl, clientPos);
            }
        }
        #endregion IMenuCommandService methods
    }
}
