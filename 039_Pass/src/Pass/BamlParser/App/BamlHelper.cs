/*
 * Holds the BAML parser's shared state in static members that other parser and editor code reads.
 * InitBamlApp must run first: it stores the manager and builds a DotNetBamlAssemblyManager,
 * reusing the existing one only when the main file is unchanged. SetMainFile then loads the main
 * assembly and its references and derives ResourceLocation. SetParserCache loads the cache from a
 * file that CreateWpfEditor later indexes by key. CleanUp resets the location, the cache and the
 * application resources, and the static helpers forward to the stored manager.
 */
using System;
using System.IO;
using System.Windows;
using DotNetCoreSupport.Common;
using DotNetCoreSupport;

namespace Pass.BamlParser.App
{
    public class BamlHelper : IBamlParserApp
    {
        /// <summary>
        /// Set by InitBamlApp; GetDotNetMessages and SetMainFile dereference it, so they need
        /// InitBamlApp to have run.
        /// </summary>
        private static IDotNetAssemblyManager DotNetAssemblyManager;
        /// <summary>
        /// Set back to true by CleanUp.
        /// </summary>
        public static bool NeedsGlobalUpdate { get; set; } = true;

        /// <summary>
        /// Also set by InitBamlApp; the static CreateBamlProcessing, GetDefaultAssembly,
        /// ParseAssemblyNameReference and GetAppString all need it.
        /// </summary>
        private static IBamlManager Manager;

        public static bool IsResourcesAssemblyHandledAsMain { get; internal set; }

        /// <summary>
        /// Set by a successful SetMainFile and null after CleanUp or a failed load;
        /// WpfEditor.LoadData passes it to its Loader.
        /// </summary>
        public static Uri ResourceLocation { get; set; }

        /// <summary>
        /// Set by SetParserCache; CreateWpfEditor reads CoreData from it by cache key.
        /// </summary>
        public static ParserCache Cache { get; set; }

        public static DotNetBamlAssemblyManager BamlAssemblyManager { get; set; }

        public static IDotNetErrors GetDotNetMessages()
        {
            return DotNetAssemblyManager.GetMessages;
        }

        public void InitBamlApp(string sourceFile, IBamlManager manager)
        {
            DotNetAssemblyManager = manager.GetDotNetAssemblyManager;
            Manager = manager;

            BamlParser.Init();

            // string.Equals is ordinal and case-sensitive, so "C:\a.dll" and "c:\a.dll" count as
            // different files and a new manager is built.
            if(BamlAssemblyManager == null || !(BamlAssemblyManager.GetMainAssemblyFile().Equals(sourceFile)))
                BamlAssemblyManager = new DotNetBamlAssemblyManager(sourceFile, DotNetAssemblyManager.GetLoader);

        }

        public static void CleanUp()
        {
            ResourceLocation = null;
            Cache = null;

            if (Application.Current != null)
            {
                // Application-level resources are emptied so later loads start from an empty
                // dictionary.
                Application.Current.Resources.Clear();
            }

            NeedsGlobalUpdate = true;
        }

        public bool SetMainFile(string sourceFile)
        {
            ResourceLocation = null;
            IDotNetErrors err = GetDotNetMessages();

            // A missing file is not treated as an error: the method returns true and
            // ResourceLocation stays null.
            if (!File.Exists(sourceFile))
            {
                return true;
            }

            try
            {
                DotNetXAssembly mainAssemblyLoaded = BamlAssemblyManager.LoadMainAssembly();

                if (mainAssemblyLoaded.IsError())
                {
                    err.AddError(mainAssemblyLoaded.Error);
                    return false;
                }
                // load referenced assemblies
                BamlAssemblyManager.ResolveMainReferencedAssemblies(err);
                // store resource location
                string mainAssemblyName = BamlAssemblyManager.GetMainAssemblyFullName();
                // For a name "X" this gives the relative URI "/X;component/".
                ResourceLocation = new Uri("/" + mainAssemblyName + ";component/", UriKind.Relative);
            }
            catch (Exception x)
            {
                // CleanUp also drops Cache and the application resources, not just
                // ResourceLocation.
                CleanUp();
                err.AddError("Could not load main assembly : " + sourceFile + Environment.NewLine + DotNetLog.GetExceptionMessage(x));
                return false;
            }
            return true;
        }
        /// <summary>
        /// This static overload gets its resolver from the stored manager; the instance overload
        /// below takes one from the caller.
        /// </summary>
        public static IBamlProcessing CreateBamlProcessing(string fileName)
        {
            ILocalizabilityResolverEx resolver = Manager.CreateLocalizabilityResolver(fileName);

            IBamlProcessing processing = new BamlProcessing(fileName, resolver);

            return processing;
        }

