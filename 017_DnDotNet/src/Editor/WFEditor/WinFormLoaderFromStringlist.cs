/*
 * Builds a designer control tree from the token list held by the controller's resource object.
 * Each Run passes the tokens in order through a property factory. Every control token is
 * registered by ID, and each later property token is attached to the most recent control. Two
 * visitors then run over the complex properties, after which a component is created per control,
 * given resource data, and nested under the control its Parent key names. The key "$this" stands
 * for the root passed in. The host overload creates components through the designer host and
 * applies ZOrder; the other instantiates types directly.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DnDotNet.WFControlModel;
using DotNetCoreSupport.Common;
using ReflectionHelper;

namespace DnDotNet.Editor.WFEditor
{
    internal class WinFormLoaderFromStringlist
    {
        /// <summary>
        /// Keyed by control ID and never cleared, so a repeated ID in the token list, or a second
        /// Run on the same instance, makes Add throw.
        /// </summary>
        private Dictionary<string, WFControl> WfControls;
        public WinFormLoaderFromStringlist()
        {
            WfControls = new Dictionary<string, WFControl>();
        }
        /// <summary>
        /// Set at the start of each Run from the controller's project; MakeControl reads it, so
        /// MakeControl must not be called before Run.
        /// </summary>
        ControlTypeMapping ControlTypeMapping;
        /// <summary>
        /// Tries the type name as given, then as fully qualified. An unresolved name yields a
        /// placeholder panel component that carries the error message, not null. Any exception
        /// during lookup or creation is swallowed and null is returned, which the caller skips.
        /// </summary>
        private IDotNetComponent MakeControl(string controlType, IDotNetDesignerLoaderHost host, IDotNetInheritanceService inheritanceService)
        {
            IDotNetComponent ctrl = null;

            if (inheritanceService != null)
            {
                inheritanceService.SetModifiableFlag(0);

            }
            try
            {
                IDotNetType type = DotNetHelper.GetDotNetType(controlType);
                if (type == null)
                {
                    type = DotNetHelper.GetDotNetTypeFullyQualified(controlType);
                }
                if (type == null)
                {
                    string message = "Type not found " + controlType;
                    DotNetLog.Error(message, true);
                    ctrl = host.CreateQUAROVIOPanelComponent(message);
                }
                else
                {
                    // Only resolved types pass through the project's type mapping before the host
                    // creates the component.
                    type = ControlTypeMapping.MapType(type);
                    ctrl = host.CreateComponent(type);
                }
                
            }
            catch 
            {

            }
            
            return ctrl;
            
        }
        /// <summary>
        /// Only placeholder panels are changed; both values given to them come from the same fully
        /// qualified type name the control was declared with.
        /// </summary>
        private void CheckForQUAROVIOPanel(IDotNetComponent control, string fullQualifiedName)
        {
            
            if (control.IsQUAROVIOPanel())
            {
                control.SetQUAROVIOPanelInfo(ResNameMapper.FullQualifiedAssemblyNameToQualifiedAssemblyName(fullQualifiedName), ResNameMapper.FullQualifiedAssmblyNameToFullName(fullQualifiedName));
            }
        }
        /// <summary>
        /// Returns true on every path that completes, including when no "$this" control exists;
        /// failures surface as exceptions.
        /// </summary>
        public bool Run(IDotNetComponent root, IDotNetDesignerLoaderHost host, QuarovioEditorControler controler)
        {
            
            PAIResourceE resourceE = controler._resourceE;
            WFPropertyFactory factory = new WFPropertyFactory(resourceE);
            ControlTypeMapping = new ControlTypeMapping(controler.GetProject());
            var tokenCount = resourceE.TokenCount;
            WFControl lastCtrl = null;
            for (int i = 0; i < tokenCount; i++)
            {
                // Tokens must arrive as a control followed by its properties. For example,
                // [control "$this", simple Text, control "button1", complex Font] attaches Text to
                // "$this" and Font to "button1".
                IWFProperty prop = factory.CreateOrAssignControl(i, null, true, controler);
                if (prop != null) 
                {
                    if (prop is WFControl)
                    {
                        lastCtrl = prop as WFControl;
                        WfControls.Add(lastCtrl.ID, lastCtrl);
                    }
                    else
                    {
                        // A property token that comes before any control token cannot be
                        // attributed to a control, so the load is aborted.
                        if (lastCtrl == null)
                        {
                            throw new System.Exception(string.Format(Messages.ErrMsgControlUnresolved, "Control"));
                        }
                        if (prop is WFComplexProperty)
                        {
                            WFComplexProperty complexProp = (WFComplexProperty)prop;
                            lastCtrl.AddToComplexProps(complexProp);
                        }
                        else if (prop is WFSimpleProperty)
                        {
                            WFSimpleProperty simpleProp = (WFSimpleProperty)prop;
                            lastCtrl.AddToSimpleProps(simpleProp);
                        }
                    }
                }
            }
            // On each complex property the update visitor runs before the fold visitor. Both run
            // before any component exists, so ApplyResourceData later sees the visited properties.
            StringlistUpdateVisitor visitor = new StringlistUpdateVisitor(resourceE, controler);
            FoldComplexPropertyVisitor foldVisitor = new FoldComplexPropertyVisitor();
            foreach (KeyValuePair<string, WFControl> entry in WfControls)
            {
                foreach (IWFProperty prop in entry.Value.ComplexProperties.Properties)
                {
                    WFSimpleProperty simpleProp = prop as WFComplexProperty;
                    simpleProp.Accept(visitor);
                    simpleProp.Accept(foldVisitor);
                }
            }

            
            // Holds root under "$this" plus only those components created as controls. The
            // parenting and ZOrder passes look parents up here, so a parent that did not become a
            // control leaves its children unattached.
            Dictionary<string, IDotNetComponent> controls = new Dictionary<string, IDotNetComponent>();
            controls.Add("$this", root);
            root.SuspendLayout();
            // Root was suspended just above, so this early exit must resume it before returning.
            if (WfControls.Count == 0 || !WfControls.ContainsKey("$this"))
            {
                root.ResumeLayout();
                return true;
            }

            WfControls["$this"].ApplyResourceData(root);
            
            root.SetControlName(WfControls["$this"].ResName);
            IDotNetInheritanceService inheritanceService = host.GetInheritanceService();
            IDotNetComponentNameMappingService nameMappingService = host.GetComponentNameMappingService();

            foreach (KeyValuePair<string, WFControl> control in WfControls)
            {
                if (!control.Key.Equals("$this")) 
                {
                    // A component that is not a control still gets resource data below, but it is
                    // not named, registered or suspended, and so it takes no part in parenting or
                    // layout resume.
                    IDotNetComponent winFormControl = MakeControl(control.Value.Type, host, inheritanceService);
                    if (winFormControl != null)
                    {
                        if (winFormControl.IsControl())
                        {
                            winFormControl.SetControlName(control.Key);
                            nameMappingService.AddComponentName(winFormControl, control.Key);
                            CheckForQUAROVIOPanel(winFormControl, control.Value.Type);
                            controls.Add(control.Key, winFormControl);
                            winFormControl.SuspendLayout();
                        }
                        control.Value.ApplyResourceData(winFormControl);
                    }
                }
            }
            // Parenting is a separate pass after every component exists, so a child listed before
            // its parent still finds it.
            foreach (KeyValuePair<string, WFControl> control in WfControls)
            {
                if (controls.ContainsKey(control.Key))
                {
                    if (control.Value.Parent != null && controls.ContainsKey(control.Value.Parent))
                    {
                        controls[control.Value.Parent].AddControl(controls[control.Key]);
                    }
                }
            }
            // Runs after all parenting, so child indexes are set on complete child lists. For
            // example, "button1" with Parent "$this" and ZOrder 0 calls
            // SetControlChildIndex(button1, 0) on root. Every key in controls is also a key in
            // WfControls, so the indexer lookups cannot miss.
            foreach (KeyValuePair<string, IDotNetComponent> entry in controls)
            {
                WFSimpleProperty ctrlZOrder = WfControls[entry.Key].GetSimpleProperty("ZOrder");
                if (ctrlZOrder != null)
                {
                    if (WfControls[entry.Key].Parent != null && controls.ContainsKey(WfControls[entry.Key].Parent))
                    {
                        int zOrder = DotNetHelper.GetObjectToInt(ctrlZOrder.Obj);
                        controls[WfControls[entry.Key].Parent].SetControlChildIndex(controls[entry.Key], zOrder);
                    }
                }
                // Resumes each component, matching the SuspendLayout it received when it was added
                // to controls.
                entry.Value.ResumeLayout();
            }

            
            return true;
        }
        /// <summary>
        /// Runs the same token, visitor and parenting passes as the host overload. It differs in
        /// that it instantiates types directly, registers no component names and applies no ZOrder.
        /// </summary>
        public bool Run(IDotNetComponent root, QuarovioEditorControler controler)
        {

            PAIResourceE resourceE = controler._resourceE;
            WFPropertyFactory factory = new WFPropertyFactory(resourceE);
            ControlTypeMapping = new ControlTypeMapping(controler.GetProject());

            var tokenCount = resourceE.TokenCount;
            WFControl lastCtrl = null;
            for (int i = 0; i < tokenCount; i++)
            {
                IWFProperty prop = factory.CreateOrAssignControl(i, null, true, controler);
                if (prop != null)
                {
                    if (prop is WFControl)
                    {
                        lastCtrl = prop as WFControl;
                        WfControls.Add(lastCtrl.ID, lastCtrl);
                    }
                    else
                    {

                        if (lastCtrl == null)
                        {
                            throw new System.Exception(string.Format(Messages.ErrMsgControlUnresolved, "Control"));
                        }
                        if (prop is WFComplexProperty)
                        {
                            WFComplexProperty complexProp = (WFComplexProperty)prop;
                            lastCtrl.AddToComplexProps(complexProp);
                            // Each complex property is expected to have Parent set once it has
                            // been added; this is checked only in debug builds.
                            Debug.Assert(complexProp.Parent != null);
                        }
                        else if (prop is WFSimpleProperty)
                        {
                            WFSimpleProperty simpleProp = (WFSimpleProperty)prop;
                            lastCtrl.AddToSimpleProps(simpleProp);
                        }
                    }
                }
            }
            // Unlike the host overload, this exits before running the visitors and before root is
            // suspended or touched.
            if (WfControls.Count == 0 || !WfControls.ContainsKey("$this"))
            {
                return true;
            }

            StringlistUpdateVisitor visitor = new StringlistUpdateVisitor(resourceE, controler);
            FoldComplexPropertyVisitor foldVisitor = new FoldComplexPropertyVisitor();
            foreach (KeyValuePair<string, WFControl> entry in WfControls)
            {
                foreach (IWFProperty prop in entry.Value.ComplexProperties.Properties)
                {
                    WFSimpleProperty simpleProp = prop as WFComplexProperty;
                    simpleProp.Accept(visitor);
                    simpleProp.Accept(foldVisitor);
                }
            }


            Dictionary<string, IDotNetComponent> controls = new Dictionary<string, IDotNetComponent>();
            controls.Add("$this", root);
            root.SuspendLayout();
            WfControls["$this"].ApplyResourceData(root);
            root.SetControlName(WfControls["$this"].ResName);

            foreach (KeyValuePair<string, WFControl> control in WfControls)
            {
                if (!control.Key.Equals("$this")) 
                {

                    // Only the name as given is tried. An unknown type becomes the Button special
                    // type rather than a placeholder panel, and the mapping is applied only to
                    // resolved types.
                    IDotNetType type = DotNetHelper.GetDotNetType(control.Value.Type);
                    if (type == null)
                    {
                        type = DotNetHelper.GetDotNetType(DotNetCoreSupportSpecialType.Button);
                    }
                    else
                    {
                        type = ControlTypeMapping.MapType(type);
                    }
                    IDotNetObject Obj = type.ActivatorCreateInstance();
                    if (Obj != null)
                    {
                        // Objects that cannot be used as controls stay out of controls, so they
                        // are neither parented nor resumed.
                        IDotNetComponent winFormControl = Obj.GetAsControl();
                        if (winFormControl != null)
                        {
                            winFormControl.SetControlName(control.Key);
                            controls.Add(control.Key, winFormControl);
                            winFormControl.SuspendLayout();

                        }
                        control.Value.ApplyResourceData(winFormControl);
                    }
                }
            }
            foreach (KeyValuePair<string, WFControl> control in WfControls)
            {
                if (controls.ContainsKey(control.Key))
                {
                    if (control.Value.Parent != null && controls.ContainsKey(control.Value.Parent))
                    {
                        controls[control.Value.Parent].AddControl(controls[control.Key]);
                    }
                }
            }
            // There is no ZOrder pass here, so child order is left to the AddControl calls above.
            foreach (KeyValuePair<string, IDotNetComponent> entry in controls)
            {
                entry.Value.ResumeLayout();
            }
            IDotNetComponent retObj = controls["$this"];
        	root.AddControls(retObj);
            return true;
        }
    }
}
