using System;
using System.Collections.Generic;
using DotNetCoreSupport;
using DotNetCoreSupport.Common;
using Xunit;

namespace Pass.Tests
{
    /// <summary>
    /// The WinForms designer's save: changed values of the form go to the host. The surface is
    /// loaded without the host window (InitializeSurface needs user32).
    /// </summary>
    public class DesignerSaveTests
    {
        private class Loader : IDotNetBasicDesignerLoaderVirt
        {
            public IDotNetBasicDesignerLoader Designer;

            public void OnPerformLoad(IDotNetDesignerSerializationManager serializationManager)
            {
                IDotNetDesignerLoaderHost host = Designer.GetLoaderHost();
                host.CreateRootComponent(true);
                host.EndLoad("form1");
            }

            public void OnPerformFlush(IDotNetDesignerSerializationManager serializationManager) { }
            public void Flush() { }
            public void Dispose() { }
        }

        /// <summary>
        /// The host's side: stores the form's ClientSize, or refuses it when Refuse is set.
        /// </summary>
        private class Host : IDotNetDesignSurfaceVirt
        {
            public bool Refuse;
            public readonly List<string> Saved = new List<string>();

            public bool MustSaveChangedValue(string propName) => propName == "ClientSize";

            public void SaveChangedValue(string componentName, string propName, DotNetObjectValue dotNetValue, string assemblyQualifiedName)
            {
                if (Refuse)
                    throw new InvalidOperationException("value not stored");
                Saved.Add(componentName + "." + propName);
            }

            public void OnLoaded(bool rtl) { }
            public void OnDispose(bool disposing) { }
            public void UpdateComponentProperties(string componentName, IDotNetComponent dotNetComponent) { }
            public void OnSelectComponents(string[] names, int count) { }
            public void SetValueToPassolo(string componentName, string memberName, DotNetObjectValue value, string componentType) { }
            public bool OnComponentChanged(IDotNetComponent changedComponent, string componentName, string changedMemberName) => false;
            public int GetComponentHasSizeAndPosition(string componentName) => 0;
            public bool GetOriginalScaledDimension(string controlName, ref DotNetObjectValue dim, string propName) => false;
            public bool GetFlippedTokenPropertyNames(string ctlName, bool formIsFlipped, ref string[] propNames) => false;
            public void OnContextMenuAction(EDotNetFormMenuAction action, string info) { }
        }

        [Fact]
        public void PerformSave_StoresChangedValues_AndAFailedStoreReachesTheCaller()
        {
            var server = new DotNetCoreSupportServer8();
            var host = new Host();
            IDotNetDesignSurface surface = server.CreateDotNetDesignSurface(host);
            var loader = new Loader();
            loader.Designer = server.CreateDotNetBasicDesignerLoader(loader);
            surface.DoBeginLoad(loader.Designer);
            surface.SetRootClientSize(300, 200);

            surface.PerformSave();
            Assert.Equal(new[] { "$this.ClientSize" }, host.Saved.ToArray());

            host.Refuse = true;
            Assert.Throws<InvalidOperationException>(() => surface.PerformSave());
        }
    }
}
