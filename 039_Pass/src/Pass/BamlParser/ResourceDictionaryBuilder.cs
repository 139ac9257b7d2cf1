/*
 * Builds a ResourceDictionary for a BAML element and lets resource extensions look up its entries
 * by key. At construction it registers itself as its parent builder's Resources and indexes every
 * keyed child of the element's content list, so entries can be built lazily through
 * BuildChildByKey. MergedDictionaries are resolved by Source, first from the parser cache and
 * otherwise by loading an external assembly and parsing its BAML resource. Each merged dictionary
 * is copied into this one, with later keys overwriting earlier ones. The finished dictionary is
 * assigned to the Resources of a FrameworkElement, FrameworkContentElement or Style parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Resources.Extensions;
using System.Windows;
using System.Windows.Markup;
using Pass.BamlParser.App;
using DotNetCoreSupport.Common;

namespace Pass.BamlParser
{
    internal class ResourceDictionaryBuilder : ClrObjectBuilder
    {
        /// <summary>
        /// Source of the merged dictionary being processed, lowercased and normalised; a nested
        /// ResourceDictionaryBuilder reads it as its ParentSource when it is constructed.
        /// </summary>
        private string Source;
        /// <summary>
        /// Source of the enclosing merged dictionary, copied from the parent builder at
        /// construction and used to resolve relative sources.
        /// </summary>
        private string ParentSource;
        private ResourceDictionaryBuilder _parentResBuilder;
        private ResourceDictionary _resourceDictionaryInstance;
        /// <summary>
        /// Keyed child elements not yet built, indexed by x:Key; BuildChildByKey removes each entry
        /// once it has built it.
        /// </summary>
        private Dictionary<object, BamlElement> _content = new Dictionary<object, BamlElement>();

        public ResourceDictionaryBuilder(BamlElement element, object parent, ClrObjectBuilder parentBuilder)
            : base(element, parent, parentBuilder)
        {
            //set this as the child resource for the parent builder.
            if (parentBuilder != null)
            {
                // Registering here lets resource extensions that walk up the builder chain find
                // this dictionary through the parent's Resources.
                parentBuilder.Resources = this;
            }

            //we need to get the parent Source Property, to be able to combine the source properties.
            if (parentBuilder is ResourceDictionaryBuilder)
            {
                _parentResBuilder = parentBuilder as ResourceDictionaryBuilder;
                ParentSource = _parentResBuilder.Source;
            }

            // Only the first content property whose value is a list is used as the dictionary
            // content.
            IList content = null;

            foreach (BamlProperty property in element.Properties)
            {
                if (property.PropertyType == PropertyType.Content)
                {
                    if (property.Value is IList)
                    {
                        content = property.Value as IList;
                        break;
                    }
                }
            }

            if (content != null)
            {
                foreach (BamlElement valueObject in content)
                {
                    // Children without a usable x:Key are not indexed; for a duplicate key the
                    // first element is kept.
                    object key = GetXKey(valueObject);

                    if (key != null && !_content.ContainsKey(key))
                    {
                        _content.Add(key, valueObject);
                    }
                }
            }
        }

        /// <summary>
        /// Loads a dictionary given as "assembly;path". For "/Themes;component/Generic.xaml" the
        /// assembly part gives Themes.dll beside the main assembly and the container
        /// Themes.g.resources. The path becomes "themes/generic.baml" after lowercasing, swapping
        /// backslashes, replacing .xaml and dropping "component/". The matching stream entry is
        /// parsed, cached under the raw source and its root element read back; any missing piece
        /// returns null.
        /// </summary>
        protected BamlElement GetExternalDictionary(string source)
        {
            string[] sourceSplit = source.Split(';');

            // A source without exactly one ';' cannot name both an assembly and a path, so null is
            // returned.
            if (sourceSplit.Length != 2)
            {
                return null;
            }

            string globalResName = "";
            string path = GetExternalAssemblyPath(sourceSplit[0], ref globalResName);

            if (path == null)
            {
                DotNetLog.Check("TODO# GetExternalDictionary " + source);
                return null;
            }

            if (File.Exists(path) == false)
            {
                return null;
            }

            DotNetXAssembly asm;

            try
            {
                asm = BamlHelper.BamlAssemblyManager.LoadAssemblyFile(path);
            }
            catch
            {
                return null;
            }

            string prefix = "component/";
            string resName = sourceSplit[1].ToLower();

            resName = resName.Replace('\\', '/');

            // Only a trailing .xaml is replaced here, unlike in NormalizeSourceString.
            if (resName.EndsWith(".xaml"))
            {
                resName = resName.Substring(0, resName.Length - 5) + ".baml";
            }

            if (resName.StartsWith(prefix))
            {
                resName = resName.Substring(prefix.Length);
            }

            Stream stream = asm.Assembly.GetManifestResourceStream(globalResName);

            if (stream == null)
            {
                return null;
            }

            ResourceReader reader = new ResourceReader(stream);

            var enumerator = reader.GetEnumerator();
            IDotNetStream dotnetStream = null;

            while (enumerator.MoveNext())
            {
                string entryName = enumerator.Key.ToString();

                // Entry names are compared in lowercase; the first matching name ends the search,
                // and a match that is not a stream leaves dotnetStream null.
                if (entryName.ToLower().Equals(resName))
                {
                    if (IsStreamResource(reader, entryName))
                    {
                        dotnetStream = DotNetCoreFrameworkCommon.GetDotNetStream(enumerator.Value);
                    }
                    break;
                }
            }

            if (dotnetStream == null)
            {
                return null;
            }

            IBamlProcessing processing;

            try
            {
                processing = BamlHelper.CreateBamlProcessing(path);
            }
            catch
            {
                return null;
            }

            ParseResultInfo resultInfo = processing.ParseBamlTree(dotnetStream, globalResName);
            // The parse tree is added to the cache under the original source string and then
            // fetched back from it, so later lookups of the same source find it.
            BamlHelper.Cache.AddResource(dotnetStream, SupportedFormats.Baml, resultInfo.ParseTree, source, false);

            IWpfParser parserForResourceName = BamlHelper.Cache.GetParserForResourceName(source);

            if (parserForResourceName != null)
            {
                return parserForResourceName.RootElement;
            }

            return null;
        }

        /// <summary>
        /// Reads only the entry's type name, discarding its data, and treats the name
        /// ResourceTypeCode.Stream as a stream entry.
        /// </summary>
        private bool IsStreamResource(ResourceReader reader, string resourceName)
        {
            reader.GetResourceData(resourceName, out string resourceType, out byte[] _);
            return resourceType == "ResourceTypeCode.Stream";
        }

        private string GetExternalAssemblyPath(string source, ref string globalResName)
        {
            // Support for Microsoft Windows resource URIs.
            // https://docs.microsoft.com/en-us/dotnet/framework/wpf/app-development/pack-uris-in-wpf

            if (source.StartsWith("/"))
            {
                globalResName = source.Substring(1) + ".g.resources";
                return Path.GetDirectoryName(BamlHelper.BamlAssemblyManager.GetMainAssemblyFile()) + "\\" + source.Substring(1) + ".dll";
            }

            globalResName = source + ".g.resources";

            string resSource = source;

            if (resSource.StartsWith("pack://application:"))
            {
                string[] s = resSource.Split(',');

                if (s.Length != 4)
                {
                    return null;
                }

                resSource = s[3];

                string assemblyDir = Path.GetDirectoryName(BamlHelper.BamlAssemblyManager.GetMainAssemblyFile());

                resSource = resSource.Trim(new char[] { '/' });

                globalResName = resSource + ".g.resources";
                assemblyDir = assemblyDir + "\\" + resSource + ".dll";

                return assemblyDir;
            }

            return source;
        }

        /// <summary>
        /// Handles MergedDictionaries itself and leaves every other list property to the base
        /// class.
        /// </summary>
        protected override void SetListProperty(BamlProperty property)
        {
            if (property.PropertyDeclaration.Name == "MergedDictionaries")
            {
                IList valueList = property.Value as IList;

                foreach (BamlElement item in valueList)
                {
                    // An item whose type name is not ResourceDictionary is created with its
                    // parameterless constructor; if the result is a ResourceDictionary it is
                    // merged as it is and its Source is never read.
                    if (item.TypeDeclaration.Name != "ResourceDictionary")
                    {
                        ResourceDictionary resDic =
                            Activator.CreateInstance(
                                RuntimeHelper.GetTypeFromTypeDeclaration(item.TypeDeclaration)) as ResourceDictionary;

                        if (resDic != null)
                        {
                            AddDictionary(resDic);
                            continue;
                        }
                    }

                    // Source is a field, so it holds the current item's value while the nested
                    // builder below is constructed and reads it as ParentSource.
                    Source = GetSourceProperty(item);

                    if (Source != null)
                    {
                        string sourceRaw = Source;

                        Source = Source.ToLower();
                        NormalizeSourceString(ref Source);
                        // A relative source is resolved against the folder of the parent
                        // dictionary's source; pack URIs are used as they are.
                        if (!Source.ToLower().StartsWith("pack://") && ParentSource != null)
                        {
                            //we combine the Soruce String, if it is not a pack uri
                            CombineSources();
                        }

                        BamlElement root = null;
                        if (BamlHelper.Cache != null)
                        {
                            // Cache names use %20 for spaces, and one leading "../" is dropped
                            // before the names are compared.
                            string name = Source.Replace(" ", "%20");
                            if (name.StartsWith("../"))
                            {
                                name = name.Substring(3);
                            }

                            foreach (string rn in BamlHelper.Cache.ResourceNames)
                            {
                                if (rn == name)
                                {
                                    IWpfParser parserForResourceName = BamlHelper.Cache.GetParserForResourceName(rn);

                                    if (parserForResourceName != null)
                                    {
                                        root = parserForResourceName.RootElement;
                                        break;
                                    }
                                }
                            }
                        }

                        // If the cache has no entry, the raw source, as it was before lowercasing
                        // and normalising, is passed to GetExternalDictionary.
                        if (root == null)
                        {
                            root = GetExternalDictionary(sourceRaw);
                        }

                        if (root != null)
                        {
                            // The nested builder's constructor also sets this builder's Resources
                            // to the nested builder.
                            ResourceDictionaryBuilder builder = new ResourceDictionaryBuilder(root, null, this);
                            ResourceDictionary resDic = builder.BuildObject() as ResourceDictionary;
                            AddDictionary(resDic);
                        }
                    }
                }

                return;
            }

            base.SetListProperty(property);
        }

        /// <summary>
        /// Keeps the parent source up to and including its last '/' and appends this source:
        /// "themes/controls/base.baml" with "colors.baml" gives "themes/controls/colors.baml". A
        /// parent with no '/' contributes nothing, since LastIndexOf gives -1 and Substring(0, 0)
        /// is empty.
        /// </summary>
        private void CombineSources()
        {
            //combine our string with the parents string to make the string point to the right resource.
            string source = Source;
            string parentSource = ParentSource;
            int indexOfName = parentSource.LastIndexOf("/");
            parentSource = parentSource.Substring(0, indexOfName + 1);
            Source = parentSource + source;
        }

        /// <summary>
        /// Replaces every occurrence of "xaml", not only the extension, and turns backslashes into
        /// '/'; after the caller's lowercasing, "Themes\Dark.XAML" becomes "themes/dark.baml".
        /// </summary>
        private void NormalizeSourceString(ref string source)
        {
            // replace baml with xaml
            source = source.Replace("xaml", "baml");
            // replace backslash with normal indize
            source = source.Replace("\\", "/");
        }

        /// <summary>
        /// Returns the first declared Source property as a string, or null if the element has none.
        /// </summary>
        private string GetSourceProperty(BamlElement mergedDic)
        {
            for (int n = 0; n < mergedDic.Properties.Count; n++)
            {
                if ((mergedDic.Properties[n].PropertyDeclaration != null) &&
                    (mergedDic.Properties[n].PropertyDeclaration.Name == "Source"))
                {
                    return mergedDic.Properties[n].Value.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Copies every entry into the current dictionary and overwrites existing keys, so the last
        /// merged dictionary wins; nothing happens before CreateInstance has run.
        /// </summary>
        private void AddDictionary(ResourceDictionary dictionary)
        {
            ResourceDictionary currentDictionary = _resourceDictionaryInstance;

            if (currentDictionary == null)
            {
                return;
            }

            var enumerator = dictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (currentDictionary.Contains(enumerator.Key))
                {
                    currentDictionary[enumerator.Key] = enumerator.Value;
                }
                else
                {
                    currentDictionary.Add(enumerator.Key, enumerator.Value);
                }
            }
        }

        /// <summary>
        /// Assigns the dictionary to the parent's Resources for the three parent kinds that have
        /// one; any other parent gets nothing.
        /// </summary>
        protected override void AddToParent(ClrObjectBuilder.BuildingContext context)
        {
            ResourceDictionary resdictInstance = _resourceDictionaryInstance;

            if (Parent is FrameworkElement)
            {
                (Parent as FrameworkElement).Resources = resdictInstance;
            }
            else if (Parent is FrameworkContentElement)
            {
                (Parent as FrameworkContentElement).Resources = resdictInstance;
            }
            else if (Parent is Style)
            {
                (Parent as Style).Resources = resdictInstance;
            }
        }

        /// <summary>
        /// Builds one keyed entry and adds it only when the built object and the key are non-null
        /// and the key is not yet present, so an entry already built by BuildChildByKey is not
        /// added twice.
        /// </summary>
        protected override void BuildChild(BamlElement element)
        {
            ResourceDictionary resdictInstance = _resourceDictionaryInstance;
            object key = GetXKey(element);
            ClrObjectBuilder objBuilder = RequestObjectBuilder(element, null, true);

            if (objBuilder == null)
            {
                return;
            }

            object childObject = objBuilder.BuildObject();
            if (childObject != null && key != null && !resdictInstance.Contains(key))
            {
                resdictInstance.Add(key, childObject);
            }
        }

        /// <summary>
        /// Builds an indexed entry on first request and removes it from _content, so it is built
        /// only once. Later requests, and entries added by other means, read the dictionary
        /// directly. Null means the key is neither pending nor present.
        /// </summary>
        public object BuildChildByKey(object resourceKey)
        {
            if (_content.ContainsKey(resourceKey))
            {
                BamlElement el = _content[resourceKey];
                BuildChild(el);
                _content.Remove(resourceKey);
                return _resourceDictionaryInstance[resourceKey];
            }

            if (_resourceDictionaryInstance.Contains(resourceKey))
            {
                return _resourceDictionaryInstance[resourceKey];
            }

            return null;
        }

        protected override bool CreateInstance()
        {
            _resourceDictionaryInstance = new ResourceDictionary();
            Instance = _resourceDictionaryInstance;
            return true;
        }

        /// <summary>
        /// Reads x:Key. A string key is returned as it is. A markup element whose first argument is
        /// ComponentResourceKey is built into that key, and one whose first argument is a type
        /// declaration yields the runtime Type. Anything else gives null.
        /// </summary>
        private object GetXKey(BamlElement element)
        {
            foreach (BamlProperty property in element.Properties)
            {
                if (property.PropertyDeclaration.Name == "x:Key")
                {
                    if (property.Value is string)
                    {
                        return property.Value;
                    }

                    BamlElement bamlElement = property.Value as BamlElement;

                    if ((bamlElement != null) && (bamlElement.Arguments.Count > 0))
                    {
                        if (bamlElement.Arguments[0].ToString() == "ComponentResourceKey")
                        {
                            ComponentResourceKeyBuilder builder = new ComponentResourceKeyBuilder(bamlElement);
                            return builder.BuildObject();
                        }

                        TypeDeclaration typeDeclaration = bamlElement.Arguments[0] as TypeDeclaration;

                        if (typeDeclaration != null)
                        {
                            return RuntimeHelper.GetTypeFromTypeDeclaration(typeDeclaration);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// ContainsKey and GetResource are the lookup that resource extensions use when walking the
        /// builder chain; both treat a dictionary not yet created as empty.
        /// </summary>
        public bool ContainsKey(object resourceKey)
        {
            if (Instance == null)
            {
                return false;
            }

            return (Instance as ResourceDictionary).Contains(resourceKey);
        }

        public object GetResource(object resourceKey)
        {
            if (Instance == null)
            {
                return null;
            }

            return (Instance as ResourceDictionary)[resourceKey];
        }
    }
}
