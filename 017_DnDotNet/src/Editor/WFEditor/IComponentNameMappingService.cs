/*
 * Interface for a two-way mapping between component objects and string names, with a method that
 * registers a name for a component.
 */
using System;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace DnDotNet.Editor.WFEditor
{
    public interface IComponentNameMappingService
    {
        string GetComponentName(Object component);

        Object GetComponent(string componentName);

        void AddComponentName(Object component, string name);
    }
}
