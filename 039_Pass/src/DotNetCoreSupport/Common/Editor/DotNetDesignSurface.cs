/*
 * Hosts a Windows Forms design surface inside a native parent window and relays designer activity
 * to the IDotNetDesignSurfaceVirt passed to the constructor. The constructor hooks load, selection
 * and component-change events and registers a name-mapping, menu-command and type-resolution
 * service; InitializeSurface embeds the view, and DoBeginLoad starts loading. Selection and
 * property edits flow out through Parent, while Parent calls back in to select, move, resize,
 * align, flip, rescale or reset components. Two bool flags and a list of last-known selected names
 * let the handlers ignore events this class raised itself. The inheritance and parent checks in
 * OnComponentChanged only have data after InitControls has filled the two control dictionaries.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace DotNetCoreSupport.Common.Editor
{
	/// <summary>
	/// To be used in all the DotNet based editors.
	/// All DotNet specific designer services, components
	/// are hosted by this.
	/// </summary>
	public class DotNetDesignSurface : DesignSurface, IDotNetDesignSurface
    {
        /// <summary>
        /// Receives every outgoing notification; only OnLoaded checks it for null, the other
        /// callers dereference it directly.
        /// </summary>
        private IDotNetDesignSurfaceVirt Parent;
        /// <summary>
        /// Intermediate control created by InitializeSurface and placed under the native window; it
        /// holds the view, is resized by OnSize and is disposed in Dispose.
        /// </summary>
        private System.Windows.Forms.Control Container;
        private DotNetComponentNameMappingService ComponentNameMappingService;
        private ISelectionService SelectionService;
        protected IComponentChangeService ComponentChangeService;
        private DotNetMenuCommandServiceImpl MenuCommandService;
        private ITypeResolutionService TypeResolutionService;
        /// <summary>
        /// Mapped names of the last selection reported to or requested by Parent, in selection
        /// order; OnSelectionChanged and SelectComponents compare against it so an unchanged
        /// selection is not passed on again.
        /// </summary>
        private readonly List<string> ListCurSelCtrlNames;
        /// <summary>
        /// Snapshots of inherited controls keyed by control name, filled by InitControls and read
        /// by GetInheritedPropertyValue.
        /// </summary>
        private readonly Dictionary<string, DotNetInheritedControlInfos> _dictInheritedCtrlInfos;
        /// <summary>
        /// Parent control recorded per control name by InitControls; OnComponentChanged uses it to
        /// put a control back under that parent after a Location change.
        /// </summary>
        protected readonly Dictionary<string, System.Windows.Forms.Control> _dictParentCtrlInfos;
        /// <summary>
        /// Set when a load succeeds so that the next SelectionChanged after loading is swallowed
        /// instead of reported to Parent.
        /// </summary>
        private bool LoadRootSelection;

        /// <summary>
        /// Set right before OnComponentChanged writes an inherited value back; the ComponentChanged
        /// raised by that write sees it, clears it and returns, so the restore is neither relayed
        /// nor checked again.
        /// </summary>
        private bool _updateCtrlPropForInheritance;
        /// <summary>
        /// Same one-shot skip as the inheritance flag, armed before OnComponentChanged moves a
        /// control back under its recorded parent.
        /// </summary>
        private bool _updateCtrlPropForParentChange;

        /// <summary>
        /// Win32 imports used only by InitializeSurface, on the container's and the view's window
        /// handles.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern int SetParent(IntPtr hWnd, IntPtr hWnd2);

        /// <summary>
        /// The collections are created before any handler can run, because the events attached next
        /// read them; InitCustomServices comes last and needs the base surface's designer host for
        /// the menu command service.
        /// </summary>
        public DotNetDesignSurface(IDotNetDesignSurfaceVirt parent)
        {
	        Parent = parent;

	        _dictInheritedCtrlInfos = new Dictionary<string, DotNetInheritedControlInfos>();
            _dictParentCtrlInfos = new Dictionary<string, System.Windows.Forms.Control>();
	        ListCurSelCtrlNames = new List<string>();

	        _updateCtrlPropForInheritance = false;
            _updateCtrlPropForParentChange = false;

			DotNetLog.BeginCatchUnhandledErrors();


	        AttachEditorEvents();
	        InitCustomServices();
		}

		public IDotNetDesignSurfaceVirt GetParent()
        {
            return Parent;
        }

        public IDotNetComponentNameMappingService GetComponentNameMappingService()
        {
            return ComponentNameMappingService;
        }


        /// <summary>
        /// Creates Container, moves its window under parentHandle and docks the design view inside
        /// it with a white background. Returns false when View is not a Windows Forms control;
        /// Container has already been created and reparented by then, so OnSize and Dispose still
        /// act on it.
        /// </summary>
        public bool InitializeSurface(IntPtr parentHandle)
        {
            Container = new System.Windows.Forms.Control();
            // Reading Container.Handle creates the window handle, which has to exist before it can
            // be handed to SetParent.
            SetParent(Container.Handle, parentHandle);
            Container.Location = new System.Drawing.Point(0, 0);
            Container.Visible = true;

            System.Windows.Forms.Control view = View as System.Windows.Forms.Control;
            if (view == null) return false;

            SetWindowLong(view.Handle, -20, 0x00010000);

	        view.Dock = System.Windows.Forms.DockStyle.Fill;
            view.Visible = true;
            view.Parent = Container;
            view.BackColor = System.Drawing.Color.White;
            return true;
        }

        private static void MyHandler(object sender, UnhandledExceptionEventArgs args)
        {
	        Exception e = (Exception) args.ExceptionObject;
        }

        /// <summary>
        /// Gives Container the full width and a reduced height. The reduction doubles the root
        /// control's Y (15 when there is no root control) plus Container's top margin, then adds
        /// one horizontal scroll bar height. Example: Y 12, top margin 3 and a 17-pixel scroll bar
        /// give (12 + 3) * 2 + 17 = 47, so dy 600 yields a height of 553. Does nothing before
        /// InitializeSurface has created Container.
        /// </summary>
        public void OnSize(int dx, int dy)
        {
            if (Container != null)
            {
                DotNetComponent component = GetDesignerHost().GetRootComponent() as DotNetComponent;
                System.Windows.Forms.Control control = component?.GetComponent() as System.Windows.Forms.Control;
                int ctlY = control?.Location.Y ?? 15;
                ctlY += Container.Margin.Top;
                ctlY *= 2; // Factor in the client's area above + below
                ctlY += System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight;

                Container.Size = new System.Drawing.Size(dx, dy - ctlY);
            }
        }


        /// <summary>
        /// Subscribe to events in the editor control. This helps us to handle
        /// control level events without resorting to hard codes.
        /// </summary>
        private void AttachEditorEvents()
        {
            // Loaded fires when BeginLoad finishes and drives OnLoaded. A service missing from the
            // container is simply not subscribed, and DetachEditorEvents repeats the same null
            // checks on the stored references.
            Loaded += OnLoaded;

            SelectionService = (ISelectionService) ServiceContainer.GetService(typeof(ISelectionService));
            if (SelectionService != null)
            {
                SelectionService.SelectionChanged += OnSelectionChanged;
            }

            ComponentChangeService = (IComponentChangeService) ServiceContainer.GetService(typeof(IComponentChangeService));
            if (ComponentChangeService != null)
            {
                ComponentChangeService.ComponentChanged += OnComponentChanged;
                ComponentChangeService.ComponentChanging += OnComponentChanging;
            }
        }

        /// <summary>
        /// Undoes AttachEditorEvents through the stored service references and also removes the
        /// menu command service; Dispose calls it before RemoveCustomServices.
        /// </summary>
        private void DetachEditorEvents()
        {
            if (SelectionService != null)
            {
                SelectionService.SelectionChanged -= OnSelectionChanged;
            }

            if (ComponentChangeService != null)
            {
                ComponentChangeService.ComponentChanged -= OnComponentChanged;
                ComponentChangeService.ComponentChanging -= OnComponentChanging;
            }

            if (MenuCommandService != null)
            {
                ServiceContainer.RemoveService(typeof(IMenuCommandService));
            }
        }

        /// <summary>
        /// Registers the three custom services in the surface's ServiceContainer so designers and
        /// the host can find them by interface, while the fields keep direct references for this
        /// class's own use.
        /// </summary>
        private void InitCustomServices()
        {
            // Add the custom component name mapping service which maps 
            // QUAROVIO internally held component names to those in Designer
            ComponentNameMappingService = new DotNetComponentNameMappingService();
            // Registered under the interface type, which is the key the static
            // GetComponentName(IDesignerHost, ...) looks up through the host.
            ServiceContainer.AddService(typeof(IDotNetComponentNameMappingService), ComponentNameMappingService);

            // Create a custom designer menu command service
            MenuCommandService = new DotNetMenuCommandServiceImpl(GetRawDesignerHost(), this);
            ServiceContainer.AddService(typeof(IMenuCommandService), MenuCommandService);

            // Registered under ITypeResolutionService so the designer resolves component types
            // through this implementation.
            TypeResolutionService = new DotNetCoreTypeResolutionService();
            ServiceContainer.AddService(typeof(ITypeResolutionService), TypeResolutionService);
        }

        /// <summary>
        /// Called from Dispose after the events are detached; besides removing services it empties
        /// the stored selection and both control dictionaries.
        /// </summary>
        private void RemoveCustomServices()
        {
            if (ComponentNameMappingService != null)
            {
                ServiceContainer.RemoveService(typeof(IDotNetComponentNameMappingService));
            }

            if (MenuCommandService != null)
            {
                ServiceContainer.RemoveService(typeof(DotNetMenuCommandServiceImpl));
            }

            if (TypeResolutionService != null)
            {
                ServiceContainer.RemoveService(typeof(DotNetCoreTypeResolutionService));
            }

            ClearSelectedComponentList();

            _dictParentCtrlInfos.Clear();
            _dictInheritedCtrlInfos.Clear();
        }

        /// <summary>
        /// The cast yields null for any IDotNetBasicDesignerLoader that is not the concrete
        /// DotNetBasicDesignerLoader, and that null is what reaches BeginLoad. The outcome arrives
        /// through the Loaded event handled by OnLoaded.
        /// </summary>
        public void DoBeginLoad(IDotNetBasicDesignerLoader iloader)
        {
            DotNetBasicDesignerLoader loader = iloader as DotNetBasicDesignerLoader;
            BeginLoad(loader);
        }

        /// <summary>
        /// Happens when the designer has finished loading
        /// </summary>
        private void OnLoaded(object sender, LoadedEventArgs e)
        {
            // Failed loads and a missing Parent end here; load errors stay readable through
            // GetErrors.
            if (Parent != null && e.HasSucceeded)
            {
                // Arms the one-shot skip in OnSelectionChanged before Parent learns that the load
                // finished.
                LoadRootSelection = true;

                // Get a reference to the component contained in the editor
                DotNetComponent root = GetDesignerHost().GetRootComponent() as DotNetComponent;
                IComponent component = root?.GetComponent();

                // Options RightToLeft & RightToLeftLayout inverts the view
                bool rightToLeft = GetRightToLeft(component);

                // rightToLeft is false when there is no root component or it has no RightToLeft
                // property.
                Parent.OnLoaded(rightToLeft);
            }
        }

        /// <summary>
        /// Without an error the ControlException entry is disabled; with an error ShowInheritance
        /// and SizeToContent are. A multiple selection disables ShowInheritance in either case.
        /// </summary>
        internal void OnDisableMenuItems(bool isError, bool isMultipleSelection)
        {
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

        /// <summary>
        /// Add a menu item in the designer
        /// </summary>
        public void AddContextMenuAction(EDotNetFormMenuAction action, string text)
        {
            // GetContextMenuEventHandler returns null for actions it does not map, and the verb is
            // then created without a handler.
            EventHandler handler = GetContextMenuEventHandler(action);
            DesignerVerb verb = new DesignerVerb(text, handler);
            MenuCommandService.AddMenuItem(action, verb);
        }

        /// <summary>
        /// Link EDotNetFormMenuAction to the handler
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private EventHandler GetContextMenuEventHandler(EDotNetFormMenuAction action)
        {
            // Only these three actions have handlers; each one reports back to Parent through
            // OnContextMenuAction.
            switch (action)
            {
                case EDotNetFormMenuAction.SizeToContent:
                    return OnContextMenuSizeToContent;
                case EDotNetFormMenuAction.ShowInheritance:
                    return OnContextMenuShowInheritance;
                case EDotNetFormMenuAction.ControlException:
                    return OnContextMenuControlException;
            }
            return null;
        }

        private void OnContextMenuSizeToContent(object sender, EventArgs e)
        {
            // SizeToContent carries no component name; an empty string is passed as the argument.
            Parent.OnContextMenuAction(EDotNetFormMenuAction.SizeToContent, "");
        }

        private void OnContextMenuShowInheritance(object sender, EventArgs e)
        {
            // Uses the Control name from the static GetComponentName, not the mapping service, so
            // a selected non-control sends an empty name.
            IComponent component = (IComponent)SelectionService.PrimarySelection;
            if (component == null)
            {
                return;
            }

            string componentName = GetComponentName(component);
            Parent.OnContextMenuAction(EDotNetFormMenuAction.ShowInheritance, componentName);
        }


		private void OnContextMenuControlException(object sender, EventArgs e)
		{
			IComponent component = (IComponent)SelectionService.PrimarySelection;
			if (component == null)
			{
				return;
			}

			// Exception details exist only for panels of type __QUAROVIOPanel; other selections do
			// nothing.
			__QUAROVIOPanel panel = component as __QUAROVIOPanel;
			if (panel == null)
			{
				return;
			}

			// show information on current exception for this panel
			Parent.OnContextMenuAction(EDotNetFormMenuAction.ControlException, panel.ExceptionMessage);
		}

        /// <summary>
        /// Happens when selection in the designer editor changes
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            //Gets un-necessary first time

			if (this.LoadRootSelection)
            {
                // Clearing the flag first makes this a one-shot skip: only the first change after
                // each successful load is ignored.
                this.LoadRootSelection = false;
                return;
            }

            // Collects mapped names in selection order; components the mapping service cannot name
            // are left out of the list, though they still count in the total passed to Parent.
            List<string> ahListCurSelCtrlNames = new List<string>();

            // Get selected controls (names) 
            var components = SelectionService.GetSelectedComponents();
            foreach (var obj in components)
            {
                IComponent component = obj as IComponent;
                if (component != null)
                {
                    // Get the control name (e.g. button1, textbox1)
                    string name = GetComponentNameFromService(component);
                    if (!string.IsNullOrEmpty(name))
                    {
                        ahListCurSelCtrlNames.Add(name);
                    }
                }
            }

            // SequenceEqual is order-sensitive, so ["a","b"] after ["b","a"] counts as a change.
            // This check also stops a selection that SelectComponents has just stored from being
            // reported back to Parent.
            if (IsSelectedComponents(ahListCurSelCtrlNames))
            {
                return;
            }

            // Store the name for future reference
            ClearSelectedComponentList();
            string[] name_arr = ahListCurSelCtrlNames.ToArray();
            // The count is the raw number of selected components, so it can exceed name_arr.Length
            // when some components have no mapped name.
            Parent.OnSelectComponents(name_arr, components.Count);

            // Stored after notifying Parent so the next event is compared against this selection.
            foreach (string componentName in ahListCurSelCtrlNames)
            {
                AddSelectedComponent(componentName);
            }

        }

        /// <summary>
        /// Happens when a property value changes.
        /// For e.g. on changing size through the properties window.
        /// </summary>
        private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // A change without a component or member has no property name to relay.
            if (e.Component == null || e.Member == null)
            {
                return;
            }

			// Absorbs the single event raised by this handler's own inherited-value restore below;
			// clearing the flag limits the skip to that one event.
			if (this._updateCtrlPropForInheritance)
			{
				_updateCtrlPropForInheritance = false;
				return;
			}

            // Absorbs the event raised by the parent restore below, in the same one-shot way.
            if (this._updateCtrlPropForParentChange)
            {
                _updateCtrlPropForParentChange = false;
                return;
            }

            IComponent component = e.Component as IComponent;
            // The steps run in a fixed order: resolve the mapped name, ask Parent whether to
            // accept, find the descriptor, then either restore inherited or parent state or
            // forward the new value.
            IDotNetComponent dotNetComponent = DotNetComponent.WrapComponent(component);
            string componentName = GetComponentNameFromService(component);
            string propertyName = e.Member.Name;
            if (string.IsNullOrEmpty(componentName))
            {
                return;
            }

            // Update is not pushed thru
            if (!Parent.OnComponentChanged(dotNetComponent, componentName, propertyName))
            {
                // When Parent refuses, the designer keeps the new value but nothing further is
                // checked or forwarded.
                return;
            }

            PropertyDescriptor propDesc = FindProperty(component, propertyName);
            if (propDesc == null)
            {
                return;
            }

            // An inherited control may only change what GetInheritedPropertyValue leaves open; a
            // non-null snapshot value is written back, and the ComponentChanged that write raises
            // is absorbed by the flag set first.
            if (IsInheritedComponent(componentName))
            {                
                object inheritedValue = GetInheritedPropertyValue(component, componentName, propDesc.Name);
                if (inheritedValue != null)
                {
	                _updateCtrlPropForInheritance = true;
	                propDesc.SetValue(component, inheritedValue);
	                return;
                }
            }

            object newValue = e.NewValue;
            object oldValue = e.OldValue;
            // On a Location change, if the control's current parent name differs from the one
            // recorded by InitControls, the control is moved back under the recorded parent and
            // given its old location.
            if (propertyName.Equals("Location"))
            {
                if (_dictParentCtrlInfos.TryGetValue(componentName, out var parentControl))
                {
                    if (parentControl != null && !((System.Windows.Forms.Control)component).Parent.Name.Equals(parentControl.Name))
                    {
                        // Set before reparenting so that the ComponentChanged raised by the
                        // restore is ignored.
                        _updateCtrlPropForParentChange = true;

                        ((System.Windows.Forms.Control)component).Parent = parentControl;
                        propDesc.SetValue(component, oldValue);
                        return;
                    }
                }
            }

            // Size changes on Splitter controls are not forwarded to Parent.
            if (propertyName.Equals("Size") && IsControlSkipped(component))
            {
                return;
            }

            // Only non-null new values are converted and sent to Parent, together with the
            // component's assembly-qualified type name.
            if (newValue != null)
            {
                string typeName = component.GetType().AssemblyQualifiedName;
                DotNetObjectValue objValue = DotNetCoreFrameworkCommon.GetObjectValue(newValue, propertyName, false);
                Parent.SetValueToPassolo(componentName, propertyName, objValue, typeName);
            }
        }

		/// <summary>
		/// Exact type match: only Splitter itself is skipped, not classes derived from it.
		/// </summary>
		private bool IsControlSkipped(IComponent component)
        {
			if (component.GetType() == typeof(Splitter))
			{
                return true;
			}

            return false;
		}

		/// <summary>
		/// Happens when user is in the process of resizing, reloacting a form or changing a property
		/// </summary>
		private void OnComponentChanging(object sender, ComponentChangingEventArgs e)
        {
            if (e.Member == null)
            {
                return;
            }

            string propertyName = e.Member.Name;

            if (propertyName.Equals("Location") || propertyName.Equals("Left") || propertyName.Equals("Top") ||
                propertyName.Equals("Width") || propertyName.Equals("Height") || propertyName.Equals("Size") || propertyName.Equals("Text"))
            {
            }          
        }


        /// <summary>
        /// Parent reports a bit mask per control: bit 1 means the control has its own size, bit 2
        /// its own position, and with both set nothing is restored. Otherwise the snapshot value
        /// for the changed property is returned so the caller can undo the edit, and null lets the
        /// edit stand. Example: mask 2 gives hasSize false and hasPosition true, so a Size change
        /// returns Size(info.Width, info.Height) while a Location change returns null.
        /// </summary>
        private object GetInheritedPropertyValue(IComponent component, string componentName, string propertyName)
        {
            int hasSizeAndPosition = Parent.GetComponentHasSizeAndPosition(componentName);

            bool hasSize = (hasSizeAndPosition & 1) != 0;
            bool hasPosition = (hasSizeAndPosition & 2) != 0;

            if (hasSize && hasPosition)
                return null;

            // Find matching component
            _dictInheritedCtrlInfos.TryGetValue(componentName, out var info);
            // Names without a snapshot from InitControls allow the edit.
            if (info == null)
            {
                return null;
            }

            // Find matching property within control found
            object ret = null;

            // Property names not listed in this switch return null, so edits to them are never
            // rolled back.
            switch (propertyName)
            {
                case "Width":
                    if (!hasSize)
                        ret = info.Width;
                    break;
                case "Height":
                    if (!hasSize)
                        ret = info.Height;
                    break;
                case "Size":
                case "ClientSize":
                    if (!hasSize)
                        ret = new Size(info.Width, info.Height);
                    break;
                case "Left":
                case "X":
                    if (!hasSize)
                        ret = info.Left;
                    break;
                case "Top":
                case "Y":
                    if (!hasSize)
                        ret = info.Top;
                    break;
                case "Location":
                    if (!hasPosition)
                        ret = new Point(info.Left, info.Top);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Check if the list of selected controls, is the same as the pre-selected one.
        /// </summary>
        private bool IsSelectedComponents(List<string> componentNames)
        {
            // Duplicates and order both matter, because SequenceEqual compares element by element.
            return ListCurSelCtrlNames.SequenceEqual(componentNames);
        }

        private void AddSelectedComponent(string componentName)
        {
            ListCurSelCtrlNames.Add(componentName);
        }

        private void AddRangeSelectedComponents(List<string> componentNames)
        {
	        ListCurSelCtrlNames.AddRange(componentNames);
        }

        private void ClearSelectedComponentList()
        {
            ListCurSelCtrlNames.Clear();
        }

        /// <summary>
        /// Wraps the component and asks the mapping service for its name; OnSelectionChanged and
        /// OnComponentChanged ignore a component whose result is empty.
        /// </summary>
        public string GetComponentNameFromService(IComponent component)
        {
	        return ComponentNameMappingService.GetComponentName(DotNetComponent.WrapComponent(component));
        }


        /// <summary>
        /// Returns Size(-1, -1) when the component is null or has no ClientSize property; the
        /// Set*PropertyValue helpers pass that value on as the client extent.
        /// </summary>
        private Size GetClientSize(IComponent component)
        {
            if (component != null)
            {
                PropertyDescriptor clientSizeProp = FindProperty(component, "ClientSize");
                if (clientSizeProp != null)
                {
                    return (Size)clientSizeProp.GetValue(component);
                }
            }

            return new Size(-1, -1);
        }

        /// <summary>
        /// Only RightToLeft.Yes counts: No and Inherit share no bit with Yes, so both give false.
        /// </summary>
        private bool GetRightToLeft(IComponent component)
        {
            if (component != null)
            {
                PropertyDescriptor prop = FindProperty(component, "RightToLeft");
                if (prop != null)
                {
                    if (((RightToLeft)prop.GetValue(component) & RightToLeft.Yes) != 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Initialize all controls in this designer.
        /// Get the associated inherited properties
        /// </summary>
        public void InitControls()
        {
            // Expects the registered inheritance service to be DotNetInheritanceServiceImpl. Each
            // component is handled inside its own try block, so an exception on one does not stop
            // the loop.
            DotNetInheritanceServiceImpl inheritanceService = GetInheritanceService() as DotNetInheritanceServiceImpl;

            foreach (IComponent component in ComponentContainer.Components)
            {
                try
                {
                    System.Windows.Forms.Control ctrl = component as System.Windows.Forms.Control;
                    // Unnamed components and non-controls are skipped because both dictionaries
                    // are keyed by Control.Name.
                    if (ctrl == null || string.IsNullOrEmpty(ctrl.Name))
                    {
                        continue;
                    }

                    // Compared by reference with the static attribute instances; a control marked
                    // InheritedReadOnly matches neither test and enters neither dictionary.
                    InheritanceAttribute at = inheritanceService.PGetInheritanceAttribute(component);
                    if (at == InheritanceAttribute.Inherited)
                    {
                        // Add throws on a repeated name and the catch drops the rest of that
                        // component's handling, so in both dictionaries the first component with a
                        // given name wins.
                        _dictInheritedCtrlInfos.Add(ctrl.Name, new DotNetInheritedControlInfos(component));
                    }

                    if (at == InheritanceAttribute.NotInherited || at == InheritanceAttribute.Inherited)
                    {
                        if (!_dictParentCtrlInfos.ContainsKey(ctrl.Name))
                        {
                            _dictParentCtrlInfos.Add(ctrl.Name, ctrl.Parent);
                        }
                    }               
                }
                catch (Exception)
                {
                }
            }
        }


        /// <summary>
        /// Filters the descriptors with DesignOnlyAttribute.No and does a case-sensitive Find;
        /// returns null when the component lacks the property.
        /// </summary>
        private PropertyDescriptor FindProperty(IComponent component, string propertyName)
        {
            // We put back all attributes while fetching, otherwise the component's
            // properties will not show up
            Attribute[] attrs = new Attribute[] { DesignOnlyAttribute.No };
            PropertyDescriptorCollection propsColl = TypeDescriptor.GetProperties(component, attrs);
            return propsColl.Find(propertyName, false);
        }

        public bool IsInheritedComponent(string componentName)
        {
            return _dictInheritedCtrlInfos.ContainsKey(componentName);
        }

        /// <summary>
        /// Parent is told first, on both the disposing and the finalizer path. Handlers are
        /// detached before services are removed, and Container is disposed only after base.Dispose
        /// has run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Parent.OnDispose(disposing);

            if (disposing)
            {
                DetachEditorEvents();
                RemoveCustomServices();
            }

            base.Dispose(disposing);

            if (disposing && Container != null)
            {
                Container.Dispose();
            }
        }

        /// <summary>
        /// Produces one line per load error, each ending in a newline, and an empty string when
        /// LoadErrors is empty.
        /// </summary>
        public string GetErrors()
        {
	        string errors = string.Empty;

	        foreach (Exception e in LoadErrors)
	        {
		        errors = errors + DotNetLog.GetExceptionMessage(e) + Environment.NewLine;
	        }
	        return errors;
        }

        /// <summary>
        /// Builds a new wrapper around the raw host on every call, so two results never compare
        /// equal by reference.
        /// </summary>
        public IDotNetDesignerHost GetDesignerHost()
        {
            IDesignerHost designerHost = GetRawDesignerHost();

            return new DotNetDesignerHost(designerHost);
        }

        internal IDesignerHost GetRawDesignerHost()
        {
	        return GetService(typeof(IDesignerHost)) as IDesignerHost;
        }


        public IDotNetInheritanceService GetInheritanceService()
        {
            DotNetInheritanceServiceImpl inheritanceService = GetRawInheritanceService();

            return inheritanceService;
        }

        /// <summary>
        /// Null when the registered IInheritanceService is not DotNetInheritanceServiceImpl.
        /// </summary>
        internal DotNetInheritanceServiceImpl GetRawInheritanceService()
        {
	        return GetService(typeof(IInheritanceService)) as DotNetInheritanceServiceImpl;
        }

        /// <summary>
        /// Forces the design view to repaint; View is cast directly to a Windows Forms control
        /// here.
        /// </summary>
        public void RefreshView()
        {
            System.Windows.Forms.Control ctrl = (System.Windows.Forms.Control)View;
            ctrl.Refresh();
        }

        /// <summary>
        /// Unwraps the root through the wrapper host; most layout methods below take their client
        /// size or target from this value.
        /// </summary>
        private IComponent GetRootComponent()
        {
	        IDotNetDesignerHost designerHost = GetDesignerHost();
	        DotNetComponent root = designerHost.GetRootComponent() as DotNetComponent;

	        return root.GetComponent();
        }

        /// <summary>
        /// Returns a value marked null unless the root has both AutoScaleMode and
        /// AutoScaleDimensions and the mode contains the Font bit; the dimensions are then returned
        /// as a SizeF. AutoScaleMode.Inherit also contains the Font bit, so it passes as well.
        /// </summary>
        public DotNetObjectValue GetFormScale()
        {
	        DotNetObjectValue ret = new DotNetObjectValue();
	        ret.SetAsNull();

	        var rootComponent = GetRootComponent();

	        // Pass 'Scale' info - Used to scale checkbox button images
	        var propDescAutoScaleMode = FindProperty(rootComponent, "AutoScaleMode");
	        var propDescScale = FindProperty(rootComponent, "AutoScaleDimensions");
	        if (propDescAutoScaleMode != null && propDescScale != null)
	        {
		        AutoScaleMode mode = (AutoScaleMode)propDescAutoScaleMode.GetValue(rootComponent);
		        SizeF? scaleSizeF = (SizeF)propDescScale.GetValue(rootComponent);

		        if (scaleSizeF != null && ((mode & AutoScaleMode.Font) != 0))
		        {
			        ret.SetAsSizeF(scaleSizeF.Value.Width, scaleSizeF.Value.Height);
		        }
	        }

	        return ret;
        }

        /// <summary>
        /// Sets ClientSize through its descriptor, so the change goes through the designer's change
        /// notifications and reaches OnComponentChanged; a root without ClientSize is left alone.
        /// </summary>
        public void SetRootClientSize(int dx, int dy)
        {
            IComponent component = GetRootComponent();

            PropertyDescriptor clientSizeProp = FindProperty(component, "ClientSize");
            if (clientSizeProp != null)
            {
                object objSize = new Size(dx, dy);
                clientSizeProp.SetValue(component, objSize);
            }
        }

        /// <summary>
        /// Visits every component except the root, and through ResetControl also their sited child
        /// controls, asking Parent to update each one that has a mapped name. nameTable records the
        /// visited components, so a child already reached through its parent is not visited again
        /// from the outer loop.
        /// </summary>
        public void ResetControls()
        {
            IComponent component = GetRootComponent();
            IDesignerHost idh = GetRawDesignerHost();

            Hashtable nameTable = new Hashtable(idh.Container.Components.Count);
            foreach (IComponent other in idh.Container.Components) {
                if (!ReferenceEquals(other, component) && !nameTable.ContainsKey(other)) {
                    ResetControl(nameTable, idh, other);
                }
            }
        }

        /// <summary>
        /// Looks the mapping service up through the host instead of using the field, and expects it
        /// to be registered there.
        /// </summary>
        private static string GetComponentName(IDesignerHost idh, IDotNetComponent component)
        {
	        IDotNetComponentNameMappingService svcNameMappingService = idh.GetService(typeof(IDotNetComponentNameMappingService)) as IDotNetComponentNameMappingService;
	        return svcNameMappingService.GetComponentName(component);
        }

        /// <summary>
        /// Stops at a component with no mapped name, so its children are not visited through this
        /// path. Children are followed only when they are sited in the host's own container.
        /// </summary>
        private void ResetControl(IDictionary nametable, IDesignerHost idh, IComponent component) 
        {
            IDotNetComponent dotNetComponent = DotNetComponent.WrapComponent(component);

            string name = GetComponentName(idh, dotNetComponent);
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            Parent.UpdateComponentProperties(name, dotNetComponent);

            if (component.Site != null && component.Site.Name != null) {
                nametable[component] = component.Site.Name;
            }
            System.Windows.Forms.Control control = component as System.Windows.Forms.Control;
            if (control != null) {
                foreach (System.Windows.Forms.Control childControl in control.Controls) {
                    if (childControl.Site != null) {
                        if (childControl.Site.Container == idh.Container) {
                            ResetControl(nametable, idh, childControl);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Size is applied before Location; either one is skipped when IsNull reports it unset, and
        /// a property the component lacks is ignored.
        /// </summary>
        public void SetComponentLocationAndSize(IDotNetComponent dotNetComponent, DotNetIntPair location,
	        DotNetIntPair size)
        {
            IComponent component = DotNetComponent.UnwrapComponent(dotNetComponent);

            Attribute[] attrs = new Attribute[] { DesignOnlyAttribute.No };
            PropertyDescriptorCollection propsColl = TypeDescriptor.GetProperties(component, attrs);

            if (!size.IsNull())
            {
                PropertyDescriptor sizeProp = propsColl.Find("Size", false);
                if (sizeProp != null)
                {
                    Size sizeValue = new Size(size.X, size.Y);
                    sizeProp.SetValue(component, sizeValue);
                }
            }
            
            if (!location.IsNull())
            {
                PropertyDescriptor locationProp = propsColl.Find("Location", false);
                if (locationProp != null)
                {
                    Point locationValue = new Point(location.X, location.Y);
                    locationProp.SetValue(component, locationValue);
                }
            }
        }

        /// <summary>
        /// Writes only when Text exists, is writable, and newText is non-null and different from
        /// the current text, so an unchanged text raises no change event.
        /// </summary>
        public void SetComponentText(IDotNetComponent dotNetComponent, string newText)
        {
            IComponent component = DotNetComponent.UnwrapComponent(dotNetComponent);

            PropertyDescriptor propDescText = FindProperty(component, "Text");
            if (propDescText != null && !propDescText.IsReadOnly)
            {
                string oldText = propDescText.GetValue(component) as string;
                if (newText != null && !newText.Equals(oldText))
                {
                    propDescText.SetValue(component, newText);
                }
            }
        }

        /// <summary>
        /// Builds a Font from the raw LOGFONT bytes and sets it only when it differs from the
        /// current Font; returns true only when a value was written, and false also when there is
        /// no Font property.
        /// </summary>
        public bool SetComponentFont(IDotNetComponent dotNetComponent, byte[] font)
        {
            IComponent component = DotNetComponent.UnwrapComponent(dotNetComponent);

            PropertyDescriptor propDescFont = FindProperty(component, "Font");
            if (propDescFont != null)
            {
	            LOGFONT pgfont = new LOGFONT(font);
	            Font fontData = LOGFONT.CalcLogFont(pgfont).GetFontData();
	            Font oldFont = propDescFont.GetValue(component) as Font;
	            if (!fontData.Equals(oldFont))
				{
	                propDescFont.SetValue(component, fontData);
		            return true;
				}
            }

            return false;
        }

        /// <summary>
        /// Calls Control.Scale on the root with these factors, which scales the root control and
        /// its child controls.
        /// </summary>
        public void ScaleRootComponent(float width, float height)
        {
	        IComponent rootComponent = GetRootComponent();

	        System.Windows.Forms.Control ctrl = rootComponent as System.Windows.Forms.Control;

	        SizeF scale = new SizeF(width, height);
            ctrl.Scale(scale);
        }

        /// <summary>
        /// Fills info from the primary selection through reflection and returns false when nothing
        /// is selected. Location is copied when the type has it; the root form reports ClientSize
        /// instead of Size in Dx and Dy, and Name is the Control name or empty.
        /// </summary>
        public bool GetPrimarySelectionInfo(ref DotNetComponentInfo info)
        {
            IComponent component = (IComponent)SelectionService.PrimarySelection;
            if (component == null)
            {
                return false;
            }

            Type type = component.GetType();

            PropertyInfo prop = type.GetProperty("Location");
            if (prop != null)
            {
                Point pt = (Point)prop.GetValue(component, null);
                info.X = pt.X;
                info.Y = pt.Y;
            }

            // Retrieve data needed in the .NET to QUAROVIO conversion
            info.IsRootForm = IsRootFormComponent(component);
            if (info.IsRootForm)
            {
                // If the current control is the root, m_zSelectionInfo.Size has a
                // different meaning: will contain ClientSize
                prop = type.GetProperty("ClientSize");
            }
            else
            {
                prop = type.GetProperty("Size");
            }

            if (prop != null)
            {
                Size size = (Size)prop.GetValue(component, null);
                info.Dx = size.Width;
                info.Dy = size.Height;
            }

            info.Name = GetComponentName(component);

            return true;
        }


        public bool IsRootComponent(IDotNetComponent dotNetComponent)
        {
            IComponent component = DotNetComponent.UnwrapComponent(dotNetComponent);

            return IsRootComponent(component);
        }

        /// <summary>
        /// Only a QUAROVIOForm or a plain UserControl counts as root; the type must match exactly, so
        /// subclasses do not.
        /// </summary>
        private bool IsRootComponent(IComponent component)
        {
	        Type type = component.GetType();

	        if (type == typeof(QUAROVIOForm) || type == typeof(System.Windows.Forms.UserControl))
	        {
		        return true;
	        }
	        return false;
        }

        /// <summary>
        /// Narrower than IsRootComponent: a plain UserControl root is not a form, so
        /// GetPrimarySelectionInfo reports its Size rather than its ClientSize.
        /// </summary>
        private bool IsRootFormComponent(IComponent component)
        {
            Type type = component.GetType();

            if (type == typeof(QUAROVIOForm))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Non-controls get an empty name.
        /// </summary>
        public static string GetComponentName(IComponent component)
        {
            if (component is System.Windows.Forms.Control)
            {
                return ((System.Windows.Forms.Control)component).Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Changes, through reflection, the ReadOnlyAttribute instance attached to the root's
        /// Location descriptor, looking first for a field named isReadOnly and otherwise taking the
        /// first non-public instance field of the attribute type. Nothing happens when there is no
        /// root, no Location property or no such attribute.
        /// </summary>
        public void SetFormReadonly(bool isReadOnly)
        {
            IComponent component = GetRootComponent();
            if (component == null)
            {
                return;
            }

            PropertyDescriptor prop = FindProperty(component, "Location");
            if (prop != null)
            {
                System.ComponentModel.ReadOnlyAttribute attrib = prop.Attributes[typeof(System.ComponentModel.ReadOnlyAttribute)] as System.ComponentModel.ReadOnlyAttribute;
                if (attrib != null)
                {
                    Type attribType = attrib.GetType();
                    FieldInfo fieldInfo = attribType.GetField("isReadOnly", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (fieldInfo == null)
                    {
                        FieldInfo[] fields = attribType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                        if (fields != null && fields.Length > 0)
                        {
                            fieldInfo = fields[0];
                        }
                    }

                    fieldInfo.SetValue(attrib, isReadOnly, BindingFlags.NonPublic | BindingFlags.Instance, null, null);
                }
            }
        }

        /// <summary>
        /// Creates a new saver on each call and hands it the raw designer host.
        /// </summary>
        public void PerformSave()
        {
            DotNetDesignerSave save = new DotNetDesignerSave(this);
            save.SaveData(GetRawDesignerHost());
        }

        /// <summary>
        /// Wraps each selected component in selection order; the array length equals the selection
        /// count.
        /// </summary>
        public IDotNetComponent[] GetSelectedComponents()
        {
            ICollection iColl = SelectionService.GetSelectedComponents();
            IDotNetComponent[] ret = new IDotNetComponent[iColl.Count];
            int i = 0;
            foreach (IComponent component in iColl)
            {
                ret[i] = DotNetComponent.WrapComponent(component);
                i++;
            }

            return ret;
        }

        /// <summary>
        /// Handles only Left, Top, Width and Height and ignores any other name. addValue is passed
        /// on to the DotNetComponent setters; MoveComponentsPosition and ChangeComponentsSize use
        /// it with deltas of plus or minus one.
        /// </summary>
        public void SetComponentPropertyValue(IDotNetComponent dotNetComponent, string name, int value, bool addValue)
        {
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
            }
        }

        /// <summary>
        /// Each of these four setters reads the root's client size first and passes the matching
        /// extent to the static DotNetComponent setter; the width and height setters also pass
        /// whether the target is a root component.
        /// </summary>
        private void SetLeftPropertyValue(IComponent component, int value, bool addValue = false)
        {
	        Size szClient = GetClientSize(GetRootComponent());
            DotNetComponent.SetLeftPropertyValue(component, value, addValue, szClient.Width);
        }

        private void SetTopPropertyValue(IComponent component, int value, bool addValue = false)
        {
	        Size szClient = GetClientSize(GetRootComponent());
            DotNetComponent.SetTopPropertyValue(component, value, addValue, szClient.Height);
        }

		private void SetWidthPropertyValue(IComponent component, int value, bool addValue = false)
        {
	        Size szClient = GetClientSize(GetRootComponent());
            DotNetComponent.SetWidthPropertyValue(component, value, addValue, szClient.Width, IsRootComponent(component));
        }

        private void SetHeightPropertyValue(IComponent component, int value, bool addValue = false)
        {
	        Size szClient = GetClientSize(GetRootComponent());
            DotNetComponent.SetHeightPropertyValue(component, value, addValue, szClient.Height, IsRootComponent(component));
        }

        private bool GetWidthPropertyValue(IComponent component, ref int widthValue)
        {
            return DotNetComponent.GetWidthPropertyValue(component, ref widthValue);
        }

	    /// <summary>
	    /// Needs at least two selected components and a primary selection with a Left property.
	    /// Without BiDi every other component gets the primary's Left. With BiDi the target is the
	    /// primary's right edge, and each other component is placed so that its right edge meets
	    /// it: Left 10 and Width 100 give 110, so a 40-wide control gets Left 70.
	    /// </summary>
	    public void MakeLeftAlignment(bool rootComponentBiDi)
        {
	        ICollection selection = SelectionService.GetSelectedComponents();
	        if (selection.Count < 2)
	        {
		        return;
	        }

	        IComponent primary = SelectionService.PrimarySelection as IComponent;
	        if (primary == null)
	        {
		        return;
	        }

	        Type type = primary.GetType();
	        PropertyInfo prop = type.GetProperty("Left");
	        if (prop == null)
	        {
		        return;
	        }

	        int value = (int)prop.GetValue(primary, null);

	        if (rootComponentBiDi)
	        {
		        prop = type.GetProperty("Width");
		        if (prop == null)
		        {
			        return;
		        }

		        value += (int)prop.GetValue(primary, null);
	        }

	        foreach (IComponent component in selection)
	        {
		        if (component == primary)
		        {
			        continue;
		        }

		        if (!rootComponentBiDi)
		        {
			        SetLeftPropertyValue(component, value);
		        }
		        else
		        {
			        int width = 0;
			        // A component whose width cannot be read is left where it is.
			        if (GetWidthPropertyValue(component, ref width))
			        {
				        SetLeftPropertyValue(component, value - width);
			        }
		        }
	        }
        }

		/// <summary>
		/// Mirror image of MakeLeftAlignment: without BiDi the right edges meet the primary's Left
		/// + Width, and with BiDi every other component takes the primary's Left.
		/// </summary>
		public void MakeRightAlignment(bool rootComponentBiDi)
        {
	        ICollection selection = SelectionService.GetSelectedComponents();
	        if (selection.Count < 2)
	        {
		        return;
	        }

	        IComponent primary = SelectionService.PrimarySelection as IComponent;
	        if (primary == null)
	        {
		        return;
	        }

	        Type type = primary.GetType();
	        PropertyInfo prop = type.GetProperty("Left");
	        if (prop == null)
	        {
		        return;
	        }

	        int value = (int)prop.GetValue(primary, null);

	        if (!rootComponentBiDi)
	        {
		        prop = type.GetProperty("Width");
		        if (prop == null)
		        {
			        return;
		        }

		        value += (int)prop.GetValue(primary, null);   
	        }

	        foreach (IComponent component in selection)
	        {
		        if (component == primary)
		        {
			        continue;
		        }

		        if (!rootComponentBiDi)
		        {
			        int width = 0;
			        if (GetWidthPropertyValue(component, ref width))
			        {
			            SetLeftPropertyValue(component, value - width);
			        }
		        }
		        else
		        {
			        SetLeftPropertyValue(component, value);
		        }
	        }
        }

        /// <summary>
        /// Centers each other component on the primary's midpoint with integer division: Left 20
        /// and Width 101 give 20 + 50 = 70, so a 30-wide control gets Left 55. The BiDi flag does
        /// not affect the result.
        /// </summary>
        public void MakeHorizCenterAlignment(bool rootComponentBiDi)
        {
	        ICollection selection = SelectionService.GetSelectedComponents();
	        if (selection.Count < 2)
	        {
		        return;
	        }

	        IComponent primary = SelectionService.PrimarySelection as IComponent;
	        if (primary == null)
	        {
		        return;
	        }

	        Nullable<int> width = null;
	        Nullable<int> left = null;

	        if (!GetLeftAndWidthPropertyValue(primary, ref left, ref width))
	        {
		        return;
	        }

            int param = left.Value + width.Value / 2;

	        foreach (IComponent component in selection)
	        {
		        if (component == primary)
		        {
			        continue;
		        }

		        int maxwidth = 0;
		        if (GetWidthPropertyValue(component, ref maxwidth))
		        {
			        SetLeftPropertyValue(component, param - maxwidth / 2);
		        }
	        }
        }

        /// <summary>
        /// Scans writable properties that ShouldSerializeValue reports, so a property still at its
        /// default value is not seen and can make this return false. Width may come from Width or
        /// Size and the left edge from X, Left or Location; a later match overwrites an earlier one
        /// until both are known, and then the scan stops.
        /// </summary>
        private bool GetLeftAndWidthPropertyValue(IComponent component, ref Nullable<int> left, ref Nullable<int> width)
        {
            foreach (PropertyDescriptor pd in DotNetComponent.GetProperties(component))
            {
                if (!pd.IsReadOnly && pd.ShouldSerializeValue(component))
                {
                    object value = pd.GetValue(component);
                    if (pd.Name.Equals("Width"))
                    {
                        width = (int)value;
                    }
		            else if (pd.Name.Equals("Size"))
					{
		                width = ((Size)value).Width;
					}
                    else if (pd.Name.Equals("X") || pd.Name.Equals("Left"))
                    {
			            left = (int)value;
                    }
                    else if (pd.Name.Equals("Location"))
                    {
                        left = ((Point)value).X;
                    }

		            if (left != null && width != null)
		            {
			            break;
		            }
                }
            }

	        if (left != null && width != null)
	        {
		        return true;
	        }

            return false;
        }


	    /// <summary>
	    /// Takes the primary's top from the first serializable Y, Top or Location property and
	    /// gives it to every other selected component; returns when none is found.
	    /// </summary>
	    public void MakeTopAlignment(bool rootComponentBiDi)
	    {
		    ICollection selection = SelectionService.GetSelectedComponents();
		    if (selection.Count < 2)
		    {
			    return;
		    }

		    IComponent primary = SelectionService.PrimarySelection as IComponent;
		    if (primary == null)
		    {
			    return;
		    }

		    Nullable<int> topValue = null;
		    if (primary != null)
		    {
			    foreach (PropertyDescriptor pd in DotNetComponent.GetProperties(primary))
			    {
				    if (!pd.IsReadOnly && pd.ShouldSerializeValue(primary))
				    {
					    if (pd.Name.Equals("Y") || pd.Name.Equals("Top"))
					    {
						    topValue = (int)pd.GetValue(primary);
						    break;
					    }
					    else if (pd.Name.Equals("Location"))
					    {
						    Point pt = (Point)pd.GetValue(primary);
						    topValue = pt.Y;
						    break;
					    }
				    }
			    }
		    }

		    if (topValue == null)
		    {
			    return;
		    }

		    foreach (IComponent component in selection)
		    {
			    if (component != primary)
			    {
				    SetTopPropertyValue(component, topValue.Value);
			    }
		    }
		}

		/// <summary>
		/// Aligns bottom edges: the primary's Top + Height is the target, and each other
		/// component's Top becomes the target minus its own height. Top 50 and Height 23 give 73,
		/// so a 20-high control gets Top 53.
		/// </summary>
		public void MakeBottomAlignment(bool rootComponentBiDi)
	    {
		    ICollection selection = SelectionService.GetSelectedComponents();
		    if (selection.Count < 2)
		    {
			    return;
		    }

		    IComponent primary = SelectionService.PrimarySelection as IComponent;
		    if (primary == null)
		    {
			    return;
		    }

		    Nullable<int> top = null;
		    Nullable<int> height = null;

		    if (!GetTopAndHeightPropertyValue(primary, ref top, ref height))
		    {
			    return;
		    }

		    int param = top.Value + height.Value;

		    foreach (IComponent component in selection)
		    {
			    if (component == primary)
			    {
				    continue;
			    }

			    Nullable<int> maxheight = null;
				if (GetHeightPropertyValue(component, ref maxheight))
			    {
				    SetTopPropertyValue(component, param - maxheight.Value);
			    }
		    }
	    }

	    /// <summary>
	    /// Works like MakeBottomAlignment but targets the primary's vertical midpoint, Top + Height
	    /// / 2 in integer division, and sets each Top to that value minus half the component's own
	    /// height.
	    /// </summary>
	    public void MakeVertCenterAlignment(bool rootComponentBiDi)
	    {
		    ICollection selection = SelectionService.GetSelectedComponents();
		    if (selection.Count < 2)
		    {
			    return;
		    }

		    IComponent primary = SelectionService.PrimarySelection as IComponent;
		    if (primary == null)
		    {
			    return;
		    }

		    Nullable<int> topValue = null;
		    Nullable<int> height = null;

		    if (!GetTopAndHeightPropertyValue(primary, ref topValue, ref height))
		    {
			    return;
		    }

		    int param = topValue.Value + height.Value / 2;

		    foreach (IComponent component in selection)
		    {
			    if (component == primary)
			    {
				    continue;
			    }

			    Nullable<int> maxheight = null;
				if (GetHeightPropertyValue(component, ref maxheight))
			    {
				    SetTopPropertyValue(component, param - maxheight.Value / 2);
			    }
		    }

	    }


	    /// <summary>
	    /// Copies the primary's width to every other selected component; returns when the primary's
	    /// width cannot be read.
	    /// </summary>
	    public void MakeSameWidth()
        {
	        ICollection selection = SelectionService.GetSelectedComponents();
	        if (selection.Count < 2)
	        {
		        return;
	        }

	        IComponent primary = SelectionService.PrimarySelection as IComponent;
	        if (primary == null)
	        {
		        return;
	        }

	        int value = 0;
	        if (!GetWidthPropertyValue(primary, ref value))
	        {
		        return;
	        }

	        foreach (IComponent component in selection)
	        {
		        if (component == primary)
		        {
			        continue;
		        }

				SetWidthPropertyValue(component, value);
	        }
        }

        /// <summary>
        /// GetHeightPropertyValue sees only serializable values, so a primary whose height is at
        /// its default leaves the selection unchanged.
        /// </summary>
        public void MakeSameHeight()
        {
	        ICollection selection = SelectionService.GetSelectedComponents();
	        if (selection.Count < 2)
	        {
		        return;
	        }

	        IComponent primary = SelectionService.PrimarySelection as IComponent;
	        if (primary == null)
	        {
		        return;
	        }

	        Nullable<int> value = null;
	        if (!GetHeightPropertyValue(primary, ref value))
	        {
		        return;
	        }
			

	        foreach (IComponent component in selection)
	        {
		        if (component == primary)
		        {
			        continue;
		        }

		        SetHeightPropertyValue(component, value.Value);
	        }
        }

		/// <summary>
		/// Reads width and height from the primary's Width, Height or Size, then writes to
		/// whichever of those properties each other component serializes, so a component exposing
		/// both Size and Width or Height can get several writes. Properties that are read-only or
		/// at their default value are not written.
		/// </summary>
		public void MakeSameSize()
		{
			ICollection selection = SelectionService.GetSelectedComponents();
			if (selection.Count < 2)
			{
				return;
			}

			IComponent primary = SelectionService.PrimarySelection as IComponent;
			if (primary == null)
			{
				return;
			}

			Nullable<int> width = null;
			Nullable<int> height = null;
			foreach (PropertyDescriptor pd in DotNetComponent.GetProperties(primary))
			{
			    if (!pd.IsReadOnly && pd.ShouldSerializeValue(primary))
			    {
					if (pd.Name.Equals("Width"))
					{
						width = (int)pd.GetValue(primary);
					}
					else if (pd.Name.Equals("Height"))
					{
						height = (int)pd.GetValue(primary);
					}
					else if (pd.Name.Equals("Size"))
					{
						Size size = (Size)pd.GetValue(primary);
						width = size.Width;
						height = size.Height;
					}

					if (width.HasValue && height.HasValue)
					{
				        break;
			        }
			    }
			}

			if (!width.HasValue || !height.HasValue)
			{
				return;
			}

			foreach (IComponent component in selection)
			{
				if (component == primary)
				{
					continue;
				}

				foreach (PropertyDescriptor pd in DotNetComponent.GetProperties(component))
				{
					if (!pd.IsReadOnly && pd.ShouldSerializeValue(component))
					{
						if (pd.Name.Equals("Width"))
						{
							pd.SetValue(component, width.Value);
						}
						else if (pd.Name.Equals("Height"))
						{
							pd.SetValue(component, height.Value);
						}
						else if (pd.Name.Equals("Size"))
						{
							Size size = new Size(width.Value, height.Value);
							pd.SetValue(component, size);
						}
					}
				}
			}
		}


        /// <summary>
        /// Same scan as GetLeftAndWidthPropertyValue, for the vertical pair: height from Height or
        /// Size, top from Y, Top or Location.
        /// </summary>
        private bool GetTopAndHeightPropertyValue(IComponent component, ref Nullable<int> top, ref Nullable<int> height)
        {
            foreach (PropertyDescriptor pd in DotNetComponent.GetProperties(component))
            {
                if (!pd.IsReadOnly && pd.ShouldSerializeValue(component))
                {
	                if (pd.Name.Equals("Height"))
	                {
		                height = (int)pd.GetValue(component);
	                } 
					else if (pd.Name.Equals("Size"))
					{
			            height = ((Size)pd.GetValue(component)).Height;
					}
	                else if (pd.Name.Equals("Y") || pd.Name.Equals("Top"))
	                {
			            top = (int)pd.GetValue(component);
	                }
	                else if (pd.Name.Equals("Location"))
	                {
		                top = ((Point)pd.GetValue(component)).Y;
	                }

		            if (top != null && height != null)
		            {
				        break;
			        }
		        }
	        }

	        if (top != null && height != null)
	        {
		        return true;
	        }

            return false;
        }

	    /// <summary>
	    /// Returns at the first Height or Size property found, so whichever comes first in
	    /// descriptor order decides.
	    /// </summary>
	    private bool GetHeightPropertyValue(IComponent component, ref Nullable<int> height)
        {
            foreach (PropertyDescriptor pd in DotNetComponent.GetProperties(component))
            {
                if (!pd.IsReadOnly && pd.ShouldSerializeValue(component))
                {
                    if (pd.Name.Equals("Height"))
                    {
                        height = (int)pd.GetValue(component);
                        return true;
                    }

                    if (pd.Name.Equals("Size"))
                    {
                        height = ((Size)pd.GetValue(component)).Height;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Needs three or more selected components. After sorting by Left, the span from the first
        /// left edge to the last right edge, minus all widths and divided by count - 1, gives the
        /// gap; each control from the second on is placed one gap after the end of the previous
        /// sorted control. Lefts 0, 30 and 100 with widths 20 give span 120 and gap (120 - 60) / 2
        /// = 30, so the middle control moves to 50 and the last stays at 100.
        /// </summary>
        public void MakeEvenAcrossSpace()
        {
	        ICollection selection = SelectionService.GetSelectedComponents();

            int iControlCount = selection.Count;
            if (iControlCount < 3)
            {
                return;
            }

            IComponent primary = SelectionService.PrimarySelection as IComponent;
            if (primary == null)
            {
                return;
            }

			// Get client size of parent
			Size szClient = GetClientSize(GetRootComponent());
			int iAvailWidth = szClient.Width;

			List<DotNetEvenSpaceHelper> evenSpace = new List<DotNetEvenSpaceHelper>(iControlCount);
			foreach (IComponent component in selection)
			{
				evenSpace.Add(new DotNetEvenSpaceHelper(component, true));
			}

			// sort all controls based on starting left values in ascending order
			evenSpace.Sort(SortByLeftOrTopValue);
            
			// Find out distance between first and last controls
            int spaceBetweenFirstLast = evenSpace[iControlCount - 1].PropLeftOrTop + evenSpace[iControlCount - 1].PropWidthOrHeight - evenSpace[0].PropLeftOrTop;

            // Calculate sum of widths of all controls
            int iTotalWidths = 0;
            foreach (DotNetEvenSpaceHelper eh in evenSpace)
            {
                iTotalWidths += eh.PropWidthOrHeight;
            }

            // Calculate spacing required between controls
            int spacing = (spaceBetweenFirstLast - iTotalWidths) / (iControlCount - 1);
            // Integer division drops any remainder: lefts 0, 30 and 101 give gap 61 / 2 = 30, so
            // the last control moves from 101 to 100.
            int startPos = evenSpace[0].PropLeftOrTop;
            for (int i = 1; i < iControlCount; i++) {
				// startPos keeps advancing even when a control is skipped below, so the controls
				// after it still follow the computed layout.
				startPos += evenSpace[i - 1].PropWidthOrHeight + spacing;

                // A placement whose right edge would pass the root's client width is skipped, and
                // that control stays where it was.
                if (startPos + evenSpace[i].PropWidthOrHeight > iAvailWidth)
                {
                    continue;
                }

                evenSpace[i].SetComponentValue(startPos);
            }
        }

        /// <summary>
        /// Vertical counterpart of MakeEvenAcrossSpace, using Top, Height and the root's client
        /// height; it does not require a primary selection.
        /// </summary>
        public void MakeEvenDownSpace()
        {
	        ICollection selection = SelectionService.GetSelectedComponents();

            int iControlCount = selection.Count;
			if (iControlCount < 3)
            {
                return;
            }

			// Get client size
			Size szClient = GetClientSize(GetRootComponent());
			int iAvailHeight = szClient.Height;

			List<DotNetEvenSpaceHelper> evenSpace = new List<DotNetEvenSpaceHelper>(iControlCount);
			foreach (IComponent component in selection)
            {
				evenSpace.Add(new DotNetEvenSpaceHelper(component, false));
            }

            // sort all controls based on starting top values in ascending order
			evenSpace.Sort(SortByLeftOrTopValue);

            // Find out distance between first and last controls
            int spaceBetweenFirstLast = evenSpace[iControlCount - 1].PropLeftOrTop + evenSpace[iControlCount - 1].PropWidthOrHeight - evenSpace[0].PropLeftOrTop;

            // Calculate sum of Height of all controls
            int iTotalHeights = 0;
			foreach (DotNetEvenSpaceHelper eh in evenSpace)
			{
				iTotalHeights += eh.PropWidthOrHeight;
			}

            // Calculate spacing required between controls
            int spacing = (spaceBetweenFirstLast - iTotalHeights) / (iControlCount - 1);
			int startPos = evenSpace[0].PropLeftOrTop;
			for (int i = 1; i < iControlCount; i++)
			{
				startPos += evenSpace[i - 1].PropWidthOrHeight + spacing;

				if (startPos + evenSpace[i].PropWidthOrHeight > iAvailHeight)
				{
					continue;
				}

				evenSpace[i].SetComponentValue(startPos);
			}
		}

	    /// <summary>
	    /// Orders by ascending Left or Top; List.Sort is not stable, so controls with equal starts
	    /// can come out in either order.
	    /// </summary>
	    private int SortByLeftOrTopValue(DotNetEvenSpaceHelper object1, DotNetEvenSpaceHelper object2)
        {
            return object1.PropLeftOrTop.CompareTo(object2.PropLeftOrTop);
        }

        /// <summary>
        /// For each selected control that has text and does not have AutoSize on, asks the size
        /// checker for an optimum size and applies it only when it is larger in at least one
        /// dimension. The whole optimum size is applied, so the other dimension can shrink. Each
        /// applied size is also sent to Parent under the control's mapped name.
        /// </summary>
        public void MakeSizeToContent()
        {
            ICollection selection = SelectionService.GetSelectedComponents();

            foreach (IComponent component in selection)
            {
	            System.Windows.Forms.Control ctrl = component as System.Windows.Forms.Control;
	            if (ctrl == null || ctrl.Text.Length == 0)
	            {
		            continue;
	            }

	            PropertyDescriptor autoSizeProp = FindProperty(component, "AutoSize");
	            if (autoSizeProp != null && (bool) autoSizeProp.GetValue(component))
	            {
		            continue;
	            }

	            DotNetCheckControlSize ccs = new DotNetCheckControlSize(ctrl);
	            Size optSize = new Size(0, 0);
	            if (!ccs.GetOptimumCtrlSize(ref optSize))
	            {
		            continue;
	            }

	            // Set the size value on the control
	            PropertyDescriptor sizeProp = FindProperty(component, "Size");
	            if (sizeProp == null)
	            {
		            continue;
	            }

	            // Make sure that one of the control's dimensions has changed
	            Size currSize = (Size) sizeProp.GetValue(component);
	            if (optSize.Width <= currSize.Width && optSize.Height <= currSize.Height)
	            {
		            continue;
	            }
	            
	            sizeProp.SetValue(component, optSize);

	            // Pass the size change to Passolo
	            string componentName = GetComponentNameFromService(component);
	            if (string.IsNullOrEmpty(componentName))
	            {
		            continue;
	            }

	            string typeName = component.GetType().AssemblyQualifiedName;
	            DotNetObjectValue objValue = DotNetCoreFrameworkCommon.GetObjectValue(optSize, "Size", false);
	            Parent.SetValueToPassolo(componentName, "Size", objValue, typeName);
            }
        }

        /// <summary>
        /// Acts only while the design view has focus. Arrow keys move each selected component one
        /// pixel from its current position; with BiDi the horizontal direction is mirrored, so Left
        /// moves +1 and Right moves -1. Any other key does nothing.
        /// </summary>
        public void MoveComponentsPosition(int key, bool rootComponentBiDi)
        {
	        if (!((System.Windows.Forms.Control) View).Focused)
	        {
		        return;
	        }

	        ICollection selection = SelectionService.GetSelectedComponents();

	        // val is not reset inside the loop, but key is the same for every component, so all of
	        // them get the same delta.
	        int val = 1;
	        foreach (IComponent component in selection)
	        {
		        if (key == (int)Keys.Left)
		        {
			        if (!rootComponentBiDi)
			        {
				        val = -1;
			        }

			        SetLeftPropertyValue(component, val, true);
		        }
		        else if (key == (int)Keys.Up)
		        {
			        SetTopPropertyValue(component, -1, true);
		        }
		        else if (key == (int)Keys.Right)
		        {
			        if (rootComponentBiDi)
			        {
				        val = -1;
			        }

			        SetLeftPropertyValue(component, val, true);
		        }
		        else if (key == (int)Keys.Down)
		        {
			        SetTopPropertyValue(component, 1, true);
		        }
	        }
        }

        /// <summary>
        /// Same key handling as MoveComponentsPosition, applied to width and height instead of
        /// position; Up shrinks the height by one and Down grows it by one.
        /// </summary>
        public void ChangeComponentsSize(int key, bool rootComponentBiDi)
        {
	        if (!((System.Windows.Forms.Control) View).Focused)
	        {
		        return;
	        }

	        ICollection selection = SelectionService.GetSelectedComponents();

	        int val = 1;
	        foreach (IComponent component in selection)
	        {
		        if (key == (int)Keys.Left)
		        {
			        if (!rootComponentBiDi)
			        {
				        val = -1;
			        }

			        SetWidthPropertyValue(component, val, true);
		        }
		        else if (key == (int)Keys.Up)
		        {
			        SetHeightPropertyValue(component, -1, true);
		        }
		        else if (key == (int)Keys.Right)
		        {
			        if (rootComponentBiDi)
			        {
				        val = -1;
			        }

			        SetWidthPropertyValue(component, val, true);
		        }
		        else if (key == (int)Keys.Down)
		        {
			        SetHeightPropertyValue(component, 1, true);
		        }
	        }
        }


        /// <summary>
        /// Replaces the selection with this one component as a click-type selection; null is
        /// ignored.
        /// </summary>
        public void SelectComponent(IComponent component)
        {
            if (component == null)
            {
                return;
            }

            List<IComponent> selection = new List<IComponent>(1);
            selection.Add(component);

            SelectionService.SetSelectedComponents(selection, SelectionTypes.Click);
        }

        /// <summary>
        /// Returns false without doing anything when the requested names equal, in order, the last
        /// stored selection. Otherwise each name is resolved through the mapping service, unknown
        /// names are skipped, and the components found are selected. The requested names, unknown
        /// ones included, are stored before the selection is set, and OnSelectionChanged compares
        /// the new selection against them.
        /// </summary>
        public bool SelectComponents(string[] componentNamesArray)
        {
            List<string> componentNames = componentNamesArray.ToList();
            if (!IsSelectedComponents(componentNames))
            {
	            List<IComponent> components = new List<IComponent>();

                foreach (string name in componentNames)
                {
                    IDotNetComponent component = ComponentNameMappingService.GetComponent(name);
                    if (component != null)
                    {
                        IComponent ctrl = DotNetComponent.UnwrapComponent(component);
                        if (ctrl != null)
                        {
                            // SelectParentControl can change the current selection to ancestors
                            // before the final SetSelectedComponents replaces it.
                            SelectParentControl(ctrl);
                            components.Add(ctrl);
                        }
                    }
                }

                // Display then in the editor - (.NET results in 'blue' box outline)
                // Note that the event for this will not fire : refer to OnSelectionChanged
                if (components.Count > 0)
                {
                    ClearSelectedComponentList();
                    AddRangeSelectedComponents(componentNames);

                    SelectionService.SetSelectedComponents(components, SelectionTypes.Replace);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Skips root components and controls whose parent is missing or a root. It also returns
        /// when the current selection already holds the parent, a sibling under the same parent, or
        /// a child of this control, all compared by Name.
        /// </summary>
        private void SelectParentControl(IComponent component)
        {
	        if (IsRootComponent(component))
	        {
		        return;
	        }

            System.Windows.Forms.Control ctrl = component as System.Windows.Forms.Control;
            if (ctrl != null)
	        {
		        var parent = ctrl.Parent;
		        if (parent == null || IsRootComponent(parent))
		        {
			        return;
		        }

		        bool parentIsSelected = false;

		        ICollection selColl = SelectionService.GetSelectedComponents();
		        foreach (object loop in selColl)
		        {
			        var loopCtrl = loop as System.Windows.Forms.Control;
			        if (loopCtrl == null)
			        {
				        continue;
			        }

			        if (loopCtrl.Name == parent.Name)
			        {
				        parentIsSelected = true;
				        break;
			        }
			        else if (loopCtrl.Parent != null)
			        {
				        if (loopCtrl.Parent.Name == parent.Name)
				        {
					        parentIsSelected = true;
					        break;
				        }
				        else if (loopCtrl.Parent.Name == ctrl.Name)
				        {
					        parentIsSelected = true;
					        break;
				        }
			        }
		        }

		        if (parentIsSelected)
		        {
			        return;
		        }

		        // Select the ancestors above the parent as well
		        parent = parent.Parent;
		        // Starting at the grandparent, each pass replaces the selection with one ancestor
		        // and stops after a root-type ancestor or at the top of the chain; the caller's
		        // later SetSelectedComponents replaces whatever remains selected.
		        if (parent == null || IsRootComponent(parent))
		        {
			        return;
		        }

		        while (parent != null)
		        {
			        List<IComponent> selection = new List<IComponent>();
			        selection.Add(parent);
			        SelectionService.SetSelectedComponents(selection, SelectionTypes.Replace);

			        if (IsRootComponent(parent))
			        {
				        break;
			        }

			        parent = parent.Parent;
		        }
	        }
        }

        /// <summary>
        /// Restores original scaled dimensions obtained from Parent: the root's ClientSize under
        /// the name $this when rootHasSize, then the Size (unless SkipSettingSize) and Location of
        /// every named control. The root itself never gets its Location set here.
        /// </summary>
        public void ResetDialogPosition(bool rootHasSize)
        {
            IComponent component = GetRootComponent();

            // Only if it has width and height set, reset its size (don't have to set position)
            if (rootHasSize)
            {
                SetComponentDimension(component, "$this", "ClientSize");
            }

            foreach (IComponent other in ComponentContainer.Components)
            {
                // Do this check, else you will move the dialog to 0,0 coords
                if (!ReferenceEquals(other, component))
                {
                    System.Windows.Forms.Control ctrl = other as System.Windows.Forms.Control;
                    if (ctrl != null && !string.IsNullOrEmpty(ctrl.Name))
                    {
                        if (!SkipSettingSize(ctrl))
                        {
                            SetComponentDimension(other, ctrl.Name, "Size");
                        }

                        SetComponentDimension(other, ctrl.Name, "Location");
                    }
                }
            }
        }

        /// <summary>
        /// Same restore for the selected components only. A selected root with rootHasSize gets its
        /// ClientSize; a selected root without it goes through the ordinary control path under its
        /// own Name.
        /// </summary>
        public void ResetControlsPosition(bool rootHasSize)
        {
            ICollection selColl = SelectionService.GetSelectedComponents();
            IComponent component = GetRootComponent();

            System.Windows.Forms.Control ctrl;
            foreach (IComponent collItem in selColl)
            {
                // do this check, else you will move the dialog to 0,0 coords
                if (ReferenceEquals(collItem, component) && rootHasSize)
                {
                    SetComponentDimension(component, "$this", "ClientSize");
                    continue;
                }

                ctrl = collItem as System.Windows.Forms.Control;
                if (ctrl != null && !string.IsNullOrEmpty(ctrl.Name))
                {
                    if (!SkipSettingSize(ctrl))
                    {
                        SetComponentDimension(collItem, ctrl.Name, "Size");
                    }

                    SetComponentDimension(collItem, ctrl.Name, "Location");
                }
            }
        }

        /// <summary>
        /// Returns false for any control with AutoSize off; otherwise compares the control's type
        /// with the WPF and the Windows Forms Label types through IsAssignableFrom.
        /// </summary>
        private bool SkipSettingSize(System.Windows.Forms.Control control)
        {
            // # 97291 - Label always AutoSize - e.g. caused by LoadNewDeviceSystem call
            
            if (!control.AutoSize)
                return false;

            Type t = control.GetType();
            return t.IsAssignableFrom(typeof(System.Windows.Controls.Label)) ||
                   t.IsAssignableFrom(typeof(System.Windows.Forms.Label)); 
        }

        /// <summary>
        /// Converts the current value to a DotNetObjectValue, lets Parent replace it by reference
        /// with the original scaled value for controlName, and writes it back only when Parent
        /// returns true. A missing property is skipped.
        /// </summary>
        private void SetComponentDimension(IComponent component, string controlName, string propName)
        {
	        PropertyDescriptor prop = FindProperty(component, propName);
	        if (prop == null)
	        {
		        return;
	        }

	        var controlSizeValue = prop.GetValue(component);
	        DotNetObjectValue objValue = DotNetCoreFrameworkCommon.GetObjectValue(controlSizeValue, propName, false);
	        bool valueSet = Parent.GetOriginalScaledDimension(controlName, ref objValue, propName);

	        if (valueSet)
	        {
		        var valueToSet = DotNetCoreFrameworkCommon.GetValueObject(objValue);
		        prop.SetValue(component, valueToSet);
	        }
        }

        /// <summary>
        /// Mirrors a form or container for right-to-left layout. The base control only toggles its
        /// right-to-left properties; for a form its direct children keep their positions and only
        /// their descendants are mirrored, while for other containers the direct children are
        /// mirrored across the container's client width. When the last flag is set, each direct
        /// child's resulting Location is sent to Parent.
        /// </summary>
        public void FlipComponent(IDotNetComponent baseComponent, bool formIsFlipped, bool isForm,
            bool setValueToPassolo)
        {
            System.Windows.Forms.Control ctl = DotNetComponent.UnwrapComponent(baseComponent) as System.Windows.Forms.Control;

            // $this is the name under which Parent is asked which of the base control's properties
            // may flip.
            ChangeProperties(ctl, formIsFlipped, false, 0, "$this");

            foreach (System.Windows.Forms.Control ctrl in ctl.Controls)
            {
                if (isForm)
                {
                    ParseFlip1(ctrl, formIsFlipped);
                }
                else
                {
                    ParseFlip2(ctrl, formIsFlipped, ctl.ClientSize.Width);
                }

                if (setValueToPassolo)
                {
                    string typeName = ctrl.GetType().AssemblyQualifiedName;
                    DotNetObjectValue objValue = DotNetCoreFrameworkCommon.GetObjectValue(ctrl.Location, "Location", false);
                    Parent.SetValueToPassolo(ctrl.Name, "Location", objValue, typeName);
                }
            }
        }

        /// <summary>
        /// Parent supplies the property names allowed to flip for ctlName and can exclude the whole
        /// control by returning false; unnamed controls are skipped. RightToLeftLayout is inverted,
        /// and RightToLeft switches between Yes and No, with Inherit becoming Yes. Dock, Anchor and
        /// the X position are mirrored only when changelocation is set.
        /// </summary>
        private void ChangeProperties(System.Windows.Forms.Control ctl, bool formIsFlipped, bool changelocation, int parentwidth, string ctlName)
        {
            if (string.IsNullOrEmpty(ctl.Name))
            {
                return;
            }

            if (ctlName == null)
            {
                ctlName = GetComponentName(ctl);
            }

	        string[] filterNames = new string[] { };
	        if (!Parent.GetFlippedTokenPropertyNames(ctlName, formIsFlipped, ref filterNames))
	        {
		        return;
	        }

            // Need to set all properties here, and then recalculate for the location...
            PropertyDescriptorCollection propColl = DotNetComponent.GetProperties(ctl);
            string propName = null;
            PropertyDescriptor prop;

            // Each property is flipped inside its own try block, so an exception on one does not
            // stop the others.
            try
            {
                propName = "RightToLeftLayout";
                prop = propColl.Find(propName, true);
                if (prop != null && filterNames.Contains(propName))
                {
                    bool val = (bool)prop.GetValue(ctl);
                    prop.SetValue(ctl, !val);               
                }
            }
            catch (System.Exception)
            {
                // Nothing to do
            }

            try
            {
                propName = "RightToLeft";
                prop = propColl.Find(propName, true);
                if (prop != null && filterNames.Contains(propName))
                {
                    var val = (RightToLeft)prop.GetValue(ctl);
                    val = val == RightToLeft.Yes ? RightToLeft.No : RightToLeft.Yes;
                    prop.SetValue(ctl, val);
                }
            }
            catch (System.Exception)
            {
                // Nothing to do
            }

            if (!changelocation)
            {
                return;
            }

            // Dock Left and Right swap and every other style stays as it is.
            DockStyle dockStyle = DockStyle.None;
            try
            {
                propName = "Dock";
                prop = propColl.Find(propName, true);
                if (prop != null && filterNames.Contains(propName))
                {
                    dockStyle = (DockStyle)prop.GetValue(ctl);

                    DockStyle dkVal = dockStyle;
                    switch (dockStyle)
                    {
                        case DockStyle.Left:
                            dkVal = DockStyle.Right;
                            break;
                        case DockStyle.Right:
                            dkVal = DockStyle.Left;
                            break;
                    } 
                    

                    if (dkVal != dockStyle)
                    {
                        prop.SetValue(ctl, dkVal);
                    }
                }
            }
            catch (System.Exception)
            {
                // Nothing to do
            }

            // dockStyle keeps its value from before the swap and stays None when Dock is not in
            // the allowed list; a Fill-docked control keeps its Anchor and position.
            if (dockStyle == DockStyle.Fill)
            {
                return;
            }

            propName = "Anchor";
            prop = propColl.Find(propName, true);
            if (prop != null && filterNames.Contains(propName))
            {
                AnchorStyles anchor = (AnchorStyles) prop.GetValue(ctl);
                AnchorStyles anVal = anchor;

                // Only a single horizontal side is swapped, so a control anchored both left and
                // right keeps both.
                if ((anchor & (AnchorStyles.Left | AnchorStyles.Right)) == AnchorStyles.Left)
                {
                    anVal &= ~AnchorStyles.Left;
                    anVal |= AnchorStyles.Right;
                }
                else if ((anchor & (AnchorStyles.Left | AnchorStyles.Right)) == AnchorStyles.Right)
                {
                    anVal &= ~AnchorStyles.Right;
                    anVal |= AnchorStyles.Left;
                }

                if (anVal != anchor)
                {
                    try
                    {
                        prop.SetValue(ctl, anVal);
                    }
                    catch (System.Exception)
                    {
                    }
                }
             }


            // Mirrors X within the parent's client width: width 300, X 20 and control width 80
            // give 300 - 20 - 80 = 200. This direct assignment always happens, while the
            // descriptor write below runs only when Location is in the allowed list.
            ctl.Location = new Point(parentwidth - ctl.Location.X - ctl.Width, ctl.Location.Y);

            propName = "Location";
            object newLocation = ctl.Location;

            prop = propColl.Find(propName, true);
            if (prop != null && filterNames.Contains(propName))
            {
                prop.SetValue(ctl, newLocation);
            }
        }

        /// <summary>
        /// Used for a form's direct children: the child keeps its position, and its descendants are
        /// mirrored against the child's own client width.
        /// </summary>
        private void ParseFlip1(System.Windows.Forms.Control ctl, bool formisflipped)
        {
            ChangeProperties(ctl, formisflipped, false, 0, null);

            foreach (System.Windows.Forms.Control ctrl in ctl.Controls)
            {
                ParseFlip2(ctrl, formisflipped, ctl.ClientSize.Width);
            }
        }

        /// <summary>
        /// Mirrors ctl within parentwidth, then recurses so that each level is mirrored against its
        /// own parent's client width.
        /// </summary>
        private void ParseFlip2(System.Windows.Forms.Control ctl, bool formisflipped, int parentwidth)
        {
            ChangeProperties(ctl, formisflipped, true, parentwidth, null);

            foreach (System.Windows.Forms.Control ctrl in ctl.Controls)
            {
                ParseFlip2(ctrl, formisflipped, ctl.ClientSize.Width);
            }
        }
    }
}
