/*
 * Gives a BAML parser the services it needs through IBamlManager: the shared assembly manager,
 * parser construction, default and parsed assembly name references, message strings and
 * localizability resolvers.
 */
using DotNetCoreSupport.Common;
using PassLib;
using ReflectionHelper.Assembly;
using System.Collections;

namespace DnDotNet.Parser.WPFParser
{
	public class BamlManager : IBamlManager
	{

		/// <summary>
		/// create a BamlManager instance
		/// </summary>
		/// <returns>BamlManager instance</returns>
		internal static IBamlManager GetInstance()
		{
			return new BamlManager();
		}



        #region IBamlManager Members

        public IDotNetAssemblyManager GetDotNetAssemblyManager
        {
            get { return global::ReflectionHelper.Assembly.DotNetAssemblyManager.Instance; }
        }

        public DotNetCoreSupport.Common.IBamlParserApp CreateParserApp(string sourceFile, bool isCore)
        {
            DotNetCoreSupport.Common.IBamlParserApp parserApp;
            if (!isCore)
                parserApp = new Pass.BamlParser.App.BamlHelper();
            else
                parserApp = global::ReflectionHelper.DotNetHelper.CreateBamlApp();
            // isCore chooses between two parser implementations. Either one is initialised with a
            // new BamlManager rather than this instance, which works because the class holds no
            // state.
            parserApp.InitBamlApp(sourceFile, new BamlManager());
            return parserApp;
        }

        public IAssemblyNameReference GetDefaultAssembly(DotNetCoreSupport.Common.DefaultAssemblyID id)
		{
			return new AssemblyNameReferenceHelper(DefaultAssemblies.GetAssembly(id));
		}

        public IAssemblyNameReference ParseAssemblyNameReference(string assemblyName)
        {
            return AssemblyNameReferenceHelper.Parse(assemblyName);
        }

        /// <summary>
        /// Only three ids are recognised. Any other id comes back prefixed instead of throwing,
        /// e.g. "Foo" gives "unknown Foo".
        /// </summary>
        public string GetAppString(string resId)
		{
			//lack of the OOP feature,we can not know any string resource in this AddIn.
			switch(resId)
			{
				case "InfMsgDuplicateUID":
					return Messages.InfMsgDuplicateUID;
				case "ParseBamlFailed":
					return Messages.ParseBamlFailed;
				case "ReadSourceStreamFailed":
					return Messages.ReadSourceStreamFailed;
				default:
					return "unknown " + resId;
			}
		}

		public ILocalizabilityResolverEx CreateLocalizabilityResolver(string fileName)
		{
			// Each call passes two new empty Hashtables, so no two resolvers share them.
			return BamlToFromPassolo.GetBamlLocalizabilityResolver(fileName, new Hashtable(), new Hashtable()); 
		}



        #endregion
    }
}
