/*
 * Reads one axis of a component's bounds and writes its new position. Horizontal mode uses Left
 * and Width, vertical mode uses Top and Height. The constructor takes the values once by
 * reflection, and SetComponentValue writes only the position through a property descriptor.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.Drawing.Design;

using DotNetCoreSupport.Common;

namespace DotNetCoreSupport.Common.Editor
{
    internal class DotNetEvenSpaceHelper
    {
        private IComponent Component;
        private bool IsHorizontal;

        /// <summary>
        /// Stays 0 when the property is missing or cannot be read, and is not refreshed after
        /// SetComponentValue.
        /// </summary>
        public int PropLeftOrTop { get; protected set; }
        public int PropWidthOrHeight { get; protected set; }

        public DotNetEvenSpaceHelper(IComponent component, bool isHorizontal)
        {
            Component = component;
            IsHorizontal = isHorizontal;

            GetPropertyValues();
        }

        private void GetPropertyValues()
        {
            try
            {
                Type t = Component.GetType();

                PropertyInfo p = t.GetProperty(IsHorizontal ? "Left" : "Top");

                if(p != null)
                {
                    // A non-int property makes the cast throw, and the catch keeps whatever was
                    // read before that point.
                    PropLeftOrTop = (int)p.GetValue(Component, null);
                }

                p = t.GetProperty(IsHorizontal ? "Width" : "Height");

                if(p != null)
                {
                    PropWidthOrHeight = (int)p.GetValue(Component, null);
                }
            }
            catch(Exception) { }
        }

        internal void SetComponentValue(int newValue)
        {
            try
            {
                // Only Left or Top is written, so the size stays as it was, and any failure is
                // ignored.
                PropertyDescriptor p = DotNetComponent.GetProperties(Component).Find(IsHorizontal ? "Left" : "Top", false);

                if(p != null)
                {
                    p.SetValue(Component, newValue);
                }
            }
            catch(Exception) { }
        }
    }
}
