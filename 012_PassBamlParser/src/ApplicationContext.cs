/*
 * Holds parser state shared across the process in static fields: the assembly manager, a flag for
 * whether global resources need refreshing, a resource location, a parser cache and a resource
 * dictionary that the static constructor creates once. Every member is static, so all callers
 * share one set of values, and CleanUp resets part of that state between runs.
 */
using System;
using System.Windows;
using System.Reflection;

namespace Pass.BamlParser
{
    public class ApplicationContext
    {
        #region Variables
        private static AssemblyManager _assemblyManager = null;
        private static bool _needsUpdateGlobal = true;
        private static Uri _resourceLocation = null;
        private static ParserCache _parserCache = null;

        private static ResourceDictionary _globalResources = null;
        #endregion

        #region Constructor
        static ApplicationContext()
        {
            _globalResources = new ResourceDictionary();
        }
        #endregion

        #region Instance Properties
        public static AssemblyManager AssemblyManager
        {
            get
            {
                return _assemblyManager;
            }
            set
            {
                _assemblyManager = value;
            }
        }

        /// <summary>
        /// Resets the location and cache to null. It empties the running WPF application's
        /// resources when an Application exists, and it empties the private dictionary. The
        /// assembly manager and the NeedsGlobalUpdate flag keep their values.
        /// </summary>
        public static void CleanUp()
        {
            _resourceLocation = null;
            _parserCache = null;
            if (Application.Current != null)
            {
                Application.Current.Resources.Clear();
            }
            _globalResources.Clear();
        }

        /// <summary>
        /// 用来指示是否需要更新全局资源，当需要解析模板时首先为true，更新时置false
        /// </summary>
        public static bool NeedsGlobalUpdate
        {
            get
            {
                return _needsUpdateGlobal;
            }
            set
            {
                _needsUpdateGlobal = value;
            }
        }

        public static Uri ResourceLocation
        {
            get
            {
                return _resourceLocation;
            }
            set
            {
                _resourceLocation = value;
            }
        }

        public static ParserCache Cache
        {
            get
            {
                return _parserCache;
            }
            set
            {
                _parserCache = value;
            }
        }
        #endregion
    }
}
