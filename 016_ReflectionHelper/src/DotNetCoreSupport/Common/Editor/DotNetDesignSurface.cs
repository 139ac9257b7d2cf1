/*
 * Hosts a Windows Forms design surface inside a native parent window and forwards designer
 * activity to an IDotNetDesignSurfaceVirt parent. The selection and component-change events from
 * the base DesignSurface services are turned into name-based calls on that parent, such as
 * OnSelectComponents and SetValueToPassolo. Calls from the other direction select controls by name
 * and run layout commands on the current selection: align, same size, even spacing, nudging, size
 * to content, reset to scaled dimensions and right-to-left flipping. State lives in a cached list
 * of selected names, two per-name dictionaries built by InitControls, and one-shot flags that
 * swallow the change events raised by the surface's own property writes. The expected order is
 * construct, InitializeSurface, DoBeginLoad, then InitControls once loading has finished, and
 * Dispose at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DotNetCoreSupport.Common.Editor
{
    [UIPermission(SecurityAction.Assert, Unrestricted = true)]
    public class DotNetDesignSurface : DesignSurface, IDotNetDesignSurface
    {
        /// <summary>
        /// Native call used only by InitializeSurface on the view's window handle; its return value
        /// is ignored there.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Native reparenting call: InitializeSurface uses it to put the managed container window
        /// under the host's window handle.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SetParent(IntPtr hWnd, IntPtr hWnd2);

        /// <summary>
        /// Receiver of every outward notification; it is never null-checked outside OnLoaded, so
        /// most handlers assume a non-null parent was passed in.
        /// </summary>
        private IDotNetDesignSurfaceVirt Parent;
        /// <summary>
        /// Created by InitializeSurface and disposed in Dispose; OnSize does nothing until it
        /// exists.
        /// </summary>
        private Control Container;
        /// <summary>
        /// Created in InitCustomServices and registered in the service container; it maps between
        /// designer components and the names used on every call to the parent.
        /// </summary>
        private DotNetComponentNameMappingService ComponentNameMappingService;
        private ISelectionService SelectionService;
        /// <summary>
        /// Protected so subclasses can reach the same change service whose events are wired in
        /// AttachEditorEvents.
        /// </summary>
        protected IComponentChangeService ComponentChangeService;
        private DotNetMenuCommandServiceImpl MenuCommandService;
        private ITypeResolutionService TypeResolutionService;

        /// <summary>
        /// Names last reported to or requested by the parent, in selection order; it is compared
        /// with SequenceEqual, so the same names in another order count as a different selection.
        /// </summary>
        private List<String> ListCurSelCtrlNames; // Current selected control names list

        /// <summary>
        /// Keyed by control name and filled by InitControls only for controls whose inheritance
        /// attribute is Inherited; GetInheritedPropertyValue reads the snapshot stored here to
        /// restore locked size or position values.
        /// </summary>
        private Dictionary<string, DotNetInheritedControlInfos> _dictInheritedCtrlInfos;
        /// <summary>
        /// Keyed by control name, holding the parent control each control had when InitControls
        /// ran; OnComponentChanged uses it to move a control back into that parent when a Location
        /// change arrives.
        /// </summary>
        protected Dictionary<string, Control> _dictParentCtrlInfos;
        /// <summary>
        /// Set after a successful load so that the next SelectionChanged, which selects the root,
        /// is dropped instead of being reported to the parent.
        /// </summary>
        private bool LoadRootSelection;
        /// <summary>
        /// One-shot flag: set right before this class writes an inherited control's original value
        /// back, so the ComponentChanged raised by that write returns at once.
        /// </summary>
        private bool _updateCtrlPropForInheritance;
        /// <summary>
        /// One-shot flag with the same role as the previous one, for the write that restores a
        /// control's old Location after it is moved back to its recorded parent.
        /// </summary>
        private bool _updateCtrlPropForParentChange;
        //-----------------------------------------------------------------
        public DotNetDesignSurface(IDotNetDesignSurfaceVirt parent)
        {
            // Fields are set before the services are touched because AttachEditorEvents and
            // InitCustomServices run from this constructor and the handlers they install read
            // these fields.
            Parent = parent;
            _dictInheritedCtrlInfos = new Dictionary<string, DotNetInheritedControlInfos>();
            _dictParentCtrlInfos = new Dictionary<string, Control>();
            ListCurSelCtrlNames = new List<string>();
            _updateCtrlPropForInheritance = false;
            _updateCtrlPropForParentChange = false;

            // Event handlers must be attached before the custom services are added. The base
            // DesignSurface constructor has already created the selection and change services
            // fetched here.
            DotNetLog.BeginCatchUnhandledErrors();
            AttachEditorEvents();
            InitCustomServices();
        }
        //-----------------------------------------------------------------
        public IDotNetDesignSurfaceVirt GetParent()
        {
            // Returns the same parent object passed to the constructor; no copy is made.
            return Parent;
        }
        //-----------------------------------------------------------------
        public IDotNetComponentNameMappingService GetComponentNameMappingService()
        {
            // Returns the concrete mapping service created in InitCustomServices through its
            // interface, so callers resolve names the same way the event handlers do.
            return ComponentNameMappingService;
        }
        //-----------------------------------------------------------------
        public bool InitializeSurface(IntPtr parentHandle)
        {
            // A plain Control is created as a container for the designer view, and its native
            // handle is reparented under the host window, so the view is shown inside a
            // non-managed parent.
            Container = new Control();
            SetParent(Container.Handle, parentHandle); // Set Owner
            Container.Location = new Point(0, 0);
            Container.Visible = true;
            // View is the base surface's view object; if it is not a Control the method stops
            // after creating the container and returns false, leaving the view unparented.
            Control viewControl = View as Control;
            if (viewControl == null)
                return false;

            // A fixed window long is written on the view handle before it is docked; the call's
            // result is not checked.
            SetWindowLong(viewControl.Handle, -20, 0x00010000);

            // The view fills the container, so OnSize only needs to resize the container for the
            // view to follow.
            viewControl.Dock = DockStyle.Fill;
            viewControl.Visible = true;
            viewControl.Parent = Container;
            viewControl.BackColor = Color.White;

            return true;
        }
        //-----------------------------------------------------------------
        static void MyHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
        }
        //-----------------------------------------------------------------
        public void OnSize(int dx, int dy)
        {
            // Before InitializeSurface has run there is no container, so resize calls are ignored.
            if (Container != null)
            {
                // The vertical offset comes from the root control's Y position, or 15 when the
                // root is not a DotNetComponent wrapping a Control. It is doubled and the
                // horizontal scroll bar height is added. For example, Y 15, top margin 3 and a
                // 17-pixel scroll bar give 15+3=18, then 36+17=53, so the container height becomes
                // dy-53.
                Control mainctrl = GetDesignerHost().GetRootComponent() is DotNetComponent ? ((DotNetComponent)GetDesignerHost().GetRootComponent()).GetComponent() as Control : null;
                int posY = mainctrl == null ? 15 : mainctrl.Location.Y;
                posY += Container.Margin.Top;
                posY = posY * 2 + SystemInformation.HorizontalScrollBarHeight;

                Container.Size = new Size(dx, dy - posY);
            }
        }
        //-----------------------------------------------------------------
        private void AttachEditorEvents()
        {
            // OnLoaded is hooked first so it fires for the load started later by DoBeginLoad.
            Loaded += new LoadedEventHandler(OnLoaded);

            // Each service is null-checked because a missing service just means no events are
            // wired; DetachEditorEvents uses the same checks to undo this.
            SelectionService = (ISelectionService)(this.ServiceContainer.GetService(typeof(ISelectionService)));
            if (SelectionService != null)
            {
                SelectionService.SelectionChanged += new EventHandler(this.OnSelectionChanged);
            }
            ComponentChangeService = (IComponentChangeService)(this.ServiceContainer.GetService(typeof(IComponentChangeService)));
            if (ComponentChangeService != null)
            {
                // Both change events are handled; OnComponentChanged does the real work and
                // OnComponentChanging only returns.
                ComponentChangeService.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
                ComponentChangeService.ComponentChanging += new ComponentChangingEventHandler(OnComponentChanging);
            }
        }
        //-----------------------------------------------------------------
        private void DetachEditorEvents()
        {
            // Unhooks the same handlers added in AttachEditorEvents. Equal delegates on the same
            // target and method are removed even though new delegate instances are created.
            if (SelectionService != null)
            {
                SelectionService.SelectionChanged -= new EventHandler(this.OnSelectionChanged);
            }
            if (ComponentChangeService != null)
            {
                ComponentChangeService.ComponentChanged -= new ComponentChangedEventHandler(OnComponentChanged);
                ComponentChangeService.ComponentChanging -= new ComponentChangingEventHandler(OnComponentChanging);
            }
            if (MenuCommandService != null)
            {
                ServiceContainer.RemoveService(typeof(System.ComponentModel.Design.IMenuCommandService));
            }
        }
        //-----------------------------------------------------------------
        private void InitCustomServices()
        {
            // The name mapping service is registered under its own interface type so
            // GetComponentName(IDesignerHost, …) and other code can find it through GetService.
            ComponentNameMappingService = new DotNetComponentNameMappingService();
            ServiceContainer.AddService(typeof(IDotNetComponentNameMappingService), ComponentNameMappingService);

            // The menu command service is given the raw designer host and this surface; it is
            // created after the host service exists, which the base DesignSurface constructor
            // provides.
            MenuCommandService = new DotNetMenuCommandServiceImpl(GetRawDesignerHost(), this);
            ServiceContainer.AddService(typeof(System.ComponentModel.Design.IMenuCommandService), MenuCommandService);
        }
        //-----------------------------------------------------------------
        private void RemoveCustomServices()
        {
            // Called from Dispose after the events are detached. It unregisters services and
            // clears the selection cache and both name dictionaries, so no stale names remain if
            // the object is reused.
            if (ComponentNameMappingService != null)
            {
                ServiceContainer.RemoveService(typeof(IDotNetComponentNameMappingService));
            }
            if (MenuCommandService != null)
            {
                ServiceContainer.RemoveService(typeof(DotNetMenuCommandServiceImpl));
            }

            ClearSelectedComponentList();
            _dictParentCtrlInfos.Clear();
            _dictInheritedCtrlInfos.Clear();
        }
        //---------------------------------------------------
        public void DoBeginLoad(IDotNetBasicDesignerLoader iloader)
        {
            // A loader that is not a DotNetBasicDesignerLoader becomes null here and is passed on
            // to the base BeginLoad as is; the Loaded event later reports the outcome to OnLoaded.
            DotNetBasicDesignerLoader loader = iloader as DotNetBasicDesignerLoader;
            base.BeginLoad(loader);
        }
        //-----------------------------------------------------------------
        private void OnLoaded(object sender, LoadedEventArgs e)
        {
            // Nothing is reported on a failed load; GetErrors can then be used to read the base
            // LoadErrors.
            if (Parent != null && e.HasSucceeded)
            {
                // Set before the parent is told so that the root selection the designer makes
                // after loading is dropped by OnSelectionChanged.
                LoadRootSelection = true;

                // We need to check RightToLeft property immediately
                IComponent rootComponent = GetDesignerHost().GetRootComponent() is DotNetComponent ? ((DotNetComponent)GetDesignerHost().GetRootComponent()).GetComponent() : null;
                // The root's RightToLeft value is read right after the load and passed to the
                // parent, which decides from it whether flipping is needed.
                bool rightToLeft = GetRightToLeft(rootComponent);

                Parent.OnLoaded(rightToLeft);
            }
        }
        //-----------------------------------------------------------------
        internal void OnDisableMenuItems(bool isError, bool isMultipleSelection)
        {
            // Without an error the ControlException item is disabled; with an error
            // ShowInheritance and SizeToContent are disabled instead. A multiple selection also
            // disables ShowInheritance, whatever the error state.
            if (!isError)
            {
                MenuCommandService.DisableMenuItem(EDotNetFormMenuAction.ControlException);
            }
            else
            {
                MenuCommandService.DisableMenuItem(EDotNetFormMenuAction.ShowInheritance);
                MenuCommandService.DisableMenuItem(EDotNetFormMenuAction.SizeToContent);
            }

            if (isMultipleSelection)
            {
                MenuCommandService.DisableMenuItem(EDotNetFormMenuAction.ShowInheritance);
            }
        }
        //-----------------------------------------------------------------
        public void AddContextMenuAction(EDotNetFormMenuAction action, String text)
        {
            // Builds a designer verb that carries the given text and the handler for this action,
            // then registers it with the menu command service under the action key.
            EventHandler evh = GetContextMenuEventHandler(action);
            DesignerVerb dv = new DesignerVerb(text, evh);
            MenuCommandService.AddMenuItem(action, dv);
        }
        //-----------------------------------------------------------------
        private EventHandler GetContextMenuEventHandler(EDotNetFormMenuAction action)
        {
            // Only three actions have handlers; any other action gets a null handler, so its verb
            // does nothing when clicked.
            switch (action)
            {
                case EDotNetFormMenuAction.SizeToContent:
                    return new System.EventHandler(OnContextMenuSizeToContent);
                case EDotNetFormMenuAction.ShowInheritance:
                    return new System.EventHandler(OnContextMenuShowInheritance);
                case EDotNetFormMenuAction.ControlException:
                    return new System.EventHandler(OnContextMenuControlException);
            }

            return null;
        }
        //-----------------------------------------------------------------
        private void OnContextMenuSizeToContent(object sender, EventArgs e)
        {
            // Size-to-content is left to the parent, which receives an empty name argument.
            Parent.OnContextMenuAction(EDotNetFormMenuAction.SizeToContent, "");
        }
        //-----------------------------------------------------------------
        private void OnContextMenuShowInheritance(object sender, EventArgs e)
        {
            // The name sent for ShowInheritance is Control.Name from the static GetComponentName,
            // not the mapping-service name, so a non-Control selection sends an empty string.
            IComponent primarySelection = (IComponent)SelectionService.PrimarySelection;
            if (primarySelection == null)
                return;
            String name = GetComponentName(primarySelection);
            Parent.OnContextMenuAction(EDotNetFormMenuAction.ShowInheritance, name);
        }
        //-----------------------------------------------------------------
        private void OnContextMenuControlException(object sender, EventArgs e)
        {
            // Only a primary selection of type __QUAROVIOPanel has an exception message to show;
            // any other selection ends here without calling the parent.
            IComponent primarySelection = (IComponent)SelectionService.PrimarySelection;
            if (primarySelection == null)
                return;

            DotNetCoreSupport.Common.Editor.__QUAROVIOPanel panel = primarySelection as DotNetCoreSupport.Common.Editor.__QUAROVIOPanel;
            if (panel == null)
                return;
            Parent.OnContextMenuAction(EDotNetFormMenuAction.ControlException, panel.ExceptionMessage);
        }
        //-----------------------------------------------------------------
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // The first selection change after a load is consumed here and the flag is cleared, so
            // every later change is handled normally.
            if (LoadRootSelection)
            {// in order to avoid unnecessary select the root component
                LoadRootSelection = false;
                return;
            }

            // Only components known to the name mapping service are collected; unnamed ones are
            // left out of the names but still counted in selected.Count, which is passed to the
            // parent.
            List<String> selectedCompNames = new List<string>();
            ICollection selected = SelectionService.GetSelectedComponents();
            foreach (object obj in selected)
            {
                IComponent icomponent = obj as IComponent;
                if (icomponent != null)
                {
                    String compName = GetComponentNameFromService(icomponent);
                    if (!String.IsNullOrEmpty(compName))
                        selectedCompNames.Add(compName);
                }
            }

            // If the names match the cached list, which SelectComponents fills before it selects,
            // the change came from the parent's own request and is not echoed back.
            if (IsSelectedComponents(selectedCompNames))
                return;
            // The cache is rebuilt only after the parent has been notified, holding exactly the
            // names just reported.
            ClearSelectedComponentList();

            String[] selArray = selectedCompNames.ToArray();
            Parent.OnSelectComponents(selArray, selected.Count);

            foreach (String selName in selectedCompNames)
            {
                AddSelectedComponent(selName);
            }
        }
        //-----------------------------------------------------------------
        private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // Changes without a component or a member (a whole-object change) are ignored.
            if (e.Component == null || e.Member == null)
                return;
            // Property is changed for inheritance( Hide )
            if (_updateCtrlPropForInheritance)
            {
                // This event was raised by the write-back below for an inherited control; clearing
                // the flag here lets the next real change through.
                _updateCtrlPropForInheritance = false;
                return;
            }
            //handle the scenario in Visual Studio .NET Form Designer problem when a control is moved from one container to another.
            if (_updateCtrlPropForParentChange)
            {
                // This event was raised by the Location restore that follows moving a control back
                // into its recorded parent.
                _updateCtrlPropForParentChange = false;
                return;
            }

            // The name comes from the mapping service; components it does not know are skipped
            // before the parent is asked.
            IComponent comp = e.Component as IComponent;
            IDotNetComponent dotComp = DotNetComponent.WrapComponent(comp);
            String compName = GetComponentNameFromService(comp);
            String propName = e.Member.Name;

            if (String.IsNullOrEmpty(compName))
                return;
            // The parent can veto further handling by returning false; then neither restoration
            // nor SetValueToPassolo happens.
            if (!Parent.OnComponentChanged(dotComp, compName, propName))
                return;

            // The member name is looked up again as a non-design-only property descriptor; if none
            // is found, the change is not forwarded.
            PropertyDescriptor propDesc = FindProperty(comp, propName);
            if (propDesc == null)
                return;

            // For an inherited control whose size or position is locked, the original value is
            // written back instead of forwarding the change. GetInheritedPropertyValue returns
            // null when the property may change, and the method then carries on.
            if (IsInheritedComponent(compName))
            {// We need to preserve the original property of inherited component
                Object origValue = GetInheritedPropertyValue(comp, compName, propDesc.Name);
                if (origValue != null)
                {
                    // The flag must be set before SetValue, because that write raises another
                    // ComponentChanged, which has to return early.
                    _updateCtrlPropForInheritance = true;
                    propDesc.SetValue(comp, origValue);
                    return;
                }
            }
            Object newValue = e.NewValue;
            Object oldValue = e.OldValue;

            // A Location change on a control whose current parent name differs from the one
            // recorded in InitControls means it was dragged into another container; it is put back
            // and its old location restored.
            if (propName.Equals("Location"))
            {
                Control parent = null;

                if (_dictParentCtrlInfos.TryGetValue(compName, out parent))
                {
                    //controls are not just moved from one container to another, they are also resized in parent.
                    if (parent != null && !((Control)comp).Parent.Name.Equals(parent.Name))
                    {
                        // Set before the reparent and the SetValue so the nested change
                        // notification is swallowed.
                        _updateCtrlPropForParentChange = true;
                        ((Control)comp).Parent = parent;
                        propDesc.SetValue(comp, oldValue);
                        return;
                    }
                }
            }

            // For splitter, we should not handle it
            if (propName.Equals("Size"))
            {
                // Size changes on a Splitter are not forwarded; only the exact Splitter type is
                // matched, not subclasses.
                if (IsControlSkipped(comp))
                    return;
            }

            // A null new value is not sent. Otherwise the value is converted to a
            // DotNetObjectValue and sent with the component's assembly-qualified type name.
            if (newValue != null)
            {
                string type_name = comp.GetType().AssemblyQualifiedName;
                DotNetObjectValue value = DotNetCoreFrameworkCommon.GetObjectValue(newValue, propName, false);
                Parent.SetValueToPassolo(compName, propName, value, type_name);
            }
        }
        //-----------------------------------------------------------------
        private bool IsControlSkipped(IComponent component)
        {
            // For splitter, we should not handle it
            var type = component.GetType();
            // Exact type comparison: a class derived from Splitter is not skipped.
            if (type == typeof(System.Windows.Forms.Splitter))
                return true;
            return false;
        }
        //-----------------------------------------------------------------
        private void OnComponentChanging(object sender, ComponentChangingEventArgs e)
        {
            // Only returns early for a null member; no work is done on the changing notification.
            if (e.Member == null)
                return;
        }
        //-----------------------------------------------------------------
        private Object GetInheritedPropertyValue(IComponent component, String componentName, String propertyName)
        {
            // The parent reports, as flags, whether this control already has its own size and
            // position. When both are present nothing is restored and null is returned.
            EDotNetHasPropertyFlags hasFlags = (EDotNetHasPropertyFlags)Parent.GetComponentHasSizeAndPosition(componentName);
            bool hasSize = (hasFlags & EDotNetHasPropertyFlags.Size) != 0;
            bool hasLoc = (hasFlags & EDotNetHasPropertyFlags.Position) != 0;
            if (hasSize && hasLoc)
                return null;
            // No property to keep original inherited value
            DotNetInheritedControlInfos infos = null;
            // Controls not recorded by InitControls as inherited have no snapshot, so null is
            // returned and the change goes through.
            if (!_dictInheritedCtrlInfos.TryGetValue(componentName, out infos))
                return null;

            Object value = null;
            // Width, Height, Size, ClientSize, Left, X, Top and Y are gated by the Size flag, and
            // Location only by the Position flag; for any other property name null is returned.
            // For example, with only Position set, a Width change returns infos.Width.
            switch (propertyName)
            {
                case "Width":
                    {
                        if (hasSize)
                            break;
                        value = infos.Width;
                    }
                    break;
                case "Height":
                    {
                        if (hasSize)
                            break;
                        value = infos.Height;
                    }
                    break;
                case "Size":
                case "ClientSize":
                    {
                        if (hasSize)
                            break;
                        // Size and ClientSize both restore from the same stored Width and Height,
                        // built into a new Size value.
                        value = new Size(infos.Width, infos.Height);
                    }
                    break;
                case "Left":
                case "X":
                    {
                        if (hasSize)
                            break;
                        value = infos.Left;
                    }
                    break;
                case "Top":
                case "Y":
                    {
                        if (hasSize)
                            break;
                        value = infos.Top;
                    }
                    break;
                case "Location":
                    {
                        if (hasLoc)
                            break;
                        // Location is rebuilt from the stored Left and Top into a Point.
                        value = new Point(infos.Left, infos.Top);
                    }
                    break;
                default:
                    break;
            }

            return value;
        }
        //-----------------------------------------------------------------
        private bool IsSelectedComponents(List<String> componentNames)
        {
            // Order-sensitive comparison: {a, b} against a cached {b, a} is not equal, so a
            // reorder counts as a new selection.
            return ListCurSelCtrlNames.SequenceEqual(componentNames);
        }
        //-----------------------------------------------------------------
        private void AddSelectedComponent(String componentName)
        {
            ListCurSelCtrlNames.Add(componentName);
        }
        //-----------------------------------------------------------------
        private void AddRangeSelectedComponents(List<String> componentNames)
        {
            ListCurSelCtrlNames.AddRange(componentNames);
        }
        //-----------------------------------------------------------------
        private void ClearSelectedComponentList()
        {
            ListCurSelCtrlNames.Clear();
        }
        //-----------------------------------------------------------------
        public String GetComponentNameFromService(IComponent component)
        {
            // Every component is wrapped before the lookup because the mapping service works on
            // IDotNetComponent; the result may be null or empty for unknown components.
            return ComponentNameMappingService.GetComponentName(DotNetComponent.WrapComponent(component));
        }
        //-----------------------------------------------------------------
        private Size GetClientSize(IComponent component)
        {
            // A null component or one without a ClientSize property yields (-1, -1). The
            // Set*PropertyValue helpers pass that through as the parent bound.
            if (component != null)
            {
                PropertyDescriptor prop = FindProperty(component, "ClientSize");
                if (prop != null)
                {
                    return (Size)prop.GetValue(component);
                }
            }
            return new Size(-1, -1);
        }
        //-----------------------------------------------------------------
        private bool GetRightToLeft(IComponent component)
        {
            // Only RightToLeft.Yes gives true; No and Inherit both give false because neither has
            // the Yes bit set.
            if (component != null)
            {
                PropertyDescriptor propRL = FindProperty(component, "RightToLeft");
                if (propRL != null)
                {
                    RightToLeft value = (RightToLeft)propRL.GetValue(component);
                    if ((value & RightToLeft.Yes) != 0)
                        return true;
                }
            }
            return false;
        }
        //-----------------------------------------------------------------
        public void InitControls()
        {
            // Must run after loading. It snapshots each named control's inheritance state and
            // parent, which OnComponentChanged later uses to restore inherited values and recorded
            // parents.
            DotNetInheritanceServiceImpl inheritanceService = GetInheritanceService() as DotNetInheritanceServiceImpl;
            foreach (IComponent component in this.ComponentContainer.Components)
            {
                // Each component is handled inside its own try, so one failure, such as a
                // duplicate name in the inherited dictionary, skips only that component.
                try
                {
                    Control ctrl = component as Control;
                    if (ctrl == null || String.IsNullOrEmpty(ctrl.Name))
                        continue;

                    InheritanceAttribute inheritAttr = inheritanceService.PGetInheritanceAttribute(component);
                    if (inheritAttr == InheritanceAttribute.Inherited)
                    {
                        // Adding a name twice throws and is swallowed by the catch below, so the
                        // first control recorded under a name wins.
                        _dictInheritedCtrlInfos.Add(ctrl.Name, new DotNetInheritedControlInfos(component));
                    }

                    // Both inherited and not-inherited controls record their parent; ContainsKey
                    // keeps the first parent seen for a name.
                    if ((inheritAttr == InheritanceAttribute.NotInherited) || (inheritAttr == InheritanceAttribute.Inherited))
                    {
                        if (!_dictParentCtrlInfos.ContainsKey(ctrl.Name))
                            _dictParentCtrlInfos.Add(ctrl.Name, ctrl.Parent);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        //-----------------------------------------------------------------
        private PropertyDescriptor FindProperty(IComponent component, String propertyName)
        {
            // Design-only properties are filtered out, and the name match is case-sensitive;
            // callers treat a null result as the property not existing.
            PropertyDescriptor propDesc = null;
            Attribute[] filters = new Attribute[] {
                new System.ComponentModel.DesignOnlyAttribute(false)
            };
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(component, filters);
            propDesc = props.Find(propertyName, false);
            return propDesc;
        }
        //-----------------------------------------------------------------
        public bool IsInheritedComponent(String componentName)
        {
            // True only for names recorded as inherited by InitControls; before that call it
            // returns false for every name.
            return _dictInheritedCtrlInfos.ContainsKey(componentName);
        }
        //-----------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // The parent is told first on both the disposing and finalizer paths. Events, services
            // and the container are released only when disposing is true, and the base class is
            // disposed last.
            Parent.OnDispose(disposing);
            if (disposing == true)
            {
                DetachEditorEvents();
                RemoveCustomServices();
                if (Container != null)
                    Container.Dispose();
            }
            base.Dispose(disposing);
        }
        //-----------------------------------------------------------------
        public string GetErrors()
        {
            // Each load error's message is appended with a trailing newline; with no errors the
            // result is an empty string.
            String errors = String.Empty;
            foreach (Exception error in this.LoadErrors)
            {
                errors += DotNetLog.GetExceptionMessage(error) + Environment.NewLine;
            }
            return errors;
        }
        //-----------------------------------------------------------------
        public IDotNetDesignerHost GetDesignerHost()
        {
            // A new wrapper is created on every call around the same underlying host.
            return new DotNetDesignerHost(GetRawDesignerHost());
        }
        //-----------------------------------------------------------------
        internal IDesignerHost GetRawDesignerHost()
        {
            // The host is taken from the surface's services; the as-cast yields null if the
            // service is missing.
            return GetService(typeof(IDesignerHost)) as IDesignerHost;
        }
        //-----------------------------------------------------------------
        public IDotNetInheritanceService GetInheritanceService()
        {
            return GetRawInheritanceService();
        }
        //-----------------------------------------------------------------
        internal DotNetInheritanceServiceImpl GetRawInheritanceService()
        {
            // The inheritance service is used only if it is the concrete
            // DotNetInheritanceServiceImpl; any other implementation gives null.
            return GetService(typeof(IInheritanceService)) as DotNetInheritanceServiceImpl;
        }
        //-----------------------------------------------------------------
        public void RefreshView()
        {
            ((Control)View).Refresh();
        }
        //-----------------------------------------------------------------
        private IComponent GetRootComponent()
        {
            // Assumes the host's root is a DotNetComponent; the unwrapped component may itself be
            // null, which SetFormReadonly checks and other callers do not.
            return (GetDesignerHost().GetRootComponent() as DotNetComponent).GetComponent();
        }
        //-----------------------------------------------------------------
        public DotNetObjectValue GetFormScale()
        {
            // The value starts as null and is set to a size only when the root has both
            // AutoScaleMode and AutoScaleDimensions and the mode includes the Font flag.
            DotNetObjectValue val = default(DotNetObjectValue);
            val.SetAsNull();

            IComponent rootComponent = GetRootComponent();
            PropertyDescriptor pdScaleMode = FindProperty(rootComponent, "AutoScaleMode");
            PropertyDescriptor pdScaleDim = FindProperty(rootComponent, "AutoScaleDimensions");
            if (pdScaleMode != null && pdScaleDim != null)
            {
                // Mode and dimensions are read through property descriptors, so a root type
                // without them leaves the result null instead of throwing.
                AutoScaleMode mode = (AutoScaleMode)pdScaleMode.GetValue(rootComponent);
                SizeF? sizeScale = (SizeF)pdScaleDim.GetValue(rootComponent);
                if (sizeScale.HasValue && ((mode & AutoScaleMode.Font) != 0))
                {// ===> PS-38986
                    val.SetAsSizeF(sizeScale.Value.Width, sizeScale.Value.Height);
                }
            }

            return val;
        }
        //-----------------------------------------------------------------
        public void SetRootClientSize(Int32 dx, Int32 dy)
        {
            // ClientSize is written through its descriptor, so the change service sees it and
            // OnComponentChanged runs for the root like for a user edit.
            IComponent rootComponent = GetRootComponent();
            PropertyDescriptor pdClientSize = FindProperty(rootComponent, "ClientSize");
            if (pdClientSize != null)
            {
                Object value = new Size(dx, dy);
                pdClientSize.SetValue(rootComponent, value);
            }
        }
        //-----------------------------------------------------------------
        /// <summary>
        /// This method mainly used in Pass.Master when FormObjIsSubclass is true
        /// All the component names will not be touched
        /// </summary>
        public void ResetControls()
        {
            // Each non-root component is passed to the parent through UpdateComponentProperties,
            // parents before their sited children; the name table keyed by component stops a
            // control reached through recursion from being handled again by the outer loop.
            IComponent rootComponent = GetRootComponent();
            IDesignerHost idh = GetRawDesignerHost();
            // Pre-sized to the component count, since at most one entry per component is stored.
            Hashtable nametable = new Hashtable(idh.Container.Components.Count);
            foreach (IComponent component in idh.Container.Components)
            {
                if (component == rootComponent)
                    continue;
                if (nametable.ContainsKey(component))
                    continue;
                ResetControl(nametable, idh, component);
            }
        }
        //-----------------------------------------------------------------
        private static String GetComponentName(IDesignerHost idh, IDotNetComponent component)
        {
            // Resolves the mapping service through the host instead of the field, which gives the
            // same result only while the service registered in InitCustomServices is in place.
            return (idh.GetService(typeof(IDotNetComponentNameMappingService)) as IDotNetComponentNameMappingService).GetComponentName(component);
        }
        //-----------------------------------------------------------------
        private void ResetControl(IDictionary nametable, IDesignerHost idh, IComponent component)
        {
            // A component with no mapped name is left out: it is not sent to the parent, not
            // marked in the table and its children are not visited through it.
            IDotNetComponent dotComponent = DotNetComponent.WrapComponent(component);
            String name = GetComponentName(idh, dotComponent);
            if (String.IsNullOrEmpty(name))
                return;
            Parent.UpdateComponentProperties(name, dotComponent);
            // Only sited components with a site name are marked as visited; an unsited component
            // can be reached again by the outer loop.
            if (component.Site != null)
            {
                if (component.Site.Name != null)
                    nametable[component] = component.Site.Name;
            }
            Control control = component as Control;
            if (control != null)
            {
                // Recursion follows child controls only when they are sited in the same container
                // as the host, so controls created internally by other controls are not touched.
                foreach (Control ctl in control.Controls)
                {
                    if (ctl.Site != null && ctl.Site.Container == idh.Container)
                        ResetControl(nametable, idh, ctl);
                }
            }
        }
        //-----------------------------------------------------------------
        public void SetComponentLocationAndSize(IDotNetComponent dotNetComponent, DotNetIntPair location, DotNetIntPair size)
        {
            // Size is written before Location so a position that depends on the new size is
            // applied last; each half is skipped when its pair is null.
            IComponent component = DotNetComponent.UnwrapComponent(dotNetComponent);
            Attribute[] filters = new Attribute[] {
                new System.ComponentModel.DesignOnlyAttribute(false)
            };
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(component, filters);
            if (!size.IsNull())
            {
                PropertyDescriptor pdSize = props.Find("Size", false);
                if (pdSize != null)
                {
                    Size value = new Size(size.X, size.Y);
                    pdSize.SetValue(component, value);
                }
            }
            if (!location.IsNull())
            {
                PropertyDescriptor pdLoc = props.Find("Location", false);
                if (pdLoc != null)
                {
                    Point pt = new Point(location.X, location.Y);
                    pdLoc.SetValue(component, pt);
                }
            }
        }
        //-----------------------------------------------------------------
        public void SetComponentText(IDotNetComponent dotNetComponent, string newText)
        {
            // The text is written only when the property exists, is writable, the new text is not
            // null and it differs from the current value, so no needless change event is raised.
            IComponent component = DotNetComponent.UnwrapComponent(dotNetComponent);
            PropertyDescriptor pd = FindProperty(component, "Text");
            if (pd != null && !pd.IsReadOnly)
            {
                string old = pd.GetValue(component) as string;
                if (newText != null && !newText.Equals(old))
                    pd.SetValue(component, newText);
            }
        }
        //-----------------------------------------------------------------
        public bool SetComponentFont(IDotNetComponent dotNetComponent, byte[] font)
        {
            // The byte array is parsed as a LOGFONT structure and turned into a Font; the method
            // returns true only when the property was actually replaced.
            IComponent component = DotNetComponent.UnwrapComponent(dotNetComponent);
            PropertyDescriptor pd = FindProperty(component, "Font");
            if (pd != null)
            {
                LOGFONT logFont = new LOGFONT(font);
                Font fontData = LOGFONT.CalcLogFont(logFont).GetFontData();
                // Equality with the current font avoids a write and a change event when the font
                // is the same.
                if (!fontData.Equals(pd.GetValue(component)))
                {
                    pd.SetValue(component, fontData);
                    return true;
                }
            }
            return false;
        }
        //-----------------------------------------------------------------
        public void ScaleRootComponent(float width, float height)
        {
            // Control.Scale multiplies position and size by the factors, for example (1.5, 1.5)
            // turns a 200x100 control into 300x150; the root is assumed to be a Control.
            IComponent rootComponent = GetRootComponent();
            SizeF scale = new SizeF(width, height);
            (rootComponent as Control).Scale(scale);
        }
        //-----------------------------------------------------------------
        public bool GetPrimarySelectionInfo(ref DotNetComponentInfo info)
        {
            // Returns false with info untouched when nothing is selected; otherwise fields whose
            // property is missing keep their previous values.
            IComponent primarySelection = (IComponent)SelectionService.PrimarySelection;
            if (primarySelection == null)
                return false;

            Type type = primarySelection.GetType();
            // Plain reflection is used here, not property descriptors, so these values are the raw
            // runtime properties of the control.
            PropertyInfo propInfo = type.GetProperty("Location");
            if (propInfo != null)
            {
                Point point = (Point)propInfo.GetValue(primarySelection, null);
                info.X = point.X;
                info.Y = point.Y;
            }
            // The root form reports ClientSize, any other component its outer Size.
            info.IsRootForm = IsRootFormComponent(primarySelection);
            if (info.IsRootForm)
                propInfo = type.GetProperty("ClientSize");
            else
                propInfo = type.GetProperty("Size");
            if (propInfo != null)
            {
                Size size = (Size)propInfo.GetValue(primarySelection, null);
                info.Dx = size.Width;
                info.Dy = size.Height;
            }

            // The name is Control.Name, or empty for a non-Control, not the mapping-service name.
            info.Name = GetComponentName(primarySelection);
            return true;
        }
        //-----------------------------------------------------------------
        public bool IsRootComponent(IDotNetComponent dotNetComponent)
        {
            // Unwraps and defers to the private overload, which compares exact types.
            IComponent component = DotNetComponent.UnwrapComponent(dotNetComponent);
            return IsRootComponent(component);
        }
        //-----------------------------------------------------------------
        private bool IsRootComponent(IComponent component)
        {
            Type type = component.GetType();
            // Only the exact QUAROVIOForm or UserControl types count as roots, not subclasses.
            if (type == typeof(QUAROVIOForm) || type == typeof(UserControl))
                return true;
            // Reached for every other type, including controls that are not roots.
            return false;
        }
        //-----------------------------------------------------------------
        private bool IsRootFormComponent(IComponent component)
        {
            // Narrower than IsRootComponent: a UserControl root is not a root form.
            Type type = component.GetType();
            if (type == typeof(QUAROVIOForm))
                return true;
            return false;
        }
        //-----------------------------------------------------------------
        public static string GetComponentName(IComponent component)
        {
            // Returns Control.Name, which may be empty; non-Control components give an empty
            // string.
            if (component is Control)
                return ((Control)component).Name;
            return string.Empty;
        }
        //-----------------------------------------------------------------
        public void SetFormReadonly(bool isReadOnly)
        {
            // Changes the ReadOnlyAttribute on the root's Location descriptor by writing its
            // private field through reflection.
            IComponent rootComponent = GetRootComponent();
            if (rootComponent == null)
                return;

            PropertyDescriptor propDesc = FindProperty(rootComponent, "Location");
            if (propDesc != null)
            {
                ReadOnlyAttribute ra = propDesc.Attributes[typeof(ReadOnlyAttribute)] as ReadOnlyAttribute;
                if (ra != null)
                {
                    Type typeRA = ra.GetType();
                    // Looks for the field by name first and falls back to the first non-public
                    // instance field of the attribute type.
                    FieldInfo fi = typeRA.GetField("isReadOnly", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (fi == null)
                    {
                        FieldInfo[] fields = typeRA.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                        if (fields != null && fields.Length > 0)
                        {
                            fi = fields[0];
                        }
                    }

                    fi.SetValue(ra, isReadOnly, BindingFlags.NonPublic | BindingFlags.Instance, null, null);
                }
            }
        }
        //-----------------------------------------------------------------
        public void PerformSave()
        {
            // Saving is delegated to DotNetDesignerSave, which is given this surface and then
            // reads from the raw designer host.
            DotNetDesignerSave save = new DotNetDesignerSave(this);
            save.SaveData(GetRawDesignerHost());
        }
        //-----------------------------------------------------------------
        public IDotNetComponent[] GetSelectedComponents()
        {
            // The array is filled in the order the selection service enumerates the components,
            // each one wrapped.
            ICollection selected = SelectionService.GetSelectedComponents();
            IDotNetComponent[] result = new IDotNetComponent[selected.Count];
            int e = 0;
            foreach (IComponent obj in selected)
            {
                result[e] = DotNetComponent.WrapComponent(obj);
                ++e;
            }

            return result;
        }
        //-----------------------------------------------------------------
        public void SetComponentPropertyValue(IDotNetComponent dotNetComponent, string name, int value, bool addValue)
        {
            // Only Left, Top, Width and Height are handled; any other name is ignored. With
            // addValue true the value is added as an offset, as the arrow-key handlers do.
            IComponent component = DotNetComponent.UnwrapComponent(dotNetComponent);
            switch (name)
            {
                case "Left":
                    SetLeftPropertyValue(component, value, addValue);
                    break;
                case "Top":
                    SetTopPropertyValue(component, value, addValue);
                    break;
                case "Width":
                    SetWidthPropertyValue(component, value, addValue);
                    break;
                case "Height":
                    SetHeightPropertyValue(component, value, addValue);
                    break;
                default:
                    break;
            }
        }
        //-----------------------------------------------------------------
        private void SetLeftPropertyValue(IComponent component, int value, bool addValue = false)
        {
            // The root's client width is passed as the bound for the new position; it is (-1, -1)
            // when the root has no ClientSize.
            int parentWidth = GetClientSize(GetRootComponent()).Width;
            DotNetComponent.SetLeftPropertyValue(component, value, addValue, parentWidth);
        }
        //-----------------------------------------------------------------
        private void SetTopPropertyValue(IComponent component, int value, bool addValue = false)
        {
            int parentHeight = GetClientSize(GetRootComponent()).Height;
            DotNetComponent.SetTopPropertyValue(component, value, addValue, parentHeight);
        }
        //-----------------------------------------------------------------
        private void SetWidthPropertyValue(IComponent component, int value, bool addValue = false)
        {
            int parentWidth = GetClientSize(GetRootComponent()).Width;
            // The root flag is passed so the helper can treat the root differently when setting
            // the width.
            DotNetComponent.SetWidthPropertyValue(component, value, addValue, parentWidth, IsRootComponent(component));
        }
        //-----------------------------------------------------------------
        private void SetHeightPropertyValue(IComponent component, int value, bool addValue = false)
        {
            int parentHeight = GetClientSize(GetRootComponent()).Height;
            DotNetComponent.SetHeightPropertyValue(component, value, addValue, parentHeight, IsRootComponent(component));
        }
        //-----------------------------------------------------------------
        private bool GetWidthPropertyValue(IComponent component, ref Int32 widthValue)
        {
            // Returns the helper's success flag; on failure widthValue keeps what the caller put
            // in.
            return DotNetComponent.GetWidthPropertyValue(component, ref widthValue);
        }
        //-----------------------------------------------------------------
        public void MakeLeftAlignment(bool rootComponentBiDi)
        {
            // Alignment needs the primary selection and at least one other control; fewer than two
            // selected means nothing to do.
            ICollection selected = SelectionService.GetSelectedComponents();
            if (selected.Count < 2)
                return;
            IComponent primarySelection = SelectionService.PrimarySelection as IComponent;
            if (primarySelection == null)
                return;

            Type type = primarySelection.GetType();
            PropertyInfo propInfo = type.GetProperty("Left");
            if (propInfo == null)
                return;

            // Without BiDi the shared edge is the primary's Left. With BiDi it is the primary's
            // right edge, so each other control is placed so its right edge lines up. For example,
            // primary Left 100 and Width 60 give 160, and a 40-wide control is put at 120.
            Int32 valueLeft = (Int32)propInfo.GetValue(primarySelection, null);

            if (rootComponentBiDi)
            {
                propInfo = type.GetProperty("Width");
                if (propInfo == null)
                    return;

                valueLeft += (Int32)propInfo.GetValue(primarySelection, null);
            }

            // The primary selection is the reference and is never moved.
            foreach (IComponent component in selected)
            {
                if (component == primarySelection)
                    continue;
                if (!rootComponentBiDi)
                {
                    SetLeftPropertyValue(component, valueLeft);
                }
                else
                {
                    Int32 width = 0;
                    if (GetWidthPropertyValue(component, ref width))
                    {
                        SetLeftPropertyValue(component, valueLeft - width);
                    }
                }
            }
        }
        //-----------------------------------------------------------------
        public void MakeRightAlignment(bool rootComponentBiDi)
        {
            ICollection selected = SelectionService.GetSelectedComponents();
            if (selected.Count < 2)
                return;
            IComponent primarySelection = SelectionService.PrimarySelection as IComponent;
            if (primarySelection == null)
                return;

            Type type = primarySelection.GetType();
            PropertyInfo propInfo = type.GetProperty("Left");
            if (propInfo == null)
                return;

            // Mirror of MakeLeftAlignment: without BiDi the target is the primary's right edge
            // (Left+Width) and each control gets Left = edge - own width; with BiDi each control's
            // Left is set to the primary's Left.
            Int32 valueLeft = (Int32)propInfo.GetValue(primarySelection, null);
            if (!rootComponentBiDi)
            {
                propInfo = type.GetProperty("Width");
                if (propInfo == null)
                    return;
                valueLeft += (Int32)propInfo.GetValue(primarySelection, null);
            }

            foreach (IComponent component in selected)
            {
                if (component == primarySelection)
                    continue;
                if (!rootComponentBiDi)
                {
                    Int32 width = 0;
                    if (GetWidthPropertyValue(component, ref width))
                    {
                        SetLeftPropertyValue(component, valueLeft - width);
                    }
                }
                else
                {
                    SetLeftPropertyValue(component, valueLeft);
                }
            }
        }
        //-----------------------------------------------------------------
        public void MakeHorizCenterAlignment(bool rootComponentBiDi)
        {
            ICollection selected = SelectionService.GetSelectedComponents();
            if (selected.Count < 2)
                return;
            IComponent primarySelection = SelectionService.PrimarySelection as IComponent;
            if (primarySelection == null)
                return;

            // The center comes from serialized Left/Location and Width/Size of the primary; if
            // either cannot be found the command does nothing.
            int? left = null;
            int? width = null;
            if (!GetLeftAndWidthPropertyValue(primarySelection, ref left, ref width))
                return;

            // Integer halves are used. For example, Left 100 and Width 51 give center 125, and a
            // 30-wide control gets Left 125-15 = 110.
            int center = left.Value + (width.Value / 2);
            foreach (IComponent component in selected)
            {
                if (component == primarySelection)
                    continue;
                Int32 compWidth = 0;
                if (GetWidthPropertyValue(component, ref compWidth))
                {
                    SetLeftPropertyValue(component, center - (compWidth / 2));
                }
            }
        }
        //-----------------------------------------------------------------
        private bool GetLeftAndWidthPropertyValue(IComponent component,
                                                  ref int? left,
                                                  ref int? width)
        {
            // Only writable properties whose ShouldSerializeValue is true are considered, so a
            // value still at its default is not seen. A later match overwrites an earlier one, for
            // example Size after Width.
            PropertyDescriptorCollection propColl = DotNetComponent.GetProperties(component);
            foreach (PropertyDescriptor pd in propColl)
            {
                if (!pd.IsReadOnly && pd.ShouldSerializeValue(component))
                {
                    Object value = pd.GetValue(component);
                    if (pd.Name.Equals("Width"))
                    {
                        width = (Int32)value;
                    }
                    else if (pd.Name.Equals("Size"))
                    {
                        width = ((Size)value).Width;
                    }
                    else if (pd.Name.Equals("X") || pd.Name.Equals("Left"))
                    {
                        left = (Int32)value;
                    }
                    else if (pd.Name.Equals("Location"))
                    {
                        left = ((Point)value).X;
                    }

                    if (left != null && width != null)
                        break;
                }
            }

            if (left != null && width != null)
                return true;
            return false;
        }
        //-----------------------------------------------------------------
        public void MakeTopAlignment(bool rootComponentBiDi)
        {
            ICollection selected = SelectionService.GetSelectedComponents();
            if (selected.Count < 2)
                return;
            IComponent primarySelection = SelectionService.PrimarySelection as IComponent;
            if (primarySelection == null)
                return;

            // The primary's top comes from the first serialized writable Y, Top or Location
            // property found; with none the command stops.
            int? valueTop = null;

            PropertyDescriptorCollection propColl = DotNetComponent.GetProperties(primarySelection);
            foreach (PropertyDescriptor pd in propColl)
            {
                if (!pd.IsReadOnly && pd.ShouldSerializeValue(primarySelection))
                {
                    if (pd.Name.Equals("Y") || pd.Name.Equals("Top"))
                    {
                        valueTop = (Int32)pd.GetValue(primarySelection);
                        break;
                    }
                    else if (pd.Name.Equals("Location"))
                    {
                        Point pt = (Point)pd.GetValue(primarySelection);
                        valueTop = pt.Y;
                        break;
                    }
                }
            }
            if (!valueTop.HasValue)
                return;

            foreach (IComponent component in selected)
            {
                if (component == primarySelection)
                    continue;
                SetTopPropertyValue(component, valueTop.Value);
            }
        }
        //-----------------------------------------------------------------
        public void MakeBottomAlignment(bool rootComponentBiDi)
        {
            ICollection selected = SelectionService.GetSelectedComponents();
            if (selected.Count < 2)
                return;
            IComponent primarySelection = SelectionService.PrimarySelection as IComponent;
            if (primarySelection == null)
                return;

            int? top = null;
            int? height = null;
            if (!GetTopAndHeightPropertyValue(primarySelection, ref top, ref height))
                return;

            // Bottom edge of the primary. For example, Top 40 and Height 25 give 65, so a 20-tall
            // control gets Top 45.
            int bottom = top.Value + height.Value;

            foreach (IComponent component in selected)
            {
                if (component == primarySelection)
                    continue;
                int? compHeight = null;
                if (GetHeightPropertyValue(component, ref compHeight))
                {
                    SetTopPropertyValue(component, bottom - compHeight.Value);
                }
            }
        }
        //-----------------------------------------------------------------
        public void MakeVertCenterAlignment(bool rootComponentBiDi)
        {
            ICollection selected = SelectionService.GetSelectedComponents();
            if (selected.Count < 2)
                return;
            IComponent primarySelection = SelectionService.PrimarySelection as IComponent;
            if (primarySelection == null)
                return;

            int? top = null;
            int? height = null;
            if (!GetTopAndHeightPropertyValue(primarySelection, ref top, ref height))
                return;

            // Integer center, for example Top 40 and Height 25 give 52, so a 10-tall control gets
            // Top 47.
            int center = top.Value + (height.Value / 2);
            foreach (IComponent component in selected)
            {
                if (component == primarySelection)
                    continue;
                int? compHeight = null;
                if (GetHeightPropertyValue(component, ref compHeight))
                {
                    SetTopPropertyValue(component, center - (compHeight.Value / 2));
                }
            }
        }
        //-----------------------------------------------------------------
        public void MakeSameWidth()
        {
            // For multiple selection:
            // Control Location:
            //                            ( alignment to primary selection 
            // Left, Right, Center -->     left, right, horizontally centered )
            // Control size adjustments:
            //                            ( making all selected control 
            // Same Width, Height, Size -->  have the same width, height, or size )

            ICollection selected = SelectionService.GetSelectedComponents();
            // Every other selected control gets the primary's width through SetWidthPropertyValue,
            // bounded by the root's client width.
            if (selected.Count < 2)
                return;
            IComponent primarySelection = SelectionService.PrimarySelection as IComponent;
            if (primarySelection == null)
                return;

            Int32 primaryWidth = 0;
            if (!GetWidthPropertyValue(primarySelection, ref primaryWidth))
                return;

            foreach (IComponent component in selected)
            {
                if (component == primarySelection)
                    continue;
                SetWidthPropertyValue(component, primaryWidth);
            }
        }
        //-----------------------------------------------------------------
        public void MakeSameHeight()
        {
            // For multiple selection:
            // Control Location:
            //                            ( alignment to primary selection 
            // Left, Right, Center -->     left, right, horizontally centered )
            // Control size adjustments:
            //                            ( making all selected control 
            // Same Width, Height, Size -->  have the same width, height, or size )

            ICollection selected = SelectionService.GetSelectedComponents();
            if (selected.Count < 2)
                return;
            IComponent primarySelection = SelectionService.PrimarySelection as IComponent;
            if (primarySelection == null)
                return;

            int? primaryHeight = null;
            // Heights are set through SetHeightPropertyValue, bounded by the root's client height.
            if (!GetHeightPropertyValue(primarySelection, ref primaryHeight))
                return;

            foreach (IComponent component in selected)
            {
                if (component == primarySelection)
                    continue;

                SetHeightPropertyValue(component, primaryHeight.Value);
            }
        }
        //-----------------------------------------------------------------
        public void MakeSameSize()
        {
            // For multiple selection:
            // Control Location:
            //                            ( alignment to primary selection 
            // Left, Right, Center -->     left, right, horizontally centered )
            // Control size adjustments:
            //                            ( making all selected control 
            // Same Width, Height, Size -->  have the same width, height, or size )

            ICollection selected = SelectionService.GetSelectedComponents();
            if (selected.Count < 2)
                return;
            IComponent primarySelection = SelectionService.PrimarySelection as IComponent;
            if (primarySelection == null)
                return;

            int? primaryWidth = null;
            int? primaryHeight = null;
            // Find primary selection's width and height first
            PropertyDescriptorCollection propColl = DotNetComponent.GetProperties(primarySelection);
            // Width and Height may come from separate properties or both from Size; the loop stops
            // once both are known.
            foreach (PropertyDescriptor pd in propColl)
            {
                if (!pd.IsReadOnly && pd.ShouldSerializeValue(primarySelection))
                {
                    if (pd.Name.Equals("Width"))
                        primaryWidth = (Int32)pd.GetValue(primarySelection);
                    else if (pd.Name.Equals("Height"))
                        primaryHeight = (Int32)pd.GetValue(primarySelection);
                    else if (pd.Name.Equals("Size"))
                    {
                        Size size = (Size)pd.GetValue(primarySelection);
                        primaryWidth = size.Width;
                        primaryHeight = size.Height;
                    }

                    if (primaryWidth != null && primaryHeight != null)
                        break;
                }
            }
            // Without both dimensions nothing is changed.
            if (primaryWidth == null || primaryHeight == null)
                return;

            foreach (IComponent component in selected)
            {
                if (component == primarySelection)
                    continue;
                PropertyDescriptorCollection propertyColl = DotNetComponent.GetProperties(component);
                foreach (PropertyDescriptor pd in propertyColl)
                {
                    // Each other control gets every matching writable, serialized Width, Height or
                    // Size property set, so a control may be written more than once.
                    if (!pd.IsReadOnly && pd.ShouldSerializeValue(component))
                    {
                        if (pd.Name.Equals("Width"))
                            pd.SetValue(component, primaryWidth.Value);
                        else if (pd.Name.Equals("Height"))
                            pd.SetValue(component, primaryHeight.Value);
                        else if (pd.Name.Equals("Size"))
                        {
                            Size size = new Size(primaryWidth.Value, primaryHeight.Value);
                            pd.SetValue(component, size);
                        }
                    }
                }
            }
        }
        //-----------------------------------------------------------------
        private bool GetTopAndHeightPropertyValue(IComponent component,
                                                  ref int? top,
                                                  ref int? height)
        {
            // Like GetLeftAndWidthPropertyValue, but for Top/Y/Location and Height/Size; true only
            // when both values were found.
            PropertyDescriptorCollection propColl = DotNetComponent.GetProperties(component);
            foreach (PropertyDescriptor pd in propColl)
            {
                if (!pd.IsReadOnly && pd.ShouldSerializeValue(component))
                {
                    if (pd.Name.Equals("Height"))
                    {
                        height = (Int32)pd.GetValue(component);
                    }
                    else if (pd.Name.Equals("Size"))
                    {
                        Size size = (Size)pd.GetValue(component);
                        height = size.Height;
                    }
                    else if (pd.Name.Equals("Y") || pd.Name.Equals("Top"))
                    {
                        top = (Int32)pd.GetValue(component);
                    }
                    else if (pd.Name.Equals("Location"))
                    {
                        Point point = (Point)pd.GetValue(component);
                        top = point.Y;
                    }

                    if (top != null && height != null)
                        break;
                }
            }

            if (top != null && height != null)
                return true;
            return false;
        }
        //-----------------------------------------------------------------
        private bool GetHeightPropertyValue(IComponent component,
                                            ref int? height)
        {
            // Returns at the first serialized writable Height or Size, so which one wins depends
            // on descriptor order.
            PropertyDescriptorCollection propColl = DotNetComponent.GetProperties(component);
            foreach (PropertyDescriptor pd in propColl)
            {
                if (!pd.IsReadOnly && pd.ShouldSerializeValue(component))
                {
                    if (pd.Name.Equals("Height"))
                    {
                        height = (Int32)pd.GetValue(component);
                        return true;
                    }
                    else if (pd.Name.Equals("Size"))
                    {
                        Size size = (Size)pd.GetValue(component);
                        height = size.Height;
                        return true;
                    }
                }
            }

            return false;
        }
        //-----------------------------------------------------------------
        public void MakeEvenAcrossSpace()
        {
            ICollection selected = SelectionService.GetSelectedComponents();
            int countSelection = selected.Count;
            // Even spacing needs at least three controls, since the two outermost controls stay
            // fixed and define the span.
            if (countSelection < 3)
                return;
            IComponent primarySelection = SelectionService.PrimarySelection as IComponent;
            if (primarySelection == null)
                return;

            // Controls are moved only if they still fit within the root's client width after
            // moving.
            int rootWidth = GetClientSize(GetRootComponent()).Width;

            List<DotNetEvenSpaceHelper> listHelper = new List<DotNetEvenSpaceHelper>(countSelection);
            foreach (IComponent component in selected)
            {
                listHelper.Add(new DotNetEvenSpaceHelper(component, true));
            }

            // Sort by left
            listHelper.Sort(SortByLeftOrTopValue);

            // The span runs from the leftmost Left to the right edge of the control with the
            // largest Left. The free space is split into equal integer gaps. For example, Lefts
            // 10, 50, 200 and widths 20, 30, 40 give (240-10-90)/2 = 70, so the middle control
            // goes to 100 and the last stays at 200.
            int mostRightValue = listHelper[countSelection - 1].PropLeftOrTop + listHelper[countSelection - 1].PropWidthOrHeight;

            int mostLeftValue = listHelper[0].PropLeftOrTop;

            int totalWidth = 0;
            foreach (DotNetEvenSpaceHelper hp in listHelper)
            {
                totalWidth += hp.PropWidthOrHeight;
            }

            int space = (mostRightValue - mostLeftValue - totalWidth) / (countSelection - 1);
            int xPrev = mostLeftValue;
            for (int i = 1; i < countSelection; ++i)
            {
                // Positions build on the previous control's computed position plus its width, so a
                // control skipped by the bound check still moves the ones after it.
                xPrev += listHelper[i - 1].PropWidthOrHeight + space;
                if (xPrev + listHelper[i].PropWidthOrHeight <= rootWidth)
                {
                    listHelper[i].SetComponentValue(xPrev);
                }
            }
        }
        //-----------------------------------------------------------------
        public void MakeEvenDownSpace()
        {
            ICollection selected = SelectionService.GetSelectedComponents();
            int countSelection = selected.Count;
            // Same rules as MakeEvenAcrossSpace, but vertical: tops, heights and the root's client
            // height; the primary selection is not needed here.
            if (countSelection < 3)
                return;

            int rootHeight = GetClientSize(GetRootComponent()).Height;

            List<DotNetEvenSpaceHelper> listHelper = new List<DotNetEvenSpaceHelper>(countSelection);
            foreach (IComponent component in selected)
            {
                listHelper.Add(new DotNetEvenSpaceHelper(component, false));
            }

            // Sort by top
            listHelper.Sort(SortByLeftOrTopValue);

            int mostBottomValue = listHelper[countSelection - 1].PropLeftOrTop + listHelper[countSelection - 1].PropWidthOrHeight;

            int mostTopValue = listHelper[0].PropLeftOrTop;

            int totalHeight = 0;
            foreach (DotNetEvenSpaceHelper hp in listHelper)
            {
                totalHeight += hp.PropWidthOrHeight;
            }

            // Example: Tops 0, 30, 100 and heights 10, 10, 20 give (120-0-40)/2 = 40, so the
            // middle control goes to 50 and the last stays at 100.
            int space = (mostBottomValue - mostTopValue - totalHeight) / (countSelection - 1);
            int yPrev = mostTopValue;
            for (int i = 1; i < countSelection; ++i)
            {
                yPrev += listHelper[i - 1].PropWidthOrHeight + space;
                if (yPrev + listHelper[i].PropWidthOrHeight <= rootHeight)
                {
                    listHelper[i].SetComponentValue(yPrev);
                }
            }
        }
        //-----------------------------------------------------------------
        private int SortByLeftOrTopValue(DotNetEvenSpaceHelper object1, DotNetEvenSpaceHelper object2)
        {
            // Ascending order by the leading coordinate; used by both even-spacing methods.
            return object1.PropLeftOrTop.CompareTo(object2.PropLeftOrTop);
        }
        //-----------------------------------------------------------------
        public void MakeSizeToContent()
        {
            // Controls with empty text or AutoSize set are skipped. For the rest an optimum size
            // is computed and applied only if it is larger in at least one dimension.
            ICollection selectedComps = SelectionService.GetSelectedComponents();
            foreach (IComponent component in selectedComps)
            {
                Control control = component as Control;
                if (control == null || control.Text.Length == 0)
                    continue;
                PropertyDescriptor pdAutoSize = FindProperty(component, "AutoSize");
                if ((pdAutoSize != null) && (Boolean)pdAutoSize.GetValue(component))
                    continue; //control adjusts itself
                else
                {
                    DotNetCheckControlSize autoSize = new DotNetCheckControlSize(control);
                    Size newSize = new Size(0, 0);
                    if (autoSize.GetOptimumCtrlSize(ref newSize))
                    {
                        PropertyDescriptor pdSize = FindProperty(component, "Size");
                        if (pdSize != null)
                        {
                            Size curSize = (Size)pdSize.GetValue(component);
                            // A result that is wider but shorter still replaces both dimensions,
                            // so the height can shrink. For example, current 80x30 and optimum
                            // 100x20 give 100x20.
                            if (newSize.Width > curSize.Width
                                || newSize.Height > curSize.Height)
                            {
                                pdSize.SetValue(component, newSize);

                                // The new size is sent to the parent directly, using the same
                                // conversion as OnComponentChanged.
                                String compName = GetComponentNameFromService(component);
                                if (!String.IsNullOrEmpty(compName))
                                {
                                    string type_name = component.GetType().AssemblyQualifiedName;
                                    DotNetObjectValue value = DotNetCoreFrameworkCommon.GetObjectValue(newSize, "Size", false);
                                    Parent.SetValueToPassolo(compName, "Size", value, type_name);
                                }
                            }
                        }
                    }
                }
            }
        }
        //-----------------------------------------------------------------
        public void MoveComponentsPosition(int key, bool rootComponentBiDi)
        {
            // Keyboard nudges apply only while the designer view has focus.
            if (!((Control)View).Focused)
                return;

            // Each arrow key moves by one pixel. With BiDi the horizontal direction is mirrored:
            // Left adds +1 and Right adds -1. Up and Down are not mirrored.
            int leftOffset = 1;
            ICollection selection = SelectionService.GetSelectedComponents();
            foreach (IComponent component in selection)
            {
                if (key == (int)Keys.Left)
                {
                    if (!rootComponentBiDi)
                        leftOffset = -1;
                    SetLeftPropertyValue(component, leftOffset, true);
                }
                else if (key == (int)Keys.Up)
                {
                    SetTopPropertyValue(component, -1, true);
                }
                else if (key == (int)Keys.Right)
                {
                    if (rootComponentBiDi)
                        leftOffset = -1;
                    SetLeftPropertyValue(component, leftOffset, true);
                }
                else if (key == (int)Keys.Down)
                {
                    SetTopPropertyValue(component, 1, true);
                }
            }
        }
        //-----------------------------------------------------------------
        public void ChangeComponentsSize(int key, bool rootComponentBiDi)
        {
            // Same key mapping as MoveComponentsPosition, but Width and Height change instead of
            // Left and Top; with BiDi, Left grows the width and Right shrinks it.
            if (!((Control)View).Focused)
                return;

            int widthOffset = 1;
            ICollection selection = SelectionService.GetSelectedComponents();
            foreach (IComponent component in selection)
            {
                if (key == (int)Keys.Left)
                {
                    if (!rootComponentBiDi)
                        widthOffset = -1;
                    SetWidthPropertyValue(component, widthOffset, true);
                }
                else if (key == (int)Keys.Up)
                {
                    SetHeightPropertyValue(component, -1, true);
                }
                else if (key == (int)Keys.Right)
                {
                    if (rootComponentBiDi)
                        widthOffset = -1;
                    SetWidthPropertyValue(component, widthOffset, true);
                }
                else if (key == (int)Keys.Down)
                {
                    SetHeightPropertyValue(component, 1, true);
                }
            }
        }
        //-----------------------------------------------------------------
        public void SelectComponent(IComponent component)
        {
            // Null is ignored; otherwise the component replaces the selection as if clicked, which
            // raises SelectionChanged and reports it to the parent.
            if (component == null)
                return;
            List<IComponent> selectedComponents = new List<IComponent>(1);
            selectedComponents.Add(component);
            SelectionService.SetSelectedComponents(
                 selectedComponents, SelectionTypes.Click);
        }
        //-----------------------------------------------------------------
        public Boolean SelectComponents(String[] componentNamesArray)
        {
            // Returns false without touching the selection when the names match the cache.
            List<String> componentNames = componentNamesArray.ToList<String>();
            if (IsSelectedComponents(componentNames))
                return false;
            // Parent controls need to be selected before child controls are selected, otherwise SetSelectedComponents will return these child controls
            List<IComponent> selectedComponents = new List<IComponent>();
            // Names with no mapped component are dropped from the selection but kept in the cache
            // stored below.
            foreach (String name in componentNames)
            {
                IDotNetComponent comp = ComponentNameMappingService.GetComponent(name);
                if (comp != null)
                {
                    IComponent component = DotNetComponent.UnwrapComponent(comp);
                    if (component != null)
                    {
                        SelectParentControl(component);
                        selectedComponents.Add(component);
                    }
                }
            }

            // The cache is set before SetSelectedComponents, so the SelectionChanged it raises
            // compares equal and is not echoed back; true means a new selection was applied.
            if (selectedComponents.Count > 0)
            {
                ClearSelectedComponentList();
                AddRangeSelectedComponents(componentNames);
                SelectionService.SetSelectedComponents(selectedComponents, SelectionTypes.Replace);
                return true;
            }
            return false;
        }
        //-----------------------------------------------------------------
        private void SelectParentControl(IComponent component)
        {
            // Roots, controls directly on the root and non-Control components need no ancestor
            // selection.
            if (IsRootComponent(component))
                return;

            Control ctrl = component as Control;
            if (ctrl != null)
            {
                Control parent = ctrl.Parent;
                if (parent == null || IsRootComponent(parent))
                    return;

                // Stops if a selected control is the parent, shares this control's parent or is a
                // child of this control. All comparisons go by Name, not reference.
                foreach (Object obj in SelectionService.GetSelectedComponents())
                {
                    Control ctrlSelected = obj as Control;
                    if (ctrlSelected != null)
                    {
                        if (ctrlSelected.Name == parent.Name)
                            return;

                        if (ctrlSelected.Parent != null)
                        {
                            if (ctrlSelected.Parent.Name == parent.Name)
                            {
                                return;
                            }
                            if (ctrlSelected.Parent.Name == ctrl.Name)
                                return;
                        }
                    }
                }

                // Starts from the grandparent and selects each ancestor in turn with Replace, up
                // to but stopping at a root. This leaves the topmost non-root ancestor selected
                // before the caller's final selection is applied.
                parent = parent.Parent;
                if (parent == null || IsRootComponent(parent))
                    return;

                while (parent != null)
                {
                    List<IComponent> selectedComponent = new List<IComponent>();
                    selectedComponent.Add(parent);
                    SelectionService.SetSelectedComponents(selectedComponent, SelectionTypes.Replace);

                    if (IsRootComponent(parent))
                        break;
                    parent = parent.Parent;
                }
            }
        }
        //-----------------------------------------------------------------
        public void ResetDialogPosition(bool rootHasSize)
        {
            // With rootHasSize the root's ClientSize is reset under the name "$this"; then every
            // named non-root control gets Size (unless skipped) and then Location.
            IComponent rootComponent = GetRootComponent();
            if (rootHasSize)
            {
                SetComponentDimension(rootComponent, "$this", "ClientSize");
            }
            foreach (IComponent component in ComponentContainer.Components)
            {
                if (component == rootComponent)
                    continue;
                Control ctrl = component as Control;
                if (ctrl == null || String.IsNullOrEmpty(ctrl.Name))
                    continue;

                if (!SkipSettingSize(ctrl))
                    SetComponentDimension(component, ctrl.Name, "Size");
                SetComponentDimension(component, ctrl.Name, "Location");
            }
        }
        public void ResetControlsPosition(bool rootHasSize)
        {
            // Same reset as ResetDialogPosition but only for the current selection; the root is
            // handled only when it is selected and rootHasSize is true.
            ICollection selectedComps = SelectionService.GetSelectedComponents();
            IComponent rootComponent = GetRootComponent();
            foreach (IComponent component in selectedComps)
            {
                if (component == rootComponent && rootHasSize)
                {
                    SetComponentDimension(rootComponent, "$this", "ClientSize");
                    continue;
                }
                Control ctrl = component as Control;
                if (ctrl == null || String.IsNullOrEmpty(ctrl.Name))
                    continue;

                if (!SkipSettingSize(ctrl))
                    SetComponentDimension(component, ctrl.Name, "Size");
                SetComponentDimension(component, ctrl.Name, "Location");
            }
        }

        private bool SkipSettingSize(Control control)
        {
            // True for AutoSize controls whose type is Label or a type that Label derives from.
            return (control.AutoSize && control.GetType().IsAssignableFrom(typeof(Label)));
        }
        //-----------------------------------------------------------------
        private void SetComponentDimension(IComponent component, string controlName, string propName)
        {
            // The current value is converted, the parent may replace it with the original scaled
            // value, and it is written back only when the parent returns true.
            PropertyDescriptor prop = FindProperty(component, propName);
            if (prop == null)
                return;

            DotNetObjectValue value = DotNetCoreFrameworkCommon.GetObjectValue(prop.GetValue(component), propName, false);
            if (Parent.GetOriginalScaledDimension(controlName, ref value, propName))
            {
                Object newValue = DotNetCoreFrameworkCommon.GetValueObject(value);
                prop.SetValue(component, newValue);
            }
        }
        //-----------------------------------------------------------------
        /// <summary>
        /// Flip the control area if PS is Right-to-Left.
        /// Used after loading controls or during changing form (component or root) size.
        /// </summary>
        /// <param name="baseComponent">The root is the form you use</param>
        public void FlipComponent(IDotNetComponent baseComponent, bool formIsFlipped, bool isForm, bool setValueToPassolo)
        {
            // The base control's RightToLeft properties are toggled under the name "$this" without
            // moving it. For a form, direct children are toggled in place and deeper levels are
            // mirrored; otherwise every child is mirrored within the base's client width.
            IComponent _baseComponent = DotNetComponent.UnwrapComponent(baseComponent);
            Control ctl = _baseComponent as Control;
            ChangeProperties(ctl, formIsFlipped, false, 0, "$this");

            foreach (Control chctl in ctl.Controls)
            {
                if (isForm)
                    ParseFlip1(chctl, formIsFlipped);
                else
                    ParseFlip2(chctl, formIsFlipped, ctl.ClientSize.Width);

                // Each direct child's resulting Location is reported to the parent when asked;
                // deeper descendants are not reported here.
                if (setValueToPassolo)
                {
                    string type_name = chctl.GetType().AssemblyQualifiedName;
                    DotNetObjectValue value = DotNetCoreFrameworkCommon.GetObjectValue(chctl.Location, "Location", false);
                    Parent.SetValueToPassolo(chctl.Name, "Location", value, type_name);
                }
            }
        }
        //-----------------------------------------------------------------
        /// <summary>
        /// For Changing the anchor and location properties of components in the major and minor form
        /// </summary>
        private void ChangeProperties(Control ctl, bool formIsFlipped, bool changelocation, int parentwidth, string ctlName)
        {
            // Unnamed controls are not changed at all, and their children are still visited by the
            // callers.
            if (String.IsNullOrEmpty(ctl.Name))
                return;

            if (ctlName == null)
                ctlName = GetComponentName(ctl);

            string[] skipPropTokenNames = new string[] { };
            // The parent decides which properties may be flipped for this control; if it returns
            // false nothing changes, and only listed names are written below.
            if (!Parent.GetFlippedTokenPropertyNames(ctlName, formIsFlipped, ref skipPropTokenNames))
                return;

            PropertyDescriptorCollection columns = DotNetComponent.GetProperties(ctl);
            string propName = null;
            PropertyDescriptor prop = null;
            // Each toggle has its own try so a failing property does not stop the others.
            try
            {
                propName = "RightToLeftLayout";
                prop = columns.Find(propName, true);
                if (prop != null && skipPropTokenNames.Contains(propName))
                {
                    bool layout = (bool)prop.GetValue(ctl);
                    prop.SetValue(ctl, !layout);
                }
            }
            catch (Exception) { }

            try
            {
                propName = "RightToLeft";
                prop = columns.Find(propName, true);
                if (prop != null && skipPropTokenNames.Contains(propName))
                {
                    RightToLeft rtl = (RightToLeft)prop.GetValue(ctl);
                    rtl = (rtl == RightToLeft.Yes ? RightToLeft.No : RightToLeft.Yes);
                    prop.SetValue(ctl, rtl);
                }
            }
            catch (Exception) { }

            // Without changelocation only the right-to-left properties are toggled; dock, anchor
            // and position stay as they are.
            if (!changelocation)
                return;

            DockStyle dockStyle = DockStyle.None;
            try
            {
                propName = "Dock";
                prop = columns.Find(propName, true);
                if (prop != null && skipPropTokenNames.Contains(propName))
                {
                    dockStyle = (DockStyle)prop.GetValue(ctl);
                    DockStyle dock = dockStyle;
                    // Left and Right docking swap; Top, Bottom, None and Fill stay.
                    switch (dockStyle)
                    {
                        case DockStyle.Left:
                            dock = DockStyle.Right;
                            break;
                        case DockStyle.Right:
                            dock = DockStyle.Left;
                            break;
                    }
                    if (dock != dockStyle)
                    {
                        prop.SetValue(ctl, dock);
                    }
                }
            }
            catch (Exception) { }

            // A Fill-docked control takes its parent's whole client area, so anchors and position
            // are left alone.
            if (dockStyle == DockStyle.Fill)
                return;

            propName = "Anchor";
            prop = columns.Find(propName, true);
            if (prop != null && skipPropTokenNames.Contains(propName))
            {
                AnchorStyles anchorStyle = (AnchorStyles)prop.GetValue(ctl);
                AnchorStyles anchor = anchorStyle;
                // Only a single horizontal side is swapped, so Left|Right stays Left|Right and
                // Top/Bottom bits are kept.
                if ((anchorStyle & (AnchorStyles.Left | AnchorStyles.Right)) == AnchorStyles.Left)
                {
                    // For example, Top|Left becomes Top|Right.
                    anchor &= ~AnchorStyles.Left;
                    anchor |= AnchorStyles.Right;
                }
                else if ((anchorStyle & (AnchorStyles.Left | AnchorStyles.Right)) == AnchorStyles.Right)
                {
                    anchor &= ~AnchorStyles.Right;
                    anchor |= AnchorStyles.Left;
                }
                if (anchor != anchorStyle)
                {
                    try
                    {
                        prop.SetValue(ctl, anchor);
                    }
                    catch (Exception) { }
                }
            }

            // The position is mirrored inside the parent whether or not Location is listed. For
            // example, parent width 300, X 20 and width 50 give X 230. The descriptor write below
            // only runs when Location is listed.
            ctl.Location = new Point(parentwidth - ctl.Location.X - ctl.Width, ctl.Location.Y);
            propName = "Location";
            Object value = ctl.Location;
            prop = columns.Find(propName, true);
            if (prop != null && skipPropTokenNames.Contains(propName))
                prop.SetValue(ctl, value);
        }
        //-----------------------------------------------------------------
        private void ParseFlip1(Control ctl, bool formisflipped)
        {
            // Used for a form's direct children: they are toggled in place, and their children are
            // mirrored within this control's client width.
            ChangeProperties(ctl, formisflipped, false, 0, null);
            foreach (Control chctl in ctl.Controls)
                ParseFlip2(chctl, formisflipped, ctl.ClientSize.Width);
        }
        //-----------------------------------------------------------------
        private void ParseFlip2(Control ctl, bool formisflipped, int parentwidth)
        {
            // Mirrors this control within parentwidth, then recurses with its own client width, so
            // each level is flipped relative to its immediate container.
            ChangeProperties(ctl, formisflipped, true, parentwidth, null);
            foreach (Control chctl in ctl.Controls)
                ParseFlip2(chctl, formisflipped, ctl.ClientSize.Width);
        }
        //-----------------------------------------------------------------
    }//class DotNetDesignSurface
    //---------------------------------------------------------------------
}
