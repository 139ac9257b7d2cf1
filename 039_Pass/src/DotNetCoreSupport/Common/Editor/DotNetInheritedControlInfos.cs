/*
 * Captures a component's left, top, width and height from its properties. The constructor lists
 * the non-design-only properties through TypeDescriptor, reads each writable one the descriptor
 * would serialize, and maps the known names onto the four integers. Several names feed the same
 * field, so the property enumerated last wins. Unknown names are ignored, and a field no property
 * sets stays 0.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace DotNetCoreSupport.Common.Editor
{
    public class DotNetInheritedControlInfos
    {
        // Attributes to use when enumerating properties.
        private static readonly Attribute[] propertyAttributes =
            new Attribute[] { DesignOnlyAttribute.No };

        #region Properties
        public Int32 Left { get; set; }

        public Int32 Top { get; set; }

        public Int32 Width { get; set; }

        public Int32 Height { get; set; }
        #endregion

        #region Constructors
        public DotNetInheritedControlInfos(IComponent component)
        {
            Initialize(component);
        }
        #endregion

        #region Methods
        private void Initialize(IComponent component)
        {
            // Get properties that are not design-only.
            PropertyDescriptorCollection props;
            props = TypeDescriptor.GetProperties(component, propertyAttributes);

            foreach (PropertyDescriptor prop in props)
            {
                // Read-only properties and those the descriptor would not serialize are skipped,
                // so their fields keep the previous value, which is 0 if nothing set it.
                if (!prop.IsReadOnly && prop.ShouldSerializeValue(component))
                {
                    // Get the value of the property on the component.
                    Object val = null;
                    try
                    {
                        val = prop.GetValue(component);
                    }
                    catch
                    {
                        // A getter that throws skips only that property.
                        continue;
                    }


                    // Left, X and Location all set Left. If Location (10,20) comes before Left 15,
                    // the result is Left 15 and Top 20.
                    switch (prop.Name)
                    {
                        case "Width":
                            // A property with one of these names but another type makes the cast
                            // throw, and that exception leaves the constructor uncaught.
                            this.Width = (Int32)val;
                            break;
                        case "Height":
                            this.Height = (Int32)val;
                            break;
                        case "Left":
                        case "X":
                            this.Left = (Int32)val;
                            break;
                        case "Top":
                        case "Y":
                            this.Top = (Int32)val;
                            break;
                        case "Location":
                            Point point = (Point)val;
                            this.Left = point.X;
                            this.Top = point.Y;
                            break;
                        case "Size":
                            Size size = (Size)val;
                            this.Width = size.Width;
                            this.Height = size.Height;
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
