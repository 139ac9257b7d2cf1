/*
 * Copies stored values onto the properties of a live designer object by reflection. ApplyResources
 * unwraps the component, asks Parent for a value per property name, converts it, resolves
 * references to external objects through AutoResolveProperty, and writes only through a public
 * setter and only when the value differs. After the loop, AdjustControl sets the Size of a
 * Splitter once more. Form checking and resource deserialization are passed on to other classes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using DotNetCoreSupport.Common;

namespace DotNetCoreSupport.Common.Editor
{
    public class DotNetEditorController : IDotNetEditorController
    {
        /// <summary>
        /// Every value lookup and external reference lookup goes through Parent, which is also
        /// handed to each form checker.
        /// </summary>
        IDotNetEditorControllerVirt Parent;

        public DotNetEditorController(IDotNetEditorControllerVirt parent)
        {
            this.Parent = parent;
        }

        public void ApplyResources(IDotNetComponent valueObj, string[] propertyNames)
        {
            object core = DotNetType.GetObject(valueObj);

            Type oType = core.GetType();

            bool isPForm = oType == typeof(QUAROVIOForm);

            foreach (var p in propertyNames)
            {
                // A QUAROVIOForm keeps its own Location. Only an exact type match is checked, so
                // subclasses still take it.
                if(isPForm && p.Equals("Location"))
                {
                    continue;
                }

                // Any exception from lookup, conversion or a setter skips only this property, and
                // the loop goes on with the next name.
                try
                {
                    var pInfo = oType.GetProperty(p);

                    if (pInfo == null)
                    {
                        continue;
                    }

                    DotNetObjectValue val = new DotNetObjectValue();

                    // The lookup is keyed by the property name plus its type's assembly-qualified
                    // name, and a property for which Parent has no value is left untouched.
                    if (!Parent.GetTokenPropertyValue(pInfo.Name, pInfo.PropertyType.AssemblyQualifiedName, ref val))
                    {
                        continue;
                    }

                    object objVal = DotNetCoreFrameworkCommon.GetValueObject(val);
                    object resolved = AutoResolveProperty(objVal);

                    // Allow null Resource References
                    //
                    if (objVal != null && resolved == null)
                    {
                        // A reference whose external object yields null is skipped, so the
                        // property keeps its current value, while a plain null value is still
                        // written.
                        continue;
                    }

                    if (CanWriteProperty(pInfo))
                    {
                        object valValue = pInfo.GetValue(core, null);

                        // The setter is called only when the value changed, and a null current
                        // value is always overwritten.
                        if (valValue == null || !valValue.Equals(resolved))
                        {
                            pInfo.SetValue(core, resolved, null);
                        }
                    }
                }
                catch
                {
                }
            }

            // Runs after the loop, so for a Splitter the Size value is applied last, after any
            // other property in the list could have changed it.
            AdjustControl(oType, core);
        }

        private void AdjustControl(Type type, object value)
        {
            if(type == typeof(Splitter))
            {
                PropertyInfo prop = type.GetProperty("Size");

                if(prop != null)
                {
                    DotNetObjectValue val = new DotNetObjectValue();

                    if (Parent.GetTokenPropertyValue("Size", prop.PropertyType.AssemblyQualifiedName, ref val))
                    {
                        // Only a value of the Size kind is used, with X taken as width and Y as
                        // height.
                        if (val.ObjType == DotNetObjectValue.EType.Size)
                        {
                            Size size = new Size(val.X, val.Y);

                            prop.SetValue(value, size, null);
                        }
                    }
                }
            }
        }

        public object AutoResolveProperty(object original)
        {
            // Anything that is not an IDotNetFormBinaryReference, null included, comes back
            // unchanged.
            IDotNetFormBinaryReference objRef = original as IDotNetFormBinaryReference;

            if (objRef != null)
            {
                // When Parent returns no DotNetObject for the reference, the reference object
                // itself is returned.
                DotNetObject external = Parent.ExternalReference(objRef.Reference) as DotNetObject;

                if (external != null)
                {
                    return external.GetObject();
                }
            }

            return original;
        }

        private bool CanWriteProperty(PropertyInfo propInfo)
        {
            // GetSetMethod() with no argument returns only a public accessor, so a property with a
            // non-public setter reports CanWrite but is still not written.
            if (propInfo.CanWrite && propInfo.GetSetMethod() != null)
            {
                return true;
            }

            return false;
        }

        public IDotNetCheckForm CreateFormChecker(ICheckOptions options, bool isTranslation)
        {
            return new DotNetCheckForm(options, Parent);
        }

        public IDotNetObject GetResourceFromBinary(byte[] data, string resType)
        {
            return DotNetSerializer.DeserializeResource(data, resType);
        }
    }
}
