/*
 * Supports a Windows Forms designer. ScaleValueHelper converts layout values by dividing by scale
 * factors. WFDesignerDataPersistance walks the components of a designer host and reports
 * serializable property values to the editor controller, and GlobalEditorData holds one shared
 * resource reference. PerformFlush starts at the root component, recurses into owned child
 * controls and content properties, then sweeps the container for components the walk did not
 * record. Image lists, file dialogs, inherited read-only components and exact Splitter or
 * SplitContainer instances are skipped.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using DotNetCoreSupport.Common.Editor;
using TelneRo.Editor.WFEditor;

namespace DnDotNet.Editor.WFEditor
{
    public class ScaleValueHelper
    {
        /// <summary>
        /// Width and height factors; each scaled value is the original divided by its factor.
        /// </summary>
        private SizeF _scale;

        public ScaleValueHelper( float widthScale, float heightScale )
        {
            _scale = new SizeF( widthScale, heightScale );
        }

        internal SizeF ScaleFactor  { get { return _scale; } }

        private int ScaleInt( int x, float factor )
        {
            // Dividing and adding 0.5 before truncating rounds half up for positive values: 150 at
            // factor 1.5 gives 100, and 7 at factor 2 gives 4. Negative results truncate toward
            // zero, so -3 at factor 2 gives -1.
            return (int) ( x / factor + 0.5 );
        }

        private int ScaleX(int X) 
        { 
            return ScaleInt(X, _scale.Width );
        }
        
        private int ScaleY( int Y ) 
        {
            return ScaleInt(Y, _scale.Height );
        }

        private Point ScalePoint(Point point) 
        {
            int x = ScaleInt( point.X, _scale.Width );
            int y = ScaleInt( point.Y, _scale.Height );
            return new Point(x, y);
        }

        private Size ScaleSize(Size size) 
        {
            int w = ScaleInt( size.Width, _scale.Width );
            int h = ScaleInt( size.Height, _scale.Height );
            return new Size(w, h);
        }

        /// <summary>
        /// Replaces value with its scaled form for the recognised member names, and the casts
        /// require int, Point or Size to match the name. Any other name leaves value as given. The
        /// return only reports whether value is non-null.
        /// </summary>
        public bool GetScaleValue(string memberName, ref object value) 
        {
            switch(memberName) 
            {
                case "Width":    
                    value = ScaleInt( (int)value, _scale.Width ); 
                    break;
                case "Height": 
                    value = ScaleInt( (int)value, _scale.Height ); 
                    break;
                case "X":
                case "Left":     
                    value = ScaleX( (int)value );         
                    break;
                case "Y":
                case "Top":		
                    value = ScaleY( (int)value );         
                    break;
                case "Location": 
                    value = ScalePoint( (Point)value ); 
                    break;
                case "Size":
                case "ClientSize": 
                    value = ScaleSize( (Size)value ); 
                    break;
            }

            return (value != null);
        }
    }

    class WFDesignerDataPersistance
    {
        private QuarovioEditorControler _editorControler;
        private DesignWindowMediator _mediator;

        /// <summary>
        /// Limits property lookups to properties not marked design-only.
        /// </summary>
        private Attribute[] _attributes = new Attribute[] { DesignOnlyAttribute.No };

        public WFDesignerDataPersistance(QuarovioEditorControler editorControler, DesignWindowMediator mediator)
        {
            _editorControler = editorControler;
            _mediator = mediator;
        }

        /// <summary>
        /// The name table also serves as the visited set. Only components with a site name are
        /// added to it, so components that were filtered out are visited again by the sweep below
        /// and return early again.
        /// </summary>
        public void PerformFlush(IDesignerHost idh)
        {
            IComponent rootComp = idh.RootComponent;

            Hashtable nameTable = new Hashtable(idh.Container.Components.Count);
            
            ScanObject(nameTable, idh, rootComp);

            // Check to see if we've missed any components.  We shouldn't have,			
            // but if we have lets serialize them now.
            foreach( IComponent comp in idh.Container.Components)
            {
                if (comp != rootComp && !nameTable.ContainsKey(comp)) {
                    ScanObject(nameTable, idh, comp);
                }
            }
        }

        private bool IsSubResourceComponent(IComponent component)
        {
            // Resolves the component's type through ReflectionHelper; ImageList, OpenFileDialog
            // and SaveFileDialog kinds count as sub-resources and are not scanned.
            ReflectionHelper.ControlType type = global::ReflectionHelper.DotNetHelper.InheritedFrom(global::ReflectionHelper.DotNetHelper.GetDotNetType(component.GetType().AssemblyQualifiedName));
            switch( type )
            {
            case ReflectionHelper.ControlType.ImageList:
            case ReflectionHelper.ControlType.OpenFileDialog:
            case ReflectionHelper.ControlType.SaveFileDialog:
                return true;
            default:
                break;
            }
            return false;
        }

        private bool IsReadonlyComponent(IDesignerHost idh, IComponent component)
        {
            // Reads the component's inheritance level from the host's inheritance service; only
            // InheritedReadOnly excludes it.
            InheritanceServiceImpl iheritSrv = (idh.GetService(typeof(IInheritanceService)) as InheritanceServiceImpl);
            if (iheritSrv.PGetInheritanceAttribute(component).InheritanceLevel == System.ComponentModel.InheritanceLevel.InheritedReadOnly)
            {				
                return true;
            }

            return false;
        }

        private bool IsSkipControl(IComponent component)
        {
            Type type = component.GetType();
            // Compares exact types, so classes derived from Splitter or SplitContainer are still
            // scanned.
            if (type == typeof(Splitter) || type == typeof(SplitContainer) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Non-components and filtered components return at once. Child controls are scanned before
        /// the component's own properties, but only those sited in this host's container. The
        /// Controls descriptor is dropped, so children are not reported again as a property value.
        /// Any exception while reading properties is swallowed.
        /// </summary>
        private void ScanObject(IDictionary nametable, IDesignerHost idh, object value)
        {
            
            IComponent comp = value as IComponent;
            if (comp == null)
            {
                return;
            }

            if (IsSubResourceComponent(comp))
            {
                return;
            }
            
            if (IsReadonlyComponent(idh,comp))
            {
                return;
            }

            if (IsSkipControl( comp ))
            {
                return;
            }

            if ((comp.Site != null) && (comp.Site.Name != null))
            {
                nametable[value] = comp.Site.Name;
            }


            bool isControl = value is Control;
            if (isControl) {
                // For controls, only do controls that we own.
                foreach(Control c in ((Control)value).Controls) {
                    if (c.Site != null && c.Site.Container == idh.Container) {
                        ScanObject(nametable, idh, c);
                    }
                }
            }

            try
            {
                // Get all Site and MemberId attribute properties for this object.
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, _attributes);

                string componentName;

                if (isControl) {
                    PropertyDescriptor controlsProp = props["Controls"];
                    if (controlsProp != null) {
                        // One slot shorter because exactly one descriptor, Controls, is left out.
                        PropertyDescriptor[] sortedProps = new PropertyDescriptor[props.Count - 1];
                        int dest = 0;

                        foreach( PropertyDescriptor pd in props ) {
                            if (pd != controlsProp) {                                
                                sortedProps[dest++] = pd;
                            }
                        }

                        props = new PropertyDescriptorCollection(sortedProps);
                    }
                }

                {
                    // The reporting name comes from the design surface, not from the site name
                    // stored in the table.
                    componentName =  WFDesignSurface.GetComponentName(idh, comp);
                    ScanProperties(comp, componentName, props, value);
                }

            }
            catch { }
        }

        /// <summary>
        /// Returns null both for a null descriptor and when the getter throws, and callers treat
        /// null as nothing to report.
        /// </summary>
        private object GetPropertyValue(PropertyDescriptor property, object value)
        {
            object currValue = null;
            try
            {
                if (property != null)
                {
                    currValue = property.GetValue(value);
                }
            }
            catch { }
            return currValue;
        }

        /// <summary>
        /// Looks up a public property by name on the object's runtime type.
        /// </summary>
        private bool HasProperty(object control, string propertyName)
        {
		    return (control.GetType().GetProperty(propertyName) != null);
        }

        /// <summary>
        /// Reports each property whose ShouldSerializeValue is true, according to its serialization
        /// visibility. Visible properties are reported directly unless they are read-only, or are
        /// Size, Width or Height on a control with AutoSize set. Content properties that are not
        /// lists are expanded. A component value is scanned under the name component.property, and
        /// any other value has its own properties reported under the owning component's name.
        /// </summary>
        private void ScanProperties(IComponent component, string componentName, PropertyDescriptorCollection properties, object value)
        {
            Type type = component.GetType();

            bool autoSize = false;
            if (component is Control)
            {
                PropertyInfo autoSizePropInfo = type.GetProperty("AutoSize");
                // AutoSize is read through reflection because not every control type has it; the
                // cast assumes a bool property.
                if (autoSizePropInfo != null && (bool)autoSizePropInfo.GetValue(component, null)) {
                    autoSize = true;
                }
            }

            foreach (PropertyDescriptor property in properties)
            {
                if (!property.ShouldSerializeValue(value)) {
                    continue;
                }

                string propName = property.Name;

                object currValue = null;
                DesignerSerializationVisibility visibility = ((DesignerSerializationVisibilityAttribute)property.Attributes[typeof(DesignerSerializationVisibilityAttribute)]).Visibility;
                switch (visibility)
                {
                    case DesignerSerializationVisibility.Visible:
                        {
                            if (property.IsReadOnly || (autoSize && (propName.Equals("Size") || propName.Equals("Width") || propName.Equals("Height")) ))
                            {
                                continue;
                            }

                            currValue = GetPropertyValue(property, value);
                            if (currValue == null)
                            {
                                continue; 
                            }

                            // The value is converted by ReflectionHelper and sent with the
                            // assembly-qualified name of the type being scanned.
                            _editorControler.SetChangedValue(componentName, propName, global::ReflectionHelper.DotNetHelper.GetObjectValue(currValue, propName, false), type.AssemblyQualifiedName);
                        }
                        break;

                    case DesignerSerializationVisibility.Content:
                        {
                            currValue = GetPropertyValue(property, value);
                            // Content of list type, such as collections, is not expanded here.
                            if (currValue != null && !typeof(System.Collections.IList).IsAssignableFrom(property.PropertyType) )
                            {
                                if (typeof(IComponent).IsAssignableFrom(property.PropertyType))
                                {
                                    PropertyDescriptorCollection comProps = TypeDescriptor.GetProperties(currValue, _attributes);
                                    // The nested component is reported under a dotted name, so a
                                    // property Menu on form1 would appear as form1.Menu.
                                    ScanProperties(currValue as IComponent, componentName + "." + propName, comProps, currValue);
                                }
                                else
                                {
                                    PropertyDescriptorCollection childProps = TypeDescriptor.GetProperties(currValue, _attributes);
                                    // Passing the owning component keeps its type and name while
                                    // currValue supplies the values, so these nested properties
                                    // appear as if they belonged to the component itself.
                                    ScanProperties(component, componentName, childProps, currValue);
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }		
    }

    /// <summary>
    /// Single shared holder for the add-in resource, created on the first GetInstance call and
    /// returned on every later one.
    /// </summary>
    class GlobalEditorData
    {
        private static GlobalEditorData _Instance;
        public Pass.AddIn.Core.CPAIResource Resource { get; set; }


        private GlobalEditorData()
        {
            // Resource stays null until a caller assigns it.
            Resource = null;
        }

        public static GlobalEditorData GetInstance()
        {
            if (_Instance == null)
            {
                _Instance = new GlobalEditorData();
            }

            return _Instance;
        }
    }
}
