/*
 * Wraps WinForms components for the editor behind IDotNetComponent, and reads or changes their
 * properties through reflection and TypeDescriptor. WrapComponent keeps one wrapper per component
 * in a static cache, so wrapping the same component again returns the same instance until
 * ResetStatic clears the cache; UnwrapComponent casts back and returns the inner component.
 * Properties are set in three ways: a plain reflection setter for strings, a typed setter that
 * compares old and new values and reports a change, and a complex setter that falls back to
 * calling Add on a collection property. Static helpers move or resize a component only when the
 * result stays between zero and a given maximum, and the rest manage layout, child controls and
 * __QUAROVIOPanel data.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

using System.Xml.Serialization;

#endregion

namespace DotNetCoreSupport.Common.Editor
{
    /// <summary>
    /// Implementation of IDotNetComponent
    /// </summary>
    class DotNetComponent : IDotNetComponent
    {
        /// <summary>
        /// Static cache from component to its wrapper; entries stay until ResetStatic, so the
        /// dictionary keeps every wrapped component reachable until then.
        /// </summary>
        static Dictionary<IComponent, IDotNetComponent> Components = new Dictionary<IComponent, IDotNetComponent>();
        /// <summary>
        /// The component wrapped in a DotNetObject; GetComponent yields a component only when this
        /// field really is a DotNetObject holding an IComponent.
        /// </summary>
        IDotNetObject Component;

        /// <summary>
        /// Private so that wrappers are made only by WrapComponent, which keeps the
        /// one-wrapper-per-component rule.
        /// </summary>
        DotNetComponent(IComponent component)
        {
            Component = new DotNetObject(component);
        }

        /// <summary>
        /// After clearing, WrapComponent builds fresh wrappers, so a wrapper obtained earlier is no
        /// longer the one returned for the same component.
        /// </summary>
        public static void ResetStatic()
        {
            Components.Clear();
        }

        public bool IsNull()
        {
            return Component.IsNull();
        }

        public IDotNetObject GetObject()
        {
            return Component;
        }

        /// <summary>
        /// Returns null for a null wrapped object; otherwise a new DotNetType is created on every
        /// call from the component's runtime type.
        /// </summary>
        public IDotNetType GetObjectType()
        {
            if (IsNull())
            {
                return null;
            }
            return new DotNetType(GetComponent().GetType());
        }

        /// <summary>
        /// Returns null when the field is not a DotNetObject or when the object it holds does not
        /// implement IComponent.
        /// </summary>
        public IComponent GetComponent()
        {
            DotNetObject dotNetObject = Component as DotNetObject;

            if (dotNetObject == null)
            {
                return null;
            }

            return dotNetObject.GetObject() as IComponent;
        }

        public bool GetTypeIsDerivedFromControl()
        {
            return DotNetObject.GetTypeIsDerivedFromControl(GetComponent().GetType());
        }

        public bool GetFormIsAssignableFromObject()
        {
            return DotNetCoreFrameworkCommon.GetFormIsAssignableFromObject(GetComponent());
        }

        /// <summary>
        /// The component is the dictionary key, so it must not be null; the first call for a
        /// component creates and stores its wrapper, and each later call returns that stored
        /// wrapper.
        /// </summary>
        public static IDotNetComponent WrapComponent(IComponent component)
        {
            IDotNetComponent dotNetComponent;
            if (!Components.TryGetValue(component, out dotNetComponent))
            {
                dotNetComponent = new DotNetComponent(component);
                Components.Add(component, dotNetComponent);
            }
            return dotNetComponent;
        }

        /// <summary>
        /// The argument must be a DotNetComponent, otherwise the cast throws InvalidCastException.
        /// </summary>
        internal static IComponent UnwrapComponent(IDotNetComponent dotNetComponent)
        {
            return ((DotNetComponent)dotNetComponent).GetComponent();
        }

        /// <summary>
        /// Finds a public property by exact name and returns silently when none exists or it cannot
        /// be written; the raw string is passed to SetValue, so a property whose type cannot take a
        /// string throws and the exception is dropped.
        /// </summary>
        public void SetPropertyValue(string propertyName, string propValue)
        {
            IComponent component = GetComponent();

            PropertyInfo propertyInfo = component.GetType().GetProperty(propertyName);

            if (propertyInfo == null)
            {
                return;
            }

            try
            {
                if (propertyInfo.CanWrite)
                {
                    propertyInfo.SetValue(component, propValue, null);
                }
            }
            catch { }
        }

        /// <summary>
        /// Set the simple property like int, int string combination, string or bool.
        /// Return true if value has changed. The current value must be checked against the new
        /// value and only change the value if they are different.
        /// </summary>
        public bool SetPropertyValue(string propertyName, DotNetObjectValue newValue)
        {
            IComponent component = GetComponent();

            // Only properties not marked design-only are searched, and Find is case-sensitive; a
            // missing or read-only property reports no change.
            PropertyDescriptor property = GetProperties(component).Find(propertyName, false);

            if (property == null || property.IsReadOnly == true)
            {
                return false;
            }

            try
            {
                // The branch is chosen by the runtime type name of the current value, not by the
                // descriptor's declared type, so a null current value cannot be classified and
                // returns false.
                object propValue = property.GetValue(component);
                if (propValue == null)
                {
                    return false; // If this is null its not supported
                }

                Type propValueType = propValue.GetType();
                switch (propValueType.FullName)
                {
                    // Any non-zero ToInt gives true and zero gives false, so isDiff holds the new
                    // boolean; for example ToInt 5 on a property that is false sets it to true and
                    // returns true.
                    case "System.Boolean":
                        {
                            bool isDiff = (newValue.ToInt() == 0) == false;
                            if ((bool)propValue != isDiff)
                            {
                                property.SetValue(component, isDiff);
                                return true;
                            }
                        }
                        break;
                    // String.Equals here is an ordinal, case-sensitive comparison, so "OK"
                    // replacing "Ok" counts as a change.
                    case "System.String":
                        if (newValue.ToString().Equals((string)propValue) == false)
                        {
                            property.SetValue(component, newValue.ToString());
                            return true;
                        }
                        break;
                    case "System.Int32":
                        if (newValue.ToInt() != (int)propValue)
                        {
                            property.SetValue(component, newValue.ToInt());
                            return true;
                        }
                        break;
                    // Expects the text "start,length"; for example "3,5" gives Start 3 and Length
                    // 5, while anything that is not exactly two integers is ignored and the method
                    // returns false.
                    case "System.Windows.Forms.LinkArea":
                        {
                            string[] parts = newValue.ToString().Split(',');
                            int start, length;
                            if (parts != null && parts.Length == 2 && int.TryParse(parts[0], out start) && int.TryParse(parts[1], out length))
                            {
                                LinkArea linkArea = (LinkArea)propValue;

                                if (linkArea.Start != start || linkArea.Length != length)
                                {
                                    property.SetValue(component, new LinkArea(start, length));

                                    return true;
                                }
                            }
                        }
                        break;
                    default:
                        {
                            if (propValueType != null)
                            {
                                // Enum types have System.Enum as their base type, so enum-valued
                                // properties enter this branch and everything else falls through
                                // to the log call below.
                                if (propValueType.BaseType == typeof(System.Enum) || 
                                    propValueType.BaseType == typeof(System.FlagsAttribute))
                                {
                                    // Parsing the current value's name gives its numeric value,
                                    // which is then compared with newValue.X.
                                    int enumValue = (int)System.Enum.Parse(propValueType, propValue.ToString(), false);

                                    if (enumValue != newValue.X)
                                    {
                                        // The new number is turned into text and converted by the
                                        // enum's type converter; for example X = 2 becomes "2" and
                                        // then the enum member with value 2.
                                        string newValueStr = String.Format("{0}", newValue.X);

                                        object v = TypeDescriptor.GetConverter(propValueType).ConvertFromInvariantString(newValueStr);
                                        property.SetValue(component, v);

                                        return true;
                                    }
                                    // Equal enum values leave the property untouched and return
                                    // false without logging.
                                    break;
                                }
                            }
                        }
                        // Types not handled above are not set; a check message is logged and false
                        // is returned.
                        DotNetLog.Check("TODO#023 set complex prop");
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure while reading, converting or setting is logged and the method falls
                // through to return false.
                DotNetCoreFrameworkCommon.DumpExceptionMessage("DotNetComponent.SetPropertyValue", e);
            }

            // Reached when the value was unchanged, unsupported or failed to apply.
            return false;
        }

        /// <summary>
        /// Set complex properties, this expects img or a collection of some kind which
        /// involves passing in a new object instance. The new object expected to be 
        /// a valid .NET object type of something which can be integrated in the property.
        /// The param propName can contain a '.' which separates the collection property
        /// from the entry, e.g. propName = propertyItems.Banana.
        /// If the property cannot be set directly the object will be 'added'
        /// to the collection property, using 'Add' method.
        /// </summary>
        public void SetPropertyValue(string propName, IDotNetObject dotNetValue)
        {
            // A dotted name such as "propertyItems.Banana" never matches a property directly, so
            // it takes the collection path below.
            IComponent component = GetComponent();

            string propName2 = null;

            PropertyInfo propertyInfo = GetPropertyInfo(component, propName);

            object propValue = null;

            // If the value is not a DotNetObject, an error is logged and propValue stays null,
            // which also sends control to the collection path.
            DotNetObject netObject = dotNetValue as DotNetObject;
            if (netObject != null)
            {
                propValue = netObject.GetObject();
            }
            else
            {
                DotNetLog.Error("Expecting DotNetObject " + propName);
            }

            // The collection path is taken when there is no value, no matching property, or the
            // property cannot be written; a name without a dot then returns without doing
            // anything.
            if (propValue == null || propertyInfo == null || propertyInfo.CanWrite == false)
            {
                int pos = propName.IndexOf('.');
                if (pos < 0)
                {
                    return;
                }

                // The text before the first dot names the collection property, for example
                // "propertyItems" from "propertyItems.Banana".
                propName2 = propName.Substring(0, pos);

                propertyInfo = GetPropertyInfo(component, propName2);
                if (propertyInfo == null)
                {
                    return;
                }

                object[] objParams = new object[1];
                objParams[0] = propValue;

                // Reads the current collection instance so Add is called on it rather than
                // replacing the property.
                object collectionObject = propertyInfo.GetValue(component, null);
                try
                {
                    // Add is resolved by name on the property's declared type and invoked with the
                    // single value; any failure, such as no matching Add or a null collection, is
                    // ignored.
                    propertyInfo.PropertyType.InvokeMember("Add",
                        BindingFlags.InvokeMethod, null,
                        collectionObject, objParams);
                }
                catch { }

                return;
            }

            try
            {
                // Direct assignment when the property is writable; exceptions are ignored, so the
                // caller gets no sign of failure.
                propertyInfo.SetValue(component, propValue, null);
            }
            catch { }
        }

        /// <summary>
        /// GetProperty throws AmbiguousMatchException when more than one public property has the
        /// name, such as a derived class hiding a base property; the loop then searches each type's
        /// own declarations from the most derived upward and keeps the first match, stopping before
        /// object, and returns null when none is found.
        /// </summary>
        private PropertyInfo GetPropertyInfo(object target, string propName)
        {
            BindingFlags propBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;
            PropertyInfo propertyInfo = null;
            try
            {
                propertyInfo = target.GetType().GetProperty(propName, propBindingFlags);
            }
            catch (AmbiguousMatchException)
            {
                Type theType = target.GetType();
                do
                {
                    // Get non-inherited properties.
                    propertyInfo = theType.GetProperty(propName, propBindingFlags | BindingFlags.DeclaredOnly);
                    theType = theType.BaseType;
                } while (propertyInfo == null && theType != null && theType != typeof(object));
            }
            return propertyInfo;
        }

        /// <summary>
        /// Filtering with DesignOnlyAttribute.No keeps properties not marked design-only, so
        /// design-time-only properties are never seen by the helpers in this class.
        /// </summary>
        public static PropertyDescriptorCollection GetProperties(IComponent component)
        {
            Attribute[] settings = new Attribute[1] { DesignOnlyAttribute.No };
            return TypeDescriptor.GetProperties(component, settings);
        }

        /// <summary>
        /// Returns the first writable, serialized Width or Size property in collection order,
        /// taking the Width part of a Size; false means none qualified and width is left as passed
        /// in.
        /// </summary>
        internal static bool GetWidthPropertyValue(IComponent component, ref int width)
        {
            foreach (PropertyDescriptor property in GetProperties(component))
            {
                // ShouldSerializeValue is false for a property still at its default, so such a
                // property is skipped here.
                if (property.IsReadOnly == false && property.ShouldSerializeValue(component))
                {
                    object value = property.GetValue(component);

                    if (property.Name.Equals("Width"))
                    {
                        width = (int)value;
                        return true;
                    }
                    else if (property.Name.Equals("Size"))
                    {
                        width = ((Size)value).Width;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Inclusive range test with the upper bound first; for example (100, 100, 0) is true and
        /// (100, -1, 0) is false.
        /// </summary>
        private static bool NumInBetween(int max, int num, int min)
        {
            return max >= num && num >= min ? true : false;
        }

        /// <summary>
        /// Moves the left edge either to value or by value when addValue is set; nothing changes
        /// when the result would leave the range zero to maxValue minus Width.
        /// </summary>
        internal static void SetLeftPropertyValue(IComponent component, int value, bool addValue, int maxValue)
        {
            PropertyDescriptorCollection properties = GetProperties(component);
            
            // Adjust for width so it fits inside parent width
            PropertyDescriptor property = properties.Find("Width", false);
            if (property != null)
            {
                // Subtracting the width keeps the right edge inside maxValue; for example maxValue
                // 300 and Width 80 allow a left of at most 220, so Left 200 plus 30 is refused.
                maxValue = maxValue - (int)property.GetValue(component);
            }

            // Only the first matching property in descriptor order is handled, because each branch
            // ends with break; read-only or unserialized properties are skipped.
            foreach (PropertyDescriptor property1 in properties)
            {
                if (property1.IsReadOnly == true || property1.ShouldSerializeValue(component) == false)
                {
                    continue;
                }

                if (property1.Name.Equals("X") || property1.Name.Equals("Left"))
                {
                    if (addValue)
                    {
                        value += (int)property1.GetValue(component);
                    }
                    if (NumInBetween(maxValue, value, 0))
                    {
                        property1.SetValue(component, value);
                    }
                    break;
                }
                else if (property1.Name.Equals("Location"))
                {
                    Point location = (Point)property1.GetValue(component);
                    Point newLocation = new Point(value, location.Y);
                    if (addValue)
                    {
                        newLocation.X += location.X;
                    }
                    if (NumInBetween(maxValue, newLocation.X, 0))
                    {
                        property1.SetValue(component, newLocation);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Same rule as SetLeftPropertyValue for the vertical axis; for example maxValue 200 and
        /// Height 50 allow a top of at most 150.
        /// </summary>
        internal static void SetTopPropertyValue(IComponent component, int value, bool addValue, int maxValue)
        {
            PropertyDescriptorCollection properties = GetProperties(component);

            // Adjust for height so it fits inside parent height
            PropertyDescriptor property = properties.Find("Height", false);
            if (property != null)
            {
                // Subtracting the height keeps the bottom edge inside maxValue.
                maxValue = maxValue - (int)property.GetValue(component);
            }

            foreach (PropertyDescriptor property1 in properties)
            {
                if (property1.IsReadOnly == true || property1.ShouldSerializeValue(component) == false)
                {
                    continue;
                }

                if (property1.Name.Equals("Y") || property1.Name.Equals("Top"))
                {
                    if (addValue)
                    {
                        value += (int)property1.GetValue(component);
                    }
                    if (NumInBetween(maxValue, value, 0))
                    {
                        property1.SetValue(component, value);
                    }
                    break;
                }
                else if (property1.Name.Equals("Location"))
                {
                    Point location = (Point)property1.GetValue(component);
                    Point newLocation = new Point(location.X, value);
                    if(addValue)
                    {
                        newLocation.Y += location.Y;
                    }
                    if (NumInBetween(maxValue, newLocation.Y, 0))
                    {
                        property1.SetValue(component, newLocation);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Sets or adds to the width within zero to maxValue minus Left; for example maxValue 400
        /// and Left 100 refuse a new width of 320.
        /// </summary>
        internal static void SetWidthPropertyValue(IComponent component, int value, bool addValue, int maxValue, bool isRootComponent)
        {
            PropertyDescriptorCollection properties = GetProperties(component);

            // Adjust for left so it fits inside parent width
            PropertyDescriptor property = properties.Find("Left", false);
            if (property != null)
            {
                maxValue = maxValue - (int)property.GetValue(component);
            }

            foreach (PropertyDescriptor property1 in properties)
            {
                if (property1.IsReadOnly == true || property1.ShouldSerializeValue(component) == false)
                {
                    continue;
                }

                if (property1.Name.Equals("Width"))
                {
                    if (addValue)
                    {
                        value += (int)property1.GetValue(component);
                    }
                    if (NumInBetween(maxValue, value, 0))
                    {
                        property1.SetValue(component, value);
                    }
                    break;
                }
                else if (property1.Name.Equals("Size") || 
                    (property1.Name.Equals("ClientSize") && isRootComponent == true))
                {
                    Size size = (Size)property1.GetValue(component);
                    Size newSize = new Size(value, size.Height);
                    if (addValue)
                    {
                        newSize.Width += size.Width;
                    }
                    if (isRootComponent || NumInBetween(maxValue, newSize.Width, 0))
                    {
                        // Whichever of Width, Size or root ClientSize comes first in the
                        // descriptor collection is the only one changed.
                        property1.SetValue(component, newSize);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Vertical counterpart of SetWidthPropertyValue, limiting the height to maxValue minus Top
        /// with the same root-component exception.
        /// </summary>
        internal static void SetHeightPropertyValue(IComponent component, int value, bool addValue, int maxValue, bool isRootComponent)
        {
            PropertyDescriptorCollection properties = GetProperties(component);

            // Adjust for top so it fits inside parent height
            PropertyDescriptor property = properties.Find("Top", false);
            if (property != null)
            {
                maxValue = maxValue - (int)property.GetValue(component);
            }

            foreach (PropertyDescriptor property1 in properties)
            {

                if (property1.IsReadOnly == true || property1.ShouldSerializeValue(component) == false)
                {
                    continue;
                }

                if (property1.Name.Equals("Height"))
                {
                    if (addValue)
                    {
                        value += (int)property1.GetValue(component);
                    }
                    if (NumInBetween(maxValue, value, 0))
                    {
                        property1.SetValue(component, value);
                    }
                    break;
                }
                else if (property1.Name.Equals("Size") ||
                    (property1.Name.Equals("ClientSize") && isRootComponent == true))
                {
                    Size size = (Size)property1.GetValue(component);
                    Size newSize = new Size(size.Width, value);

                    if (addValue)
                    {
                        newSize.Height += size.Height;
                    }

                    if(isRootComponent || NumInBetween(maxValue, newSize.Height, 0))
                    {
                        property1.SetValue(component, newSize);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Return true if any dimension changed
        /// </summary>
        public bool SetDimensions(DotNetObjectValue position, DotNetObjectValue size)
        {
            IComponent component = GetComponent();

            PropertyDescriptorCollection properties = GetProperties(component);

            bool hasChanged = false;

            foreach (PropertyDescriptor property in properties)
            {

                if (property.IsReadOnly == true ||
                    property.ShouldSerializeValue(component) == false ||
                    property.IsLocalizable == false)
                {
                    continue;
                }

                try
                {
                    string name = property.Name;
                    if (name == "Size" || name == "ClientSize")
                    {
                        if (size.IsNull())
                        {
                            continue;
                        }
                        Size newSize = new Size(size.X, size.Y);
                        object propValue = property.GetValue(component);
                        // Values are compared before setting, so hasChanged becomes true only when
                        // a property really differs.
                        if (propValue is Size)
                        {
                            Size size1 = (Size)propValue;
                            if (newSize != size1)
                            {
                                hasChanged = true;
                                property.SetValue(component, newSize);
                            }
                        }
                    }
                    else if (name == "Location")
                    {
                        if (position.IsNull() == false)
                        {
                            Point position1 = new Point(position.X, position.Y);
                            object propValue = property.GetValue(component);
                            if (propValue is Point)
                            {
                                Point position2 = (Point)propValue;
                                if (position1 != position2)
                                {
                                    hasChanged = true;
                                    property.SetValue(component, position1);
                                }
                            }
                        }
                    }
                }
                catch { }
            }

            return hasChanged;
        }

        /// <summary>
        /// Components without an AutoSize property count as not auto-sized.
        /// </summary>
        public bool IsAutoSize()
        {
            IComponent component = GetComponent();

            PropertyDescriptor property = GetProperties(component).Find("AutoSize", false);


            if (property != null)
            {
                if ((bool)property.GetValue(component))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsControl()
        {
            return GetComponent() is Control;
        }

        /// <summary>
        /// Does nothing for non-control components; each call should be paired with ResumeLayout on
        /// the same control.
        /// </summary>
        public void SuspendLayout()
        {
            Control control = GetComponent() as Control;
            if (control != null)
            {
                control.SuspendLayout();
            }
        }

        /// <summary>
        /// Resumes layout on a control, which also runs any layout deferred while suspended.
        /// </summary>
        public void ResumeLayout()
        {
            Control control = GetComponent() as Control;
            if (control != null)
            {
                control.ResumeLayout();
            }
        }

        public void SetControlName(string name)
        {
            Control control = GetComponent() as Control;
            if (control != null)
            {
                control.Name = name;
            }
        }

        /// <summary>
        /// Only adds when both sides are controls; a child that already has a parent is moved by
        /// WinForms out of its old parent's collection.
        /// </summary>
        public void AddControl(IDotNetComponent dotNetComponent)
        {
            Control parent = GetComponent() as Control;
            DotNetComponent child = dotNetComponent as DotNetComponent;

            if (parent != null && child != null && child.IsControl())
            {
                parent.Controls.Add(child.GetComponent() as Control);
            }
        }

        /// <summary>
        /// The index sets the child's z-order position; the child must already be in the parent's
        /// Controls, otherwise WinForms throws.
        /// </summary>
        public void SetControlChildIndex(IDotNetComponent dotNetComponent, int index)
        {
            Control parent = GetComponent() as Control;
            DotNetComponent child = dotNetComponent as DotNetComponent;

            if (parent != null && child != null && child.IsControl())
            {
                parent.Controls.SetChildIndex(child.GetComponent() as Control, index);
            }
        }

        /// <summary>
        /// bool indicating if this component is a QUAROVIOPanel.
        /// </summary>
        public bool IsQUAROVIOPanel()
        {
            return GetComponent() is __QUAROVIOPanel;
        }

        /// <summary>
        /// Attempt to set the QUAROVIO panel specific info if this component is a 
        /// QUAROVIOPanel. If not do nothing cause the 
        /// QUAROVIOPanel will hold information how to interpret its content.
        /// </summary>
        public void SetQUAROVIOPanelInfo(string assemblyFullName, string typeFullName)
        {
            // Components that are not __QUAROVIOPanel are left unchanged.
            __QUAROVIOPanel quarovio = GetComponent() as __QUAROVIOPanel;
            if (quarovio != null)
            {
                quarovio.AssemblyFullName = assemblyFullName;
                quarovio.TypeFullName = typeFullName;
            }
        }

        /// <summary>
        /// Add all controls from the form given as param to this form
        /// </summary>
        public void AddControls(IDotNetComponent from)
        {
            Control fromForm = ((DotNetComponent)from).GetComponent() as Control;

            Control thisForm = GetComponent() as Control;

            // A copy is needed because Controls.Add removes each control from fromForm's
            // collection, which would change that collection while it is being enumerated.
            Control[] snapshot = new Control[fromForm.Controls.Count];
            fromForm.Controls.CopyTo(snapshot, 0);
            foreach (Control control in snapshot)
            {
                thisForm.Controls.Add(control);
            }
        }
    }
}