        public IBamlProcessing CreateBamlProcessing(string fileName, ILocalizabilityResolverEx resolver)
        {
            IBamlProcessing processing = new BamlProcessing(fileName, resolver);
            return processing;
        }

        public IBamlView CreateBamlView(IBamlViewVirt parent)
        {
            IBamlView view = new DotNetBamlView(parent);
            return view;
        }

        public void CleanupApplicationContext()
        {
            CleanUp();
        }

       
        public void SetBamlParserCache(string fileName)
        {
            SetParserCache(fileName);
        }

        internal static DotNetXType ResolveType(string assembly, string fullName)
        {
            return BamlAssemblyManager.ResolveType(assembly, fullName);
        }

        /// <summary>
        /// Gets the type from property declaration.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <returns></returns>
        public static Type GetTypeFromPropertyDeclaration(PropertyDeclaration declaration)
        {
            // A null declaration yields null; otherwise the declaring type is resolved by assembly
            // full name and type full name.
            if (declaration == null) return null;

            string assemblyFullName = declaration.DeclaringType.Assembly.FullName;
            string fullName = declaration.DeclaringType.GetFullName();

            DotNetXType type = ResolveType(assemblyFullName, fullName);

            return type.Type;
        }

        public void SetParserCache(string fileName)
        {
            ParserCache cache = null;

            if (fileName != null)
            {
                byte[] data;

                // The file is deleted right after it is read, so a second call with the same name
                // fails in ReadAllBytes. A null name clears Cache.
                data = File.ReadAllBytes(fileName);
                File.Delete(fileName);
                cache = ParserCache.FromBinary(data);
            }
            Cache = cache;
        }

        internal static IAssemblyNameReference GetDefaultAssembly(DefaultAssemblyID presentationFramework)
        {
            return Manager.GetDefaultAssembly(presentationFramework);
        }

        internal static IAssemblyNameReference ParseAssemblyNameReference(string assemblyName)
        {
            return Manager.ParseAssemblyNameReference(assemblyName);
        }

        public IWpfEditor CreateWpfEditor(string resourceName, ElementRootType rootType, int bamlCacheKey, string cultureName)
        {
            Pass.BamlParser.Editor.WpfEditor client = null;
            // An unknown culture name throws here. Any non-null culture puts the editor into
            // target-display mode and switches the current thread's UI culture.
            System.Globalization.CultureInfo targetLanguage = new System.Globalization.CultureInfo(cultureName);
            client = new Pass.BamlParser.Editor.WpfEditor(null, targetLanguage);
            // SetParserCache must already have loaded a cache that contains this key.
            IDotNetStream data = Pass.BamlParser.App.BamlHelper.Cache.CoreData[bamlCacheKey];
            client.LoadData(data, resourceName, rootType);
            return client;
        }

        public IDotNetCheckWpf CreateWpfChecker(ICheckOptions options, bool isTranslation, IDotNetEditorControllerVirt editorControler)
        {
            Pass.BamlParser.Editor.DotNetCheckWpf check = new Pass.BamlParser.Editor.DotNetCheckWpf(options, editorControler);
            return check;
        }

        internal static string GetAppString(string resId)
        {
            return Manager.GetAppString(resId);
        }
    }
}
