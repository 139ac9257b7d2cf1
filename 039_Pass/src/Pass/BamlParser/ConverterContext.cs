/*
 * Lazily creates one shared context for type converters. Its ITypeDescriptorContext members return
 * null or do nothing, and GetService returns the object itself only for IUriContext. BaseUri reads
 * and writes BamlHelper.ResourceLocation, so a converter using this context sees whatever resource
 * location was last stored there, and setting BaseUri changes that static value for every caller.
 */
using System;
using System.Windows.Markup;
using System.Reflection;
using System.ComponentModel;
using Pass.BamlParser.App;
using DotNetCoreSupport.Common;
namespace Pass.BamlParser
{
    // Type descriptor context handed to type converters,
    // supplies the base uri of the current resource.
    internal class ConverterContext : ITypeDescriptorContext ,IServiceProvider, IUriContext
    {
        private static ConverterContext _instance = null;
        private ConverterContext()
        {
        }
        public static ConverterContext Context 
        {
            get
            {
                // The instance is created on first read and reused after that, so every caller
                // gets the same object.
                if (_instance == null)
                {
                    _instance = new ConverterContext();
                }
                return _instance;
            }
        }
        #region ITypeDescriptorContext Members

        public System.ComponentModel.IContainer Container
        {
            get { return null; }
        }

        public object Instance
        {
            get { return null; }
        }

        public void OnComponentChanged()
        {
        }

        /// <summary>
        /// Reports that the component cannot be changed, since this context has no component
        /// instance behind it.
        /// </summary>
        public bool OnComponentChanging()
        {
            return false;
        }

        public System.ComponentModel.PropertyDescriptor PropertyDescriptor
        {
            get { return null; }
        }

        #endregion

        #region IServiceProvider Members

        public object GetService(Type serviceType)
        {
            // Only IUriContext is served; any other service type, ITypeDescriptorContext included,
            // yields null.
            if (serviceType == typeof(IUriContext))
                return this;

            return null;
        }

        #endregion

        #region IUriContext Members

        public Uri BaseUri
        {
            get
            {
                return BamlHelper.ResourceLocation;
            }
            set
            {
                BamlHelper.ResourceLocation = value;
            }
        }

        #endregion
    }
}
